/*
 * Drives the build menus as a player would. Each test loads the city, shows a panel through
 * UIView.library and lets the simulation take a step. It then reads which child buttons are
 * visible, or clicks one with SimulateClick and checks the global state the click changes: the
 * current tool or GameMainToolbar's sub-tab index. DLC ownership and unlock milestones are global,
 * so the tests that change them restore them in finally blocks and refresh the panels again. The
 * building and terrain page tests end with ResetLastTool after picking a tool.
 */
using System.Linq;
using ColossalFramework;
using ColossalFramework.UI;
using Xunit;

/// <summary>
/// The build menus (group tabs, building and landscaping pages) and the tools' option bars, opened
/// through the UI view and clicked as the input would.
/// </summary>
public class BuildMenuTests
{
	/// <summary>
	/// City.Load runs again for every panel opened, and one simulation step runs after Show before
	/// the panel is returned.
	/// </summary>
	private static T Open<T>(string name) where T : ToolsModifierControl
	{
		City.Load();
		T panel = UIView.library.Show<T>(name);
		City.Run(1);
		return panel;
	}

	/// <summary>
	/// Keeps the order of container.components and drops hidden children, so a tab that exists but
	/// is hidden does not count; a container with nothing visible gives an empty array, which
	/// Assert.Empty accepts.
	/// </summary>
	private static string[] Shown(UIComponent container)
	{
		return container.components.Where(c => c.isVisible).Select(c => c.name).ToArray();
	}

	[Fact]
	public void GroupPanelsAddThePacksTabsOnlyWhenOwned()
	{
		GeneratedGroupPanel[] panels = { Open<EducationGroupPanel>("EducationGroupPanel"), Open<GarbageGroupPanel>("GarbageGroupPanel"), Open<LandscapingGroupPanel>("LandscapingGroupPanel") };
		UITabstrip education = panels[0].Find<UITabstrip>("GroupToolstrip");
		UITabstrip garbage = panels[1].Find<UITabstrip>("GroupToolstrip");
		UITabstrip landscaping = panels[2].Find<UITabstrip>("GroupToolstrip");
		Assert.Equal(new[] { "EducationDefault" }, Shown(education));
		Assert.Equal(new[] { "Default" }, Shown(garbage));
		Assert.Equal(new[] { "Landscaping" }, Shown(landscaping));
		// Ownership is turned on only after the unowned tabs are checked; the finally block turns
		// it off and refreshes even when an assertion fails.
		SteamHelper.SetDLCOwned(SteamHelper.DLC.CampusDLC, true);
		SteamHelper.SetDLCOwned(SteamHelper.DLC.IndustryDLC, true);
		try
		{
			System.Array.ForEach(panels, p => p.RefreshPanel());
			Assert.Equal(new[] { "EducationDefault", "CampusAreaTradeSchool", "CampusAreaLiberalArts", "CampusAreaUniversity", "CampusAreaVarsitySports", "CampusAreaMuseums" }, Shown(education));
			Assert.Equal("Varsity sports", education.Find<UIButton>("CampusAreaVarsitySports").tooltip);
			Assert.Equal(new[] { "Default", "IndustryForestry", "IndustryFarming", "IndustryOre", "IndustryOil", "IndustryWarehouses", "IndustryUniqueFactory" }, Shown(garbage));
			Assert.Equal(new[] { "Landscaping", "LandscapingPaths", "LandscapingFences" }, Shown(landscaping));
			// University is the fourth visible tab (EducationDefault 0, TradeSchool 1, LiberalArts
			// 2, University 3), so the click is expected to set the sub-tab index to 3.
			education.Find<UIButton>("CampusAreaUniversity").SimulateClick();
			Assert.Equal(3, GameMainToolbar.instance.m_currentSubTabIndex);
		}
		finally
		{
			SteamHelper.SetDLCOwned(SteamHelper.DLC.CampusDLC, false);
			SteamHelper.SetDLCOwned(SteamHelper.DLC.IndustryDLC, false);
			System.Array.ForEach(panels, p => p.RefreshPanel());
		}
		Assert.Equal(new[] { "EducationDefault" }, Shown(education));
	}

	[Fact]
	public void GroupPanelsMakeATabPerCategoryOfTheirServicesPrefabsInTheirOrder()
	{
		UITabstrip fire = Open<FireDepartmentGroupPanel>("FireDepartmentGroupPanel").Find<UITabstrip>("GroupToolstrip");
		// One tab per building category of the service, in the listed order; Zoning and Wonders
		// get no tabs at all.
		Assert.Equal(new[] { "FireDepartmentFire", "FireDepartmentDisaster" }, Shown(fire));
		Assert.Equal("Disaster response", fire.Find<UIButton>("FireDepartmentDisaster").tooltip);
		Assert.Equal(new[] { "ElectricityDefault" }, Shown(Open<ElectricityGroupPanel>("ElectricityGroupPanel").Find<UITabstrip>("GroupToolstrip")));
		Assert.Equal(new[] { "HealthcareDefault" }, Shown(Open<HealthcareGroupPanel>("HealthcareGroupPanel").Find<UITabstrip>("GroupToolstrip")));
		Assert.Equal(new[] { "PoliceDefault" }, Shown(Open<PoliceGroupPanel>("PoliceGroupPanel").Find<UITabstrip>("GroupToolstrip")));
		Assert.Empty(Shown(Open<ZoningGroupPanel>("ZoningGroupPanel").Find<UITabstrip>("GroupToolstrip")));
		Assert.Empty(Shown(Open<WondersGroupPanel>("WondersGroupPanel").Find<UITabstrip>("GroupToolstrip")));
	}

	[Fact]
	public void LockedTabsAreDisabledWithTheirUnlockTextOrLeftOutUntilUnlocked()
	{
		City.Load();
		// One hand-made milestone locks two things: the Liberal arts campus feature, through the
		// feature table, and the Disaster Response Unit prefab, through its own unlock milestone.
		ManualMilestone milestone = new ManualMilestone();
		milestone.m_name = "CampusAreasLiberalArts";
		Singleton<UnlockManager>.instance.m_featureMilestones[(int)UnlockManager.Feature.CampusAreasLiberalArts] = milestone;
		PrefabCollection<BuildingInfo>.FindLoaded("Disaster Response Unit").m_UnlockMilestone = milestone;
		EducationGroupPanel education = Open<EducationGroupPanel>("EducationGroupPanel");
		FireDepartmentGroupPanel fire = Open<FireDepartmentGroupPanel>("FireDepartmentGroupPanel");
		SteamHelper.SetDLCOwned(SteamHelper.DLC.CampusDLC, true);
		try
		{
			education.RefreshPanel();
			fire.RefreshPanel();
			UIButton tab = education.Find<UIButton>("CampusAreaLiberalArts");
			// A locked feature keeps its tab but disables it and appends " - " and the milestone's
			// progress text to the tooltip; a locked prefab's category is left out of the strip
			// instead.
			Assert.False(tab.isEnabled);
			Assert.Equal("Liberal arts college - " + milestone.GetLocalizedProgress().m_description, tab.tooltip);
			Assert.Equal(new[] { "FireDepartmentFire" }, Shown(fire.Find<UITabstrip>("GroupToolstrip")));
			// No RefreshPanel follows Unlock, yet the tab, tooltip and fire strip are checked
			// straight after it.
			milestone.Unlock();
			Assert.True(tab.isEnabled);
			Assert.Equal("Liberal arts college", tab.tooltip);
			Assert.Equal(new[] { "FireDepartmentFire", "FireDepartmentDisaster" }, Shown(fire.Find<UITabstrip>("GroupToolstrip")));
		}
		finally
		{
			Singleton<UnlockManager>.instance.m_featureMilestones[(int)UnlockManager.Feature.CampusAreasLiberalArts] = null;
			PrefabCollection<BuildingInfo>.FindLoaded("Disaster Response Unit").m_UnlockMilestone = null;
			SteamHelper.SetDLCOwned(SteamHelper.DLC.CampusDLC, false);
			education.RefreshPanel();
			fire.RefreshPanel();
		}
	}

	[Fact]
	public void BuildingPagesListTheirServicesBuildingsAndAClickSelectsTheBuildingTool()
	{
		MonumentsPanel monuments = Open<MonumentsPanel>("MonumentsPanel");
		Assert.Equal(new[] { "Stadium" }, Shown(monuments.Find<UIScrollablePanel>("ScrollablePanel")));
		Assert.Equal(new[] { "Police Station" }, Shown(Open<PolicePanel>("PolicePanel").Find<UIScrollablePanel>("ScrollablePanel")));
		HealthcarePanel healthcare = Open<HealthcarePanel>("HealthcarePanel");
		UIButton clinic = healthcare.Find<UIScrollablePanel>("ScrollablePanel").Find<UIButton>("Medical Clinic");
		Assert.Equal(new[] { "Medical Clinic" }, Shown(clinic.parent));
		// The click is expected to make BuildingTool current with the clinic prefab and m_relocate
		// 0.
		clinic.SimulateClick();
		BuildingTool tool = ToolsModifierControl.GetCurrentTool<BuildingTool>();
		Assert.NotNull(tool);
		Assert.Equal(PrefabCollection<BuildingInfo>.FindLoaded("Medical Clinic"), tool.m_prefab);
		Assert.Equal(0, tool.m_relocate);
		GameMainToolbar.instance.ResetLastTool();
	}

	[Fact]
	public void LandscapingPageListsTheTerrainModesWithTheirCostAndAClickSetsTheMode()
	{
		LandscapingPanel panel = Open<LandscapingPanel>("LandscapingPanel");
		UIScrollablePanel page = panel.Find<UIScrollablePanel>("ScrollablePanel");
		Assert.Equal(new[] { "Shift", "Level", "Soften", "Slope" }, Shown(page));
		Assert.Contains("128.00 per cubic meter", page.Find<UIButton>("Level").tooltip);
		// One click on a mode button both makes TerrainTool current with that mode and shows the
		// option panel.
		page.Find<UIButton>("Soften").SimulateClick();
		TerrainTool tool = ToolsModifierControl.GetCurrentTool<TerrainTool>();
		Assert.NotNull(tool);
		Assert.Equal(TerrainTool.Mode.Soften, tool.m_mode);
		Assert.True(UIView.library.Get<LandscapingOptionPanel>("LandscapingOptionPanel").component.isVisible);
		Assert.Equal(50f, tool.m_brushSize);
		// Hiding the landscaping page also hides the info panel; the option panel is hidden
		// separately.
		UIView.library.Hide("LandscapingPanel");
		Assert.False(UIView.Find("LandscapingInfoPanel").isVisible);
		UIView.library.Get<LandscapingOptionPanel>("LandscapingOptionPanel").Hide();
		GameMainToolbar.instance.ResetLastTool();
	}

	[Fact]
	public void DistrictOptionTabsSetTheDistrictBrushSize()
	{
		City.Load();
		City.Run(1);
		DistrictOptionPanel panel = UIView.library.Get<DistrictOptionPanel>("DistrictOptionPanel");
		DistrictTool tool = ToolsModifierControl.GetTool<DistrictTool>();
		// The strip starts on index 1; the buttons map Small to 50, Medium to 200 and Large to
		// 400.
		Assert.Equal(1, ((UITabstrip)panel.component).selectedIndex);
		panel.Find<UIButton>("BrushSmall").SimulateClick();
		Assert.Equal(50f, tool.m_brushSize);
		panel.Find<UIButton>("BrushLarge").SimulateClick();
		Assert.Equal(400f, tool.m_brushSize);
		panel.HidePanel();
		// Setting 123 while hidden and showing again brings back 400, the size of the Large tab
		// still selected, so Show reapplies the chosen size.
		tool.m_brushSize = 123f;
		panel.component.Show();
		Assert.Equal(400f, tool.m_brushSize);
		panel.Find<UIButton>("BrushMedium").SimulateClick();
		Assert.Equal(200f, tool.m_brushSize);
		panel.HidePanel();
	}

	[Fact]
	public void LandscapingOptionsSetTheTerrainBrushSizeAndStrength()
	{
		City.Load();
		LandscapingOptionPanel panel = UIView.library.Get<LandscapingOptionPanel>("LandscapingOptionPanel");
		TerrainTool tool = ToolsModifierControl.GetTool<TerrainTool>();
		// Level mode is set first; here Large gives 200 and Medium 100, half the district sizes,
		// and size buttons leave strength alone (0.01 stays after Medium).
		tool.m_mode = TerrainTool.Mode.Level;
		panel.Show();
		panel.Find<UIButton>("BrushLarge").SimulateClick();
		Assert.Equal(200f, tool.m_brushSize);
		Assert.Equal(0.005f, tool.m_strength);
		panel.Find<UIMultiStateButton>("BrushStrength").SimulateClick();
		Assert.Equal(0.01f, tool.m_strength);
		panel.Find<UIButton>("BrushMedium").SimulateClick();
		Assert.Equal(100f, tool.m_brushSize);
		Assert.Equal(0.01f, tool.m_strength);
		panel.Find<UIMultiStateButton>("BrushStrength").SimulateClick();
		panel.Find<UIMultiStateButton>("BrushStrength").SimulateClick();
		Assert.Equal(0.005f, tool.m_strength);
		panel.Find<UIButton>("BrushSmall").SimulateClick();
		panel.Hide();
	}
}
