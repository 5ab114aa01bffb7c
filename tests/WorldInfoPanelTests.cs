/*
 * Tests of two world info panels on the loaded city: one for a stadium venue and one for a
 * citizen. Each test makes its buildings with CampusTests.Build, opens the panel through
 * WorldInfoPanel.Show with an InstanceID, and runs City.Run(1) after each UI action so the panel
 * and the simulation take up the change. The venue test covers the on/off switch, a city policy
 * button, rebuilding after a collapse, and relocation. The citizen test covers the happiness icon,
 * occupation labels and camera moves to the citizen's buildings. Each test releases the buildings
 * and citizens it made.
 */
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.Math;
using ColossalFramework.UI;
using UnityEngine;
using Xunit;

/// <summary>
/// The world info panels of a venue building and of a citizen, on the started city.
/// </summary>
public class WorldInfoPanelTests
{
	[Fact]
	public void VenuePanelSwitchesTogglesPolicyRebuildsAndRelocates()
	{
		City.Load();
		BuildingManager buildings = Singleton<BuildingManager>.instance;
		EconomyManager economy = Singleton<EconomyManager>.instance;
		ushort stadium = CampusTests.Build("Stadium", 0f, 500f);
		InstanceID id = default(InstanceID);
		id.Building = stadium;
		WorldInfoPanel.Show<VenueWorldInfoPanel>(Vector3.zero, id);
		VenueWorldInfoPanel panel = UIView.library.Get<VenueWorldInfoPanel>("VenueWorldInfoPanel");
		BuildingAI ai = buildings.m_buildings.m_buffer[stadium].Info.m_buildingAI;
		// The upkeep label shows the building AI's maintenance cost, formatted by LocaleFormatter.
		Assert.Equal(LocaleFormatter.FormatUpkeep(ai.GetMaintenanceCost(), false), panel.Find<UILabel>("LabelUpkeep").text);

		// The first click turns the stadium off: production rate 0 and an upkeep of 0; the second
		// click brings the rate back to 100.
		panel.Find<UIButton>("OnOff").SimulateClick();
		City.Run(1);
		Assert.Equal(0, buildings.m_buildings.m_buffer[stadium].m_productionRate);
		Assert.Equal(LocaleFormatter.FormatUpkeep(0, false), panel.Find<UILabel>("LabelUpkeep").text);
		panel.Find<UIButton>("OnOff").SimulateClick();
		City.Run(1);
		Assert.Equal(100, buildings.m_buildings.m_buffer[stadium].m_productionRate);

		DistrictManager districts = Singleton<DistrictManager>.instance;
		// MatchSecurity is a city-wide policy; its button shows m_policyActiveColor while the
		// policy is set, and a second click clears it.
		UIButton policy = panel.Find<UIButton>("MatchSecurity");
		policy.SimulateClick();
		City.Run(1);
		Assert.True(districts.IsCityPolicySet(DistrictPolicies.Policies.MatchSecurity));
		Assert.Equal(panel.m_policyActiveColor, (Color)policy.color);
		policy.SimulateClick();
		City.Run(1);
		Assert.False(districts.IsCityPolicySet(DistrictPolicies.Policies.MatchSecurity));

		// Collapsed, and its rubble cleared (as the disaster services leave it): rebuilding costs the relocation.
		ai.CollapseBuilding(stadium, ref buildings.m_buildings.m_buffer[stadium], null, false, false, 0);
		buildings.m_buildings.m_buffer[stadium].m_levelUpProgress = 255;
		// The DLC is marked owned for the rebuild checks, and the finally block puts both the DLC
		// flag and the cash back even if an assert fails.
		SteamHelper.SetDLCOwned(SteamHelper.DLC.NaturalDisastersDLC, true);
		long cash = economy.m_cashAmount;
		try
		{
			UIButton rebuild = panel.Find<UIButton>("RebuildButton");
			// One unit short of the relocation cost: the button is visible, but clicking it leaves
			// the stadium collapsed.
			economy.m_cashAmount = ai.GetRelocationCost() - 1;
			City.Run(1);
			Assert.True(rebuild.isVisible);
			rebuild.SimulateClick();
			City.Run(1);
			Assert.NotEqual(Building.Flags.None, buildings.m_buildings.m_buffer[stadium].m_flags & Building.Flags.Collapsed);
			// With the cost plus 5 the rebuild goes through, and at most 5 is left, so it charged
			// at least the relocation cost.
			economy.m_cashAmount = ai.GetRelocationCost() + 5;
			City.Run(1);
			rebuild.SimulateClick();
			City.Run(1);
			Assert.Equal(Building.Flags.None, buildings.m_buildings.m_buffer[stadium].m_flags & Building.Flags.Collapsed);
			Assert.True(economy.m_cashAmount <= 5);
		}
		finally
		{
			economy.m_cashAmount = cash;
			SteamHelper.SetDLCOwned(SteamHelper.DLC.NaturalDisastersDLC, false);
		}

		// Moved: the panel comes back at the new place, the moving panel goes.
		panel.Find<UIButton>("RelocateAction").SimulateClick();
		// The relocate button swaps in a BuildingTool aimed at this stadium, hides the panel and
		// shows the moving panel.
		BuildingTool tool = ToolsModifierControl.GetCurrentTool<BuildingTool>();
		Assert.NotNull(tool);
		Assert.Equal(stadium, tool.m_relocate);
		Assert.False(panel.component.isVisible);
		Assert.True(UIView.Find("MovingPanel").isVisible);
		DistrictTests.Click(tool, new Vector3(0f, 0f, 700f));
		City.Run(1);
		// Only the z coordinate is compared, to 0 decimal places.
		Assert.Equal(700f, buildings.m_buildings.m_buffer[stadium].m_position.z, 0);
		Assert.True(panel.component.isVisible);
		Assert.False(UIView.Find("MovingPanel").isVisible);
		Assert.IsType<DefaultTool>(ToolsModifierControl.toolController.CurrentTool);
		panel.Find<UIButton>("RelocateAction").SimulateClick();
		// Cancelling the move also brings the panel back and returns to the default tool.
		ToolsModifierControl.GetCurrentTool<BuildingTool>().CancelRelocate();
		City.Run(1);
		Assert.True(panel.component.isVisible);
		Assert.IsType<DefaultTool>(ToolsModifierControl.toolController.CurrentTool);
		panel.Hide();
		buildings.ReleaseBuilding(stadium);
	}

	[Fact]
	public void CitizenPanelShowsOccupationAndMovesToItsBuildings()
	{
		City.Load();
		CitizenManager citizens = Singleton<CitizenManager>.instance;
		ushort school = CampusTests.Build("Elementary School", 100f, 500f);
		ushort station = CampusTests.Build("Police Station", -100f, 500f);
		Randomizer r = new Randomizer(7);
		uint citizen;
		// Creation is asserted, since the rest of the test indexes the citizen and instance
		// buffers with these ids.
		Assert.True(citizens.CreateCitizen(out citizen, 120, 0, ref r));
		ushort instance;
		Assert.True(citizens.CreateCitizenInstance(out instance, ref r, PrefabCollection<CitizenInfo>.FindLoaded("Residential Female Adult0"), citizen));
		// Working at the police station with Education1 gives the educated profession title in the
		// occupation label.
		citizens.m_citizens.m_buffer[citizen].m_workBuilding = station;
		citizens.m_citizens.m_buffer[citizen].m_flags |= Citizen.Flags.Education1;
		InstanceID id = default(InstanceID);
		id.Citizen = citizen;
		WorldInfoPanel.Show<CitizenWorldInfoPanel>(Vector3.zero, id);
		CitizenWorldInfoPanel panel = UIView.library.Get<CitizenWorldInfoPanel>("CitizenWorldInfoPanel");
		City.Run(1);
		ref Citizen data = ref citizens.m_citizens.m_buffer[citizen];
		// The happiness icon is derived from the citizen's health and wellbeing through
		// GetHappiness and GetHappinessLevel.
		Assert.Equal(ToolsModifierControl.GetHappinessString(Citizen.GetHappinessLevel(Citizen.GetHappiness(data.m_health, data.m_wellbeing))), panel.Find<UISprite>("Happiness").spriteName);
		string stationName = Singleton<BuildingManager>.instance.GetBuildingName(station, id);
		UIButton workplace = panel.Find<UIButton>("Workplace");
		Assert.Equal(stationName, workplace.text);
		// The title variant is drawn from a Randomizer seeded with station + citizen, so it is the
		// same on every run for this pair.
		string title = Locale.Get("CITIZEN_OCCUPATION_PROFESSION_EDUCATED_FEMALE", new Randomizer(station + citizen).Int32(1, 5).ToString());
		Assert.Equal(title + " " + Locale.Get("CITIZEN_OCCUPATION_LOCATIONPREPOSITION"), panel.Find<UILabel>("Occupation").text);
		// Clicking the workplace button points the camera at the station.
		workplace.SimulateClick();
		Assert.Equal(station, ToolsModifierControl.cameraController.m_targetInstance.Building);

		// Setting the instance's target to the school is what makes the Target button visible; the
		// Student flag and the school as work building switch the label to the school level.
		citizens.m_instances.m_buffer[instance].Info.m_citizenAI.SetTarget(instance, ref citizens.m_instances.m_buffer[instance], school);
		data.m_workBuilding = school;
		data.m_flags |= Citizen.Flags.Student;
		City.Run(1);
		Assert.Equal(Locale.Get("CITIZEN_SCHOOL_LEVEL", ItemClass.Level.Level1.ToString()), panel.Find<UILabel>("Occupation").text);
		UIButton target = panel.Find<UIButton>("Target");
		Assert.True(target.isVisible);
		target.SimulateClick();
		Assert.Equal(school, ToolsModifierControl.cameraController.m_targetInstance.Building);

		// The Tourist flag takes over from the student label.
		data.m_flags |= Citizen.Flags.Tourist;
		City.Run(1);
		Assert.Equal(Locale.Get("CITIZEN_OCCUPATION_TOURIST"), panel.Find<UILabel>("Occupation").text);

		// At home, with no instance: a teen pupil and a tourist take their look from their group.
		uint pupil;
		// This citizen gets no instance, so the panel shows someone at home with only the Student
		// flag and a school.
		Assert.True(citizens.CreateCitizen(out pupil, 30, 0, ref r));
		citizens.m_citizens.m_buffer[pupil].m_workBuilding = school;
		citizens.m_citizens.m_buffer[pupil].m_flags |= Citizen.Flags.Student;
		id.Citizen = pupil;
		WorldInfoPanel.Show<CitizenWorldInfoPanel>(Vector3.zero, id);
		City.Run(1);
		Assert.Equal(Locale.Get("CITIZEN_SCHOOL_LEVEL", ItemClass.Level.Level1.ToString()), panel.Find<UILabel>("Occupation").text);
		citizens.m_citizens.m_buffer[pupil].m_flags |= Citizen.Flags.Tourist;
		City.Run(1);
		Assert.Equal(Locale.Get("CITIZEN_OCCUPATION_TOURIST"), panel.Find<UILabel>("Occupation").text);
		// The pupil is released before the panel is hidden; the first citizen and both buildings
		// are released after it.
		citizens.ReleaseCitizen(pupil);
		panel.Hide();
		citizens.ReleaseCitizen(citizen);
		Singleton<BuildingManager>.instance.ReleaseBuilding(school);
		Singleton<BuildingManager>.instance.ReleaseBuilding(station);
	}
}
