using ColossalFramework;
using ColossalFramework.UI;

/// <summary>
/// Which info view the player looks at. Panels and tools switch it; the views colour the city by
/// the mode's colours in the properties.
/// </summary>
public class InfoManager : SimulationManagerBase<InfoManager, InfoProperties>
{
	public enum InfoMode
	{
		None = -1,
		Water = 0,
		Electricity = 1,
		Health = 2,
		CrimeRate = 3,
		Garbage = 4,
		NoisePollution = 5,
		Transport = 6,
		Tourism = 7,
		Industry = 8,
		FireSafety = 9,
		Heating = 10,
		Maintenance = 11,
		Snow = 12,
		Radio = 13,
		Post = 14,
		ParkMaintenance = 15,
		Tours = 16,
		Wind = 17,
		Education = 19,
		Entertainment = 20,
		EscapeRoutes = 25,
		Destruction = 27,
		DisasterDetection = 28,
		DisasterHazard = 29
	}

	/// <summary>
	/// The sub modes are numbered as the tabs of the info view panels that select them.
	/// </summary>
	public enum SubInfoMode
	{
		Default = 0,
		WaterPower = 1,
		WindPower = 2,
		PipeWater = 3,
		LibraryEducation = 4
	}

	private InfoMode m_currentMode = InfoMode.None;

	private SubInfoMode m_currentSubMode;

	public InfoMode CurrentMode
	{
		get
		{
			return this.m_currentMode;
		}
	}

	public SubInfoMode CurrentSubMode
	{
		get
		{
			return this.m_currentSubMode;
		}
	}

	public InfoMode NextMode
	{
		get
		{
			return this.m_currentMode;
		}
	}

	public SubInfoMode NextSubMode
	{
		get
		{
			return this.m_currentSubMode;
		}
	}

	/// <summary>
	/// Switches the view: the previous mode's info view panel hides and the new mode's shows, and
	/// the coverage becomes the one that the new view asks for.
	/// </summary>
	public void SetCurrentMode(InfoMode mode, SubInfoMode subMode)
	{
		string previousPanel = GetPanelName(this.m_currentMode);
		string panel = GetPanelName(mode);
		bool changed = mode != this.m_currentMode;
		this.m_currentMode = mode;
		this.m_currentSubMode = subMode;
		if (changed)
		{
			this.RefreshCoverage();
			if (previousPanel != null)
			{
				UIView.library.Hide(previousPanel);
			}
			if (panel != null)
			{
				UIView.library.Show(panel);
			}
		}
	}

	/// <summary>
	/// Asks for the coverage that the current view shows: police coverage in the Crime view, none in
	/// the others.
	/// </summary>
	public void RefreshCoverage()
	{
		Singleton<CoverageManager>.instance.SetMode((this.m_currentMode == InfoMode.CrimeRate) ? ItemClass.Service.PoliceDepartment : ItemClass.Service.None, ItemClass.SubService.None, ItemClass.Level.None, 100f, false);
	}

	/// <summary>
	/// The name of the mode's info view panel, or null for a mode with none.
	/// </summary>
	private static string GetPanelName(InfoMode mode)
	{
		switch (mode)
		{
		case InfoMode.CrimeRate:
			return "CrimeInfoViewPanel";
		case InfoMode.DisasterHazard:
			return "DisasterRiskInfoViewPanel";
		case InfoMode.Electricity:
		case InfoMode.Education:
		case InfoMode.Entertainment:
		case InfoMode.EscapeRoutes:
		case InfoMode.Destruction:
		case InfoMode.DisasterDetection:
			return mode + "InfoViewPanel";
		default:
			return null;
		}
	}
}
