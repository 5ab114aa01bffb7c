/// <summary>
/// The value of each game setting before the player changes it (intervals in minutes).
/// </summary>
public static class DefaultSettings
{
	public const bool edgeScrolling = true;

	public const bool invertYMouse = false;

	public const float edgeScrollSensitivity = 0.25f;

	public const float mouseSensitivity = 1f;

	public const float mouseLightIntensity = 1f;

	public const string localeID = "en";

	public const bool tutorialMessages = true;

	public const bool autoExpandChirper = false;

	public const bool enableDayNight = true;

	public const bool enableWeather = true;

	/// <summary>
	/// Fallback for the saved switch that DisasterManager.UpdateData reads; while it is false, the
	/// manager's random disaster probability is set to 0 whatever the probability setting holds.
	/// </summary>
	public const bool randomDisastersEnabled = false;

	/// <summary>
	/// DisasterManager.UpdateData uses this only while random disasters are switched on and no
	/// probability has been saved.
	/// </summary>
	public const float randomDisastersProbability = 0.3f;

	/// <summary>
	/// Fallback for DisasterManager.m_disableFireSpread when the settings file holds no saved
	/// value.
	/// </summary>
	public const bool disableFireSpread = false;

	public const bool roadNamesVisible = true;

	public const bool fadeAwayNotifications = false;

	public const bool hideParkLevelUpNotifications = false;

	public const bool hideIndustryLevelUpNotifications = false;

	public const bool hideCampusLevelUpNotifications = false;

	public const int temperatureUnit = 0;

	public const bool autoSave = false;

	public const int autoSaveInterval = 5;

	public const bool editorAutoSave = false;

	public const int editorAutoSaveInterval = 5;
}
