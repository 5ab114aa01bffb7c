/// <summary>
/// Names of the settings files and of the settings kept in them, and the money formats.
/// </summary>
public static class Settings
{
	/// <summary>
	/// The settings file that the game options below are saved in; SimulationManager.UpdateData
	/// reads the day and night option from it.
	/// </summary>
	public const string gameSettingsFile = "gameSettings";

	public const string userGameState = "userGameState";

	/// <summary>
	/// A .NET numeric format with group separators and two decimals: 1234.5 shows as 1,234.50.
	/// </summary>
	public const string moneyFormat = "#,##0.00";

	/// <summary>
	/// The same format without decimals: 1234.5 rounds to 1,235.
	/// </summary>
	public const string moneyFormatNoCents = "#,##0";

	/// <summary>
	/// From here on the constants are keys inside the settings file, not file names.
	/// </summary>
	public const string edgeScrolling = "EdgeScrolling";

	public const string invertYMouse = "InvertYMouse";

	public const string edgeScrollSensitivity = "EdgeScrollSensitivity";

	public const string mouseSensitivity = "MouseSensitivity";

	public const string mouseLightIntensity = "MouseLightIntensity";

	public const string localeID = "LocaleID";

	public const string tutorialMessages = "TutorialMessages";

	public const string autoExpandChirper = "AutoExpandChirper";

	/// <summary>
	/// Read by SimulationManager.UpdateData; while it is off, m_isNightTime stays false.
	/// </summary>
	public const string enableDayNight = "EnableDayNight";

	public const string enableWeather = "EnableWeather";

	public const string randomDisastersEnabled = "RandomDisastersEnabled";

	public const string randomDisastersProbability = "RandomDisastersProbability";

	public const string disableFireSpread = "DisableFireSpread";

	public const string roadNamesVisible = "RoadNamesVisible";

	public const string fadeAwayNotifications = "FadeAwayNotifications";

	public const string hideParkLevelUpNotifications = "HideParkLevelUpNotifications";

	public const string hideIndustryLevelUpNotifications = "HideIndustryLevelUpNotifications";

	public const string hideCampusLevelUpNotifications = "HideCampusLevelUpNotifications";

	public const string temperatureUnit = "TemperatureUnit";

	public const string autoSave = "AutoSave";

	public const string autoSaveInterval = "AutoSaveInterval";

	/// <summary>
	/// The editor's autosave keys are kept apart from the game's.
	/// </summary>
	public const string editorAutoSave = "EditorAutoSave";

	public const string editorAutoSaveInterval = "EditorAutoSaveInterval";
}
