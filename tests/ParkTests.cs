/*
 * Drives a loaded city through park and industry areas and reads the results back from the
 * district manager's park buffer. Each area is created, painted with the district tool or a brush,
 * and then typed by the main building placed inside it. Its level, counts, milestones and building
 * problems are then checked. Two helpers feed the simulation: Occupy puts citizens into a
 * building's units, and RunUntilLevel steps frames until the area's level changes. The two tests
 * that paint with the tool put the cash and the default tool back at the end, so later tests in
 * the shared city are not affected.
 */
using ColossalFramework;
using ColossalFramework.Math;
using ColossalFramework.PlatformServices;
using ColossalFramework.UI;
using UnityEngine;
using Xunit;

/// <summary>
/// Park and industry areas: painted, typed by their main building, counting their buildings,
/// stepped and levelled up.
/// </summary>
public class ParkTests
{
	/// <summary>
	/// New citizens at the building: its workers or its visitors.
	/// </summary>
	private static void Occupy(ushort building, CitizenUnit.Flags flag, int count)
	{
		CitizenManager citizens = Singleton<CitizenManager>.instance;
		// Seeding with the building id makes the created citizens the same on every run.
		Randomizer randomizer = new Randomizer(building);
		// Placement starts at the building's first citizen unit and walks the chain through
		// m_nextUnit.
		uint unit = Singleton<BuildingManager>.instance.m_buildings.m_buffer[building].m_citizenUnits;
		for (int i = 0; i < count; i++)
		{
			uint id;
			Assert.True(citizens.CreateCitizen(out id, 90, 0, ref randomizer));
			ref Citizen citizen = ref citizens.m_citizens.m_buffer[id];
			// The loop skips units that lack the wanted flag and units where AddToUnit refuses the
			// citizen. Because unit is not reset between citizens, each new citizen resumes the
			// search from the unit that took the previous one.
			while ((citizens.m_units.m_buffer[unit].m_flags & flag) == CitizenUnit.Flags.None || !citizen.AddToUnit(id, ref citizens.m_units.m_buffer[unit]))
			{
				unit = citizens.m_units.m_buffer[unit].m_nextUnit;
			}
			// Only one of the work and visit building fields is set, and the other is zeroed. This
			// way the citizen counts for the chosen role alone.
			citizen.m_workBuilding = (flag == CitizenUnit.Flags.Work) ? building : (ushort)0;
			citizen.m_visitBuilding = (flag == CitizenUnit.Flags.Visit) ? building : (ushort)0;
			citizen.CurrentLocation = (flag == CitizenUnit.Flags.Work) ? Citizen.Location.Work : Citizen.Location.Visit;
		}
	}

	/// <summary>
	/// Steps one frame at a time and stops at the wanted level or after 1024 frames. It does not
	/// fail by itself, so callers assert the level afterwards. Because area is a ref into the
	/// buffer, the loop condition sees each step's change.
	/// </summary>
	private static void RunUntilLevel(ref DistrictPark area, DistrictPark.ParkLevel level)
	{
		for (int i = 0; i < 1024 && area.m_parkLevel != level; i++)
		{
			City.Run(1);
		}
	}

	[Fact]
	public void ParkIsTypedByItsGateAndLevelsUp()
	{
		City.Load();
		long cash = Singleton<EconomyManager>.instance.m_cashAmount;
		DistrictManager manager = Singleton<DistrictManager>.instance;
		BuildingManager buildingManager = Singleton<BuildingManager>.instance;
		ManualMilestone[] milestones = manager.m_properties.m_parkProperties.m_parkLevelMilestones;
		byte park;
		Assert.True(manager.CreatePark(out park, DistrictPark.ParkType.Generic, DistrictPark.ParkLevel.Level1));
		// Milestones are read in blocks of six per park type, with the offset picking the level.
		// Offset 1 is checked here at Level1, and offset 2 once the park reaches Level2.
		Assert.True(milestones[(int)DistrictPark.ParkType.Generic * 6 + 1].IsPassed());
		UIView.Find<UITabstrip>("DistrictOptionPanel").selectedIndex = 1;
		// The option panel's tab is set before the tool is used; the industry test switches it to
		// 2 for erasing and back to 1.
		DistrictTests.Click(DistrictTests.Tool(DistrictTool.Layer.Parks, DistrictTool.Mode.Paint, park), new Vector3(-400f, 0f, -600f));
		Assert.Equal(park, manager.GetPark(new Vector3(-400f, 0f, -600f)));
		// Painting a park leaves the district grid untouched, so the same point is still in
		// district 0.
		Assert.Equal(0, manager.GetDistrict(new Vector3(-400f, 0f, -600f)));
		Vector3 label = manager.m_parks.m_buffer[park].m_nameLocation;
		Vector3 hit;
		byte district;
		byte picked;
		// The ray runs from 500 above to 500 below the park's name location, so it crosses the
		// label and returns the park as the picked area.
		Assert.True(manager.RayCast(new Segment3(label + new Vector3(0f, 500f, 0f), label - new Vector3(0f, 500f, 0f)), Vector3.right, out hit, out district, out picked));
		Assert.Equal(park, picked);
		// Inside a park a building is reached by the paths from a gate; without one it is not.
		ushort pavilion = DistrictTests.Place("Park Pavilion", new Vector3(-350f, 0f, -560f));
		// Without a gate the pavilion reports only the path problem, not the road one.
		Assert.Equal(Notification.Problem.PathNotConnected, buildingManager.m_buildings.m_buffer[pavilion].m_problems & (Notification.Problem.PathNotConnected | Notification.Problem.RoadNotConnected));
		ushort gate = DistrictTests.Place("Zoo Main Gate", new Vector3(-400f, 0f, -600f));
		Assert.Equal(Notification.Problem.None, buildingManager.m_buildings.m_buffer[pavilion].m_problems & (Notification.Problem.PathNotConnected | Notification.Problem.RoadNotConnected));
		// This second gate stands outside the painted area, so it later carries NoPark while the
		// first carries neither problem.
		ushort outside = DistrictTests.Place("Zoo Main Gate", new Vector3(-450f, 0f, -400f));
		// A ref into the buffer, so every later assert reads the live entry, including after
		// ReleasePark.
		ref DistrictPark area = ref manager.m_parks.m_buffer[park];
		Assert.Equal(gate, area.m_mainGate);
		Assert.Equal(DistrictPark.ParkType.Zoo, area.m_parkType);
		// Retyping the park to Zoo moves the passed level-1 milestone from the Generic block to
		// the Zoo block.
		Assert.False(milestones[(int)DistrictPark.ParkType.Generic * 6 + 1].IsPassed());
		Assert.True(milestones[(int)DistrictPark.ParkType.Zoo * 6 + 1].IsPassed());
		BuildingInfo pavilionInfo = buildingManager.m_buildings.m_buffer[pavilion].Info;
		Assert.Equal(1, manager.GetParkBuildingCount(park, pavilionInfo));
		Assert.Equal(Notification.Problem.NoPark, buildingManager.m_buildings.m_buffer[outside].m_problems & (Notification.Problem.NoPark | Notification.Problem.NoMainGate));
		Assert.Equal(Notification.Problem.None, buildingManager.m_buildings.m_buffer[gate].m_problems & (Notification.Problem.NoPark | Notification.Problem.NoMainGate));
		// Visitors coming in at the gate and the pavilion's entertainment take the park past its
		// level info; each is counted once, so staying on does not take it to level 3 (20 visitors).
		VarsityTests.Visit(pavilion, gate, 10);
		RunUntilLevel(ref area, DistrictPark.ParkLevel.Level2);
		Assert.Equal(DistrictPark.ParkLevel.Level2, area.m_parkLevel);
		// A further 1024 frames leave the level at 2 and the visitor total at 10, showing the
		// visitors are not counted again.
		City.Run(1024);
		Assert.Equal(DistrictPark.ParkLevel.Level2, area.m_parkLevel);
		Assert.Equal(10u, area.m_totalVisitorCount);
		Assert.True(area.m_finalEntertainmentAccumulation > 0);
		Assert.True(area.m_finalAttractivenessAccumulation > 0);
		Assert.Equal(1, area.m_finalGateCount);
		Assert.Equal(2 * 100 * 100, manager.GetParkExpenses(park));
		// Reaching Level2 passes offset 2 and clears offset 1 in the same block.
		Assert.False(milestones[(int)DistrictPark.ParkType.Zoo * 6 + 1].IsPassed());
		Assert.True(milestones[(int)DistrictPark.ParkType.Zoo * 6 + 2].IsPassed());
		// Released, the park is gone from the grid and its buildings stand in none.
		manager.ReleasePark(park);
		// Releasing the park clears its flags, its painted cells and its building counts.
		Assert.Equal(DistrictPark.Flags.None, area.m_flags);
		Assert.Equal(0, manager.GetPark(new Vector3(-400f, 0f, -600f)));
		Assert.Equal(0, manager.GetParkBuildingCount(park, pavilionInfo));
		Assert.False(milestones[(int)DistrictPark.ParkType.Zoo * 6 + 2].IsPassed());
		// The gate's NoPark problem appears only after a simulation step, which is why one frame
		// is run before checking it.
		City.Run(1);
		Assert.Equal(Notification.Problem.NoPark, buildingManager.m_buildings.m_buffer[gate].m_problems & Notification.Problem.NoPark);
		buildingManager.ReleaseBuilding(pavilion);
		buildingManager.ReleaseBuilding(gate);
		buildingManager.ReleaseBuilding(outside);
		// The tool and the cash are restored so the painting and building costs of this test do
		// not carry into others.
		ToolsModifierControl.SetTool<DefaultTool>();
		Singleton<EconomyManager>.instance.m_cashAmount = cash;
	}

	[Fact]
	public void ZooAchievementComesWhenTheZooHoldsEachOfItsBuildingTypes()
	{
		City.Load();
		DistrictManager manager = Singleton<DistrictManager>.instance;
		byte park;
		Assert.True(manager.CreatePark(out park, DistrictPark.ParkType.Zoo, DistrictPark.ParkLevel.Level1));
		manager.ApplyBrush(true, new Vector3(-400f, 0f, -600f), 90f, park);
		ushort pavilion = CampusTests.Build("Park Pavilion", -420f, -620f);
		Assert.False(PlatformService.achievements["Z00"].achieved);
		ushort enclosure = CampusTests.Build("Zoo Enclosure", -400f, -570f);
		Assert.True(PlatformService.achievements["Z00"].achieved);
		CampusTests.Remove(park, pavilion, enclosure);
	}

	[Fact]
	public void IndustryAreaProducesAndLevelsUp()
	{
		City.Load();
		long cash = Singleton<EconomyManager>.instance.m_cashAmount;
		DistrictManager manager = Singleton<DistrictManager>.instance;
		BuildingManager buildingManager = Singleton<BuildingManager>.instance;
		byte park;
		// The area starts as a plain industry area and is only typed Farming when its main
		// building is placed.
		Assert.True(manager.CreatePark(out park, DistrictPark.ParkType.Industry, DistrictPark.ParkLevel.Level1));
		UIView.Find<UITabstrip>("DistrictOptionPanel").selectedIndex = 1;
		DistrictTests.Click(DistrictTests.Tool(DistrictTool.Layer.Parks, DistrictTool.Mode.Paint, park), new Vector3(-600f, 0f, -400f));
		ushort field = DistrictTests.Place("Crop Field", new Vector3(-560f, 0f, -380f));
		// A farming building in an industry area not (yet) of its type has the wrong area.
		Assert.Equal(Notification.Problem.WrongAreaType, buildingManager.m_buildings.m_buffer[field].m_problems & Notification.Problem.WrongAreaType);
		// Placing the main building retypes the area, which clears the field's WrongAreaType
		// problem.
		ushort main = DistrictTests.Place("Farm Main Building", new Vector3(-620f, 0f, -420f));
		ref DistrictPark area = ref manager.m_parks.m_buffer[park];
		Assert.Equal(main, area.m_mainGate);
		Assert.Equal(DistrictPark.ParkType.Farming, area.m_parkType);
		Assert.Equal(Notification.Problem.None, buildingManager.m_buildings.m_buffer[field].m_problems & Notification.Problem.WrongAreaType);
		// Five workers are enough to reach Level2 but fewer than the 10 that Level 2 asks for.
		Occupy(field, CitizenUnit.Flags.Work, 5);
		RunUntilLevel(ref area, DistrictPark.ParkLevel.Level2);
		Assert.Equal(DistrictPark.ParkLevel.Level2, area.m_parkLevel);
		Assert.Equal(5, area.m_finalWorkerCount);
		// The field makes 100 a step at the area's processing rate: 110% at level 1.
		Assert.True(area.m_totalProductionAmount >= 110u && area.m_totalProductionAmount % 110u == 0u);
		// Grain output sits partly in the step's temp value and partly in the final one, so their
		// sum is compared: at least one step's 110.
		Assert.True(area.m_grainData.m_tempProduction + area.m_grainData.m_finalProduction >= 110u);
		int processing;
		int pollution;
		area.GetProductionFactors(out processing, out pollution);
		// After the level-up the factor reads 120, up from the 110 used for the production above.
		Assert.Equal(120, processing);
		// Level 2 asks for 10 workers: the area stays there.
		City.Run(1024);
		Assert.Equal(DistrictPark.ParkLevel.Level2, area.m_parkLevel);
		// The buildings are released before erasing, so the erase click leaves the area with no
		// flags.
		buildingManager.ReleaseBuilding(field);
		buildingManager.ReleaseBuilding(main);
		UIView.Find<UITabstrip>("DistrictOptionPanel").selectedIndex = 2;
		// Erasing uses tab 2 and park 0, and the point lies in the painted area. The tab is set
		// back to 1 afterwards.
		DistrictTests.Click(DistrictTests.Tool(DistrictTool.Layer.Parks, DistrictTool.Mode.Erase, 0), new Vector3(-600f, 0f, -400f));
		Assert.Equal(DistrictPark.Flags.None, area.m_flags);
		UIView.Find<UITabstrip>("DistrictOptionPanel").selectedIndex = 1;
		ToolsModifierControl.SetTool<DefaultTool>();
		Singleton<EconomyManager>.instance.m_cashAmount = cash;
	}
}
