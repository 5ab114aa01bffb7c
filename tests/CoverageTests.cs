/*
 * Checks how service coverage spreads over the road network. Roads are laid by hand and stations
 * placed on them; an info view or a building preview then asks CoverageManager for coverage, which
 * simulation steps write into each node's m_coverage and each segment's m_fireCoverage. On nodes,
 * 0 marks a spot beside a station and 255 one the service does not reach, while segment fire
 * coverage grows toward the station and is 0 where nothing reaches. A second part counts the
 * building manager's overlay draw calls over one step to see which buildings an info view
 * highlights.
 */
using ColossalFramework;
using UnityEngine;
using Xunit;

/// <summary>
/// Coverage over a road laid in the square around (500, -500), and the info views' building highlights.
/// </summary>
public class CoverageTests
{
	// A straight road from x 320 to 680: 7 nodes, 6 segments.
	private static ushort[] Road(float z, ushort[] segments)
	{
		NetManager net = Singleton<NetManager>.instance;
		NetInfo road = PrefabCollection<NetInfo>.FindLoaded("Basic Road");
		ushort[] nodes = new ushort[7];
		for (int i = 0; i < 7; i++)
		{
			Assert.True(net.CreateNode(out nodes[i], road, new Vector3(320f + 60f * i, 0f, z)));
			// Segment i-1 joins nodes i-1 and i, and the i == 0 short-circuit skips it for the
			// first node; nodes lie at x 320, 380, ... 680, and the caller's array receives the
			// six segments.
			Assert.True(i == 0 || net.CreateSegment(out segments[i - 1], road, nodes[i - 1], nodes[i]));
		}
		return nodes;
	}

	[Fact]
	public void CoverageSpreadsFromTheStationsOverTheRoad()
	{
		City.Load();
		NetManager net = Singleton<NetManager>.instance;
		ushort[] segments = new ushort[6];
		ushort[] nodes = Road(-500f, segments);
		// The lots' fronts lie on the road: the police station at its west end, the fire station at its east end.
		ushort police = CampusTests.Build("Police Station", 330f, -512f);
		ushort fire = CampusTests.Build("Fire Station", 670f, -512f);
		CoverageManager coverage = Singleton<CoverageManager>.instance;
		InfoManager info = Singleton<InfoManager>.instance;
		info.SetCurrentMode(InfoManager.InfoMode.CrimeRate, InfoManager.SubInfoMode.Default);
		// Switching to the Crime view starts a coverage request; after 257 steps it has finished.
		Assert.True(coverage.WaitingForIt());
		City.Run(257);
		Assert.False(coverage.WaitingForIt());
		NetNode[] node = net.m_nodes.m_buffer;
		// Node 0 at x 320 is beside the police station at 330 and reads 0; node 6 at 680 reads 255
		// despite the fire station there, since the Crime view counts police only.
		Assert.Equal(0, node[nodes[0]].m_coverage);
		Assert.True(node[nodes[1]].m_coverage < node[nodes[3]].m_coverage && node[nodes[3]].m_coverage < node[nodes[5]].m_coverage);
		Assert.Equal(255, node[nodes[6]].m_coverage);

		// Placing another fire station, with the mouse away from the roads, shows the fire coverage.
		BuildingTool tool = ToolsModifierControl.SetTool<BuildingTool>();
		tool.m_prefab = PrefabCollection<BuildingInfo>.FindLoaded("Fire Station");
		DistrictTests.Hover(new Vector3(500f, 0f, -900f));
		NetSegment[] segment = net.m_segments.m_buffer;
		// The preview turns the nodes to fire coverage, now lowest in the east; segment 5 (x 620
		// to 680) beside the fire station beats segment 2, and segment 0 in the west gets none.
		Assert.True(node[nodes[6]].m_coverage < node[nodes[1]].m_coverage);
		Assert.True(segment[segments[5]].m_fireCoverage > segment[segments[2]].m_fireCoverage && segment[segments[2]].m_fireCoverage > 0);
		Assert.Equal(0, segment[segments[0]].m_fireCoverage);
		// A point 20 off segment 5 returns its value; one 150 south of the road returns 0.
		Assert.Equal(segment[segments[5]].m_fireCoverage, coverage.FindFireCoverage(new Vector3(640f, 0f, -520f)));
		Assert.Equal(0, coverage.FindFireCoverage(new Vector3(500f, 0f, -650f)));

		// A closed station reaches nothing once its own service's coverage is brought up to date.
		Singleton<BuildingManager>.instance.ReleaseBuilding(fire);
		// Updating police coverage leaves the fire numbers alone, so node 6 still reads 0 after
		// the fire station is gone; only the fire update clears it.
		coverage.CoverageUpdated(ItemClass.Service.PoliceDepartment, ItemClass.SubService.None, ItemClass.Level.None);
		City.Run(1);
		Assert.Equal(0, node[nodes[6]].m_coverage);
		coverage.CoverageUpdated(ItemClass.Service.FireDepartment, ItemClass.SubService.None, ItemClass.Level.None);
		City.Run(1);
		Assert.Equal(255, node[nodes[6]].m_coverage);
		Assert.Equal(0, segment[segments[5]].m_fireCoverage);
		// Leaving the tool gives the coverage back to the Crime view; other views ask for none.
		ToolsModifierControl.SetTool<DefaultTool>();
		City.Run(1);
		Assert.True(node[nodes[1]].m_coverage < node[nodes[5]].m_coverage);
		info.SetCurrentMode(InfoManager.InfoMode.Education, InfoManager.SubInfoMode.Default);
		Assert.False(coverage.WaitingForIt());
		// 255 on node 1, beside the police station, shows the Education view asks for no coverage.
		Assert.Equal(255, node[nodes[1]].m_coverage);
		info.SetCurrentMode(InfoManager.InfoMode.None, InfoManager.SubInfoMode.Default);
		Singleton<BuildingManager>.instance.ReleaseBuilding(police);
	}

	[Fact]
	public void CoverageSpreadsPastTheNodeBehindTheStationsOneWayLane()
	{
		City.Load();
		NetManager net = Singleton<NetManager>.instance;
		NetInfo road = PrefabCollection<NetInfo>.FindLoaded("Basic Road");
		// A one-way prefab is built at run time from the basic road's class with forward car lanes
		// only, and registered so segments can use it.
		NetInfo oneWay = new GameObject("One-way Road").AddComponent<NetInfo>();
		oneWay.gameObject.AddComponent<NetAI>();
		oneWay.m_class = road.m_class;
		oneWay.m_hasForwardVehicleLanes = true;
		oneWay.m_averageVehicleLaneSpeed = 1f;
		oneWay.m_vehicleTypes = VehicleInfo.VehicleType.Car;
		PrefabCollection<NetInfo>.InitializePrefabs("Roads", new NetInfo[] { oneWay }, null);
		// The station lies on the one-way road a -> b; the cars come back to a round b, c, and go on to d.
		ushort a, b, c, d, segment;
		net.CreateNode(out a, road, new Vector3(400f, 0f, -1200f));
		net.CreateNode(out b, road, new Vector3(460f, 0f, -1200f));
		net.CreateNode(out c, road, new Vector3(460f, 0f, -1260f));
		net.CreateNode(out d, road, new Vector3(340f, 0f, -1200f));
		net.CreateSegment(out segment, oneWay, a, b);
		net.CreateSegment(out segment, road, b, c);
		net.CreateSegment(out segment, road, c, a);
		net.CreateSegment(out segment, road, a, d);
		ushort police = CampusTests.Build("Police Station", 430f, -1212f);
		Singleton<InfoManager>.instance.SetCurrentMode(InfoManager.InfoMode.CrimeRate, InfoManager.SubInfoMode.Default);
		City.Run(257);
		NetNode[] node = net.m_nodes.m_buffer;
		// Node a gets a lower value than d, which lies beyond it, and d is still reached (below
		// 255), so coverage goes on past a to d.
		Assert.True(node[a].m_coverage < node[d].m_coverage && node[d].m_coverage < 255);
		Singleton<InfoManager>.instance.SetCurrentMode(InfoManager.InfoMode.None, InfoManager.SubInfoMode.Default);
		Singleton<BuildingManager>.instance.ReleaseBuilding(police);
	}

	[Fact]
	public void PreviewedStationCoversTheRoadButLeavesTheFireRatings()
	{
		City.Load();
		ushort[] segments = new ushort[6];
		ushort[] nodes = Road(-580f, segments);
		BuildingTool tool = ToolsModifierControl.SetTool<BuildingTool>();
		tool.m_prefab = PrefabCollection<BuildingInfo>.FindLoaded("Fire Station");
		// The mouse is on the west end of the road: the preview gives node 0 a 0 and node 6 255,
		// while segment fire coverage stays 0.
		DistrictTests.Hover(new Vector3(330f, 0f, -592f));
		NetNode[] node = Singleton<NetManager>.instance.m_nodes.m_buffer;
		Assert.Equal(0, node[nodes[0]].m_coverage);
		Assert.Equal(255, node[nodes[6]].m_coverage);
		Assert.Equal(0, Singleton<NetManager>.instance.m_segments.m_buffer[segments[0]].m_fireCoverage);
		ToolsModifierControl.SetTool<DefaultTool>();
		// No station was built, so once the tool is left node 0 is unreached.
		Assert.Equal(255, node[nodes[0]].m_coverage);
	}

	private static int OverlayCalls()
	{
		BuildingManager buildings = Singleton<BuildingManager>.instance;
		// The result is the rise in the running overlay-call total across one step.
		int calls = buildings.m_drawCallData.m_overlayCalls;
		City.Run(1);
		return buildings.m_drawCallData.m_overlayCalls - calls;
	}

	[Fact]
	public void CrimeViewHighlightsThePoliceBuildings()
	{
		City.Load();
		InfoManager info = Singleton<InfoManager>.instance;
		ushort police = CampusTests.Build("Police Station", 400f, -650f);
		ushort fire = CampusTests.Build("Fire Station", 600f, -650f);
		Assert.Equal(0, OverlayCalls());
		info.SetCurrentMode(InfoManager.InfoMode.CrimeRate, InfoManager.SubInfoMode.Default);
		int calls = OverlayCalls();
		// One overlay call per police building the manager lists; the fire station adds none, and
		// releasing the police station removes one.
		Assert.Equal(Singleton<BuildingManager>.instance.GetServiceBuildings(ItemClass.Service.PoliceDepartment).m_size, calls);
		Singleton<BuildingManager>.instance.ReleaseBuilding(police);
		Assert.Equal(calls - 1, OverlayCalls());
		Singleton<BuildingManager>.instance.ReleaseBuilding(fire);
		info.SetCurrentMode(InfoManager.InfoMode.None, InfoManager.SubInfoMode.Default);
	}

	[Fact]
	public void EducationSubModesPickTheLevels()
	{
		City.Load();
		InfoManager info = Singleton<InfoManager>.instance;
		info.SetCurrentMode(InfoManager.InfoMode.Education, InfoManager.SubInfoMode.Default);
		int calls = OverlayCalls();
		ushort school = CampusTests.Build("Elementary School", 500f, -350f);
		// Building the school adds exactly one highlighted building in the default Education tab.
		Assert.Equal(calls + 1, OverlayCalls());
		Material material = Singleton<BuildingManager>.instance.m_highlightMaterial;
		Assert.Equal(new Vector4(24f, 0f, 24f, 0f), material.GetVector(Singleton<BuildingManager>.instance.ID_BuildingSize));
		// The elementary level is not among the levels of Education's High tab, nor of Entertainment's Libraries tab.
		info.SetCurrentMode(InfoManager.InfoMode.Education, InfoManager.SubInfoMode.WaterPower);
		calls = OverlayCalls();
		info.SetCurrentMode(InfoManager.InfoMode.Entertainment, InfoManager.SubInfoMode.PipeWater);
		int libraries = OverlayCalls();
		Singleton<BuildingManager>.instance.ReleaseBuilding(school);
		// Both counts are taken with the school present and checked again after its release;
		// unchanged counts mean it was never highlighted in those tabs.
		Assert.Equal(libraries, OverlayCalls());
		info.SetCurrentMode(InfoManager.InfoMode.Education, InfoManager.SubInfoMode.WaterPower);
		Assert.Equal(calls, OverlayCalls());
		info.SetCurrentMode(InfoManager.InfoMode.None, InfoManager.SubInfoMode.Default);
	}
}
