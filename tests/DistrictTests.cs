/*
 * Tests districts both through the district manager's API and through the district tool as a
 * player uses it. The shared helpers do four jobs: aim the main camera straight down over a world
 * point, deliver mouse-down and mouse-up to a tool's OnGUI, set up the district tool for a layer,
 * mode and id, and place a service building with the building tool. Brush size is chosen through
 * the selected index of the DistrictOptionPanel tab strip. Tests that change it set it back to
 * index 1. Each test removes the districts it painted, so their slots are free again.
 */
using System.Reflection;
using ColossalFramework;
using ColossalFramework.Math;
using ColossalFramework.UI;
using UnityEngine;
using Xunit;

/// <summary>
/// Districts: created, named, painted and erased with the district tool, shown and stepped.
/// </summary>
public class DistrictTests
{
	/// <summary>
	/// The mouse moves over a point (the camera looks straight down at it) for two frames.
	/// </summary>
	internal static void Hover(Vector3 position)
	{
		// The camera sits 500 units above the point. With the rotation below, the ray through
		// screen centre hits the ground at the point's x and z.
		Camera.main.transform.position = position + new Vector3(0f, 500f, 0f);
		// Forward is straight down and up is world +z, which fixes the view's orientation on
		// screen.
		Camera.main.transform.rotation = Quaternion.LookRotation(Vector3.down, Vector3.forward);
		Input.mousePosition = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
		City.Run(2);
	}

	/// <summary>
	/// A click of the current tool at a point, as the mouse gives it: the mouse moves over the
	/// point, the button goes down for a frame, then up.
	/// </summary>
	internal static void Click(ToolBase tool, Vector3 position)
	{
		Hover(position);
		// Press and release are separate OnGUI calls with a frame run between them, so the
		// simulation steps once with the button held.
		Event.current = new Event { type = EventType.MouseDown, button = 0 };
		tool.OnGUI();
		City.Run(1);
		Event.current = new Event { type = EventType.MouseUp, button = 0 };
		tool.OnGUI();
	}

	/// <summary>
	/// Selects the district tool and sets its layer, mode and target id. The same id goes into both
	/// m_district and m_park, so this one helper serves either layer. Tests erase by passing 0 with
	/// Erase mode.
	/// </summary>
	internal static DistrictTool Tool(DistrictTool.Layer layer, DistrictTool.Mode mode, byte area)
	{
		DistrictTool tool = ToolsModifierControl.SetTool<DistrictTool>();
		tool.m_layer = layer;
		tool.m_mode = mode;
		tool.m_district = area;
		tool.m_park = area;
		return tool;
	}

	/// <summary>
	/// Places a building of the named prefab and returns its id. The service's building list is
	/// measured before the click, and the new building is expected at the old size, so its id is
	/// buffer[count]. When nothing is added, the assertion message carries the tool's errors.
	/// </summary>
	internal static ushort Place(string prefab, Vector3 position)
	{
		BuildingTool tool = ToolsModifierControl.SetTool<BuildingTool>();
		tool.m_prefab = PrefabCollection<BuildingInfo>.FindLoaded(prefab);
		FastList<ushort> buildings = Singleton<BuildingManager>.instance.GetServiceBuildings(tool.m_prefab.m_class.m_service);
		int count = buildings.m_size;
		Click(tool, position);
		Assert.True(count + 1 == buildings.m_size, tool.GetErrors().ToString());
		return buildings.m_buffer[count];
	}

	[Fact]
	public void DistrictIsNamedAndReleased()
	{
		City.Load();
		DistrictManager manager = Singleton<DistrictManager>.instance;
		SimulationManager simulation = Singleton<SimulationManager>.instance;
		byte district;
		Assert.True(manager.CreateDistrict(out district));
		string generated = manager.GetDistrictName(district);
		Assert.False(string.IsNullOrEmpty(generated));
		// The rename is queued as a simulation action. Its task result is read only after a frame
		// has run it.
		ColossalFramework.Threading.AsyncTask<bool> task = simulation.AddAction(manager.SetDistrictName(district, "Harbour"));
		City.Run(1);
		Assert.True(task.result);
		Assert.Equal("Harbour", manager.GetDistrictName(district));
		// An empty name takes the custom name away: the generated one is back.
		simulation.AddAction(manager.SetDistrictName(district, string.Empty));
		City.Run(1);
		Assert.Equal(generated, manager.GetDistrictName(district));
		// The custom name is set again before release, so the later checks show a released slot
		// loses it.
		simulation.AddAction(manager.SetDistrictName(district, "Harbour"));
		UIView.Find<UITabstrip>("DistrictOptionPanel").selectedIndex = 0;
		// Paint uses brush index 0 and erase uses index 1. The erase circle is larger than the
		// painted one, so every painted cell is cleared and the district is released.
		Click(Tool(DistrictTool.Layer.Districts, DistrictTool.Mode.Paint, district), new Vector3(-650f, 0f, -350f));
		UIView.Find<UITabstrip>("DistrictOptionPanel").selectedIndex = 1;
		Click(Tool(DistrictTool.Layer.Districts, DistrictTool.Mode.Erase, 0), new Vector3(-650f, 0f, -350f));
		ToolsModifierControl.SetTool<DefaultTool>();
		Assert.Equal(District.Flags.None, manager.m_districts.m_buffer[district].m_flags);
		Assert.Null(manager.GetDistrictName(district));
		// The slot comes back without the released district's name.
		byte again;
		Assert.True(manager.CreateDistrict(out again));
		// The freed slot is handed out again, so the new district has the old id.
		Assert.Equal(district, again);
		Assert.NotEqual("Harbour", manager.GetDistrictName(again));
		// A 1-unit paint followed by a 20-unit unpaint with id 0 releases the recreated district
		// without using the tool.
		manager.ApplyBrush(false, new Vector3(-650f, 0f, -350f), 1f, again);
		manager.ApplyBrush(false, new Vector3(-650f, 0f, -350f), 20f, 0);
	}

	[Fact]
	public void LimitsRefusePastTheSlotCount()
	{
		City.Load();
		DistrictManager manager = Singleton<DistrictManager>.instance;
		System.Collections.Generic.List<byte> created = new System.Collections.Generic.List<byte>();
		byte district;
		// Creates districts until the manager refuses. 127 is also the largest id that the seven
		// bits read in the overlay test can hold.
		while (manager.CheckLimits())
		{
			Assert.True(manager.CreateDistrict(out district));
			created.Add(district);
		}
		Assert.Equal(127, manager.m_districtCount);
		// Once full, creation fails and the out id is 0.
		Assert.False(manager.CreateDistrict(out district));
		Assert.Equal(0, district);
		// Each district is painted with a 1-unit brush and then unpainted with a 20-unit brush at
		// the same spot. This frees every slot, so CheckLimits allows creation again.
		foreach (byte area in created)
		{
			manager.ApplyBrush(false, new Vector3(-650f, 0f, -650f), 1f, area);
			manager.ApplyBrush(false, new Vector3(-650f, 0f, -650f), 20f, 0);
		}
		Assert.True(manager.CheckLimits());
	}

	[Fact]
	public void ToolPaintsAndErasesDistricts()
	{
		City.Load();
		DistrictManager manager = Singleton<DistrictManager>.instance;
		byte a;
		byte b;
		Assert.True(manager.CreateDistrict(out a));
		Assert.True(manager.CreateDistrict(out b));
		// The brush is the option bar's medium one: 200 units across.
		UIView.Find<UITabstrip>("DistrictOptionPanel").selectedIndex = 1;
		// The two centres are √(200² + 200²) ≈ 283 units apart. That is more than the two radii of
		// 100 added together, so the circles don't touch.
		Click(Tool(DistrictTool.Layer.Districts, DistrictTool.Mode.Paint, a), new Vector3(-600f, 0f, -600f));
		Click(Tool(DistrictTool.Layer.Districts, DistrictTool.Mode.Paint, b), new Vector3(-400f, 0f, -400f));
		Assert.Equal(a, manager.GetDistrict(new Vector3(-600f, 0f, -600f)));
		// -530 lies 70 units from a's centre, inside its radius of 100.
		Assert.Equal(a, manager.GetDistrict(new Vector3(-530f, 0f, -600f)));
		Assert.Equal(b, manager.GetDistrict(new Vector3(-400f, 0f, -400f)));
		// (-600, -400) is 200 units from both centres, outside both circles.
		Assert.Equal(0, manager.GetDistrict(new Vector3(-600f, 0f, -400f)));
		// Painting the Districts layer leaves the park layer at 0.
		Assert.Equal(0, manager.GetPark(new Vector3(-600f, 0f, -600f)));
		int minX, minZ, maxX, maxZ;
		// For -700, -700 / 19.2 + 256 ≈ 219.5, which is cell 219. For -500 it is ≈ 229.96, which
		// is cell 229.
		manager.GetDistrictArea(a, out minX, out minZ, out maxX, out maxZ);
		// Cells of 19.2 units, the grid's centre at 256: the circle of radius 100 about -600.
		Assert.Equal(new int[] { 219, 219, 229, 229 }, new int[] { minX, minZ, maxX, maxZ });
		// Erasing with the large brush (400) takes all of a, and b keeps what lies outside it.
		UIView.Find<UITabstrip>("DistrictOptionPanel").selectedIndex = 2;
		// A radius of 200 about (-600, -600) stops about 83 units short of b's centre.
		Click(Tool(DistrictTool.Layer.Districts, DistrictTool.Mode.Erase, 0), new Vector3(-600f, 0f, -600f));
		Assert.Equal(District.Flags.None, manager.m_districts.m_buffer[a].m_flags);
		Assert.Equal(0, manager.GetDistrict(new Vector3(-600f, 0f, -600f)));
		Assert.Equal(b, manager.GetDistrict(new Vector3(-400f, 0f, -400f)));
		// Erasing at b's centre clears the rest of b, and b is released.
		Click(Tool(DistrictTool.Layer.Districts, DistrictTool.Mode.Erase, 0), new Vector3(-400f, 0f, -400f));
		Assert.Equal(District.Flags.None, manager.m_districts.m_buffer[b].m_flags);
		UIView.Find<UITabstrip>("DistrictOptionPanel").selectedIndex = 1;
		ToolsModifierControl.SetTool<DefaultTool>();
	}

	[Fact]
	public void OverlayAndLabelShowThePaintedDistrict()
	{
		City.Load();
		DistrictManager manager = Singleton<DistrictManager>.instance;
		byte district;
		Assert.True(manager.CreateDistrict(out district));
		UIView.Find<UITabstrip>("DistrictOptionPanel").selectedIndex = 1;
		Click(Tool(DistrictTool.Layer.Districts, DistrictTool.Mode.Paint, district), new Vector3(-600f, 0f, -600f));
		// The tool shows the districts; the frame's render pass has rebuilt the textures and labels.
		Assert.True(manager.DistrictsVisible);
		// Both overlay textures are private fields, so they are read by reflection.
		Texture2D texture1 = (Texture2D)typeof(DistrictManager).GetField("m_districtTexture1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager);
		Texture2D texture2 = (Texture2D)typeof(DistrictManager).GetField("m_districtTexture2", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager);
		// Texture 1 holds id bits 0-3 in r, g, b, a and texture 2 bits 4-6 in r, g, b.
		Color32 color1 = texture1.GetPixel(224, 224);
		Color32 color2 = texture2.GetPixel(224, 224);
		for (int bit = 0; bit < 7; bit++)
		{
			byte channel = (bit < 4) ? new byte[] { color1.r, color1.g, color1.b, color1.a }[bit] : new byte[] { color2.r, color2.g, color2.b }[bit - 4];
			// For example, id 5 (binary 101) expects r = 255, g = 0, b = 255 and a = 0 in texture
			// 1, and zeros in texture 2.
			Assert.Equal(((district >> bit) & 1) * 255, channel);
		}
		Vector3 label = manager.m_districts.m_buffer[district].m_nameLocation;
		// The label's anchor lies inside the district it names.
		Assert.Equal(district, manager.GetDistrict(label));
		Assert.True(manager.m_districts.m_buffer[district].m_nameSize.x > 0f);
		Vector3 hit;
		byte picked;
		byte park;
		// A vertical segment through the label picks that district.
		Assert.True(manager.RayCast(new Segment3(label + new Vector3(0f, 500f, 0f), label - new Vector3(0f, 500f, 0f)), Vector3.right, out hit, out picked, out park));
		Assert.Equal(district, picked);
		// label - (-300, 500, 0) equals label + (300, -500, 0). This is the same vertical ray
		// moved 300 units along x, beyond the 100-unit painted circle, so nothing is picked.
		Assert.False(manager.RayCast(new Segment3(label + new Vector3(300f, 500f, 0f), label - new Vector3(-300f, 500f, 0f)), Vector3.right, out hit, out picked, out park));
		UIView.Find<UITabstrip>("DistrictOptionPanel").selectedIndex = 2;
		Click(Tool(DistrictTool.Layer.Districts, DistrictTool.Mode.Erase, 0), new Vector3(-600f, 0f, -600f));
		// Erasing zeroes all four channels of the cell's texel.
		Assert.Equal(new Color32(0, 0, 0, 0), (Color32)texture1.GetPixel(224, 224));
		UIView.Find<UITabstrip>("DistrictOptionPanel").selectedIndex = 1;
		ToolsModifierControl.SetTool<DefaultTool>();
		Assert.False(manager.DistrictsVisible);
	}

	[Fact]
	public void CityFiguresComeFromTheBuildings()
	{
		City.Load();
		long cash = Singleton<EconomyManager>.instance.m_cashAmount;
		DistrictManager manager = Singleton<DistrictManager>.instance;
		byte district;
		Assert.True(manager.CreateDistrict(out district));
		UIView.Find<UITabstrip>("DistrictOptionPanel").selectedIndex = 1;
		Click(Tool(DistrictTool.Layer.Districts, DistrictTool.Mode.Paint, district), new Vector3(-600f, 0f, -600f));
		// 768 frames let the city figures settle before the baseline is read. District 0 holds the
		// city totals.
		City.Run(768);
		int capacity = manager.m_districts.m_buffer[0].GetEducation1Capacity();
		uint players = manager.m_districts.m_buffer[0].m_playerData.m_finalBuildingCount;
		ushort school = Place("Elementary School", new Vector3(-600f, 0f, -600f));
		// The station is √(150² + 50²) ≈ 158 units from the painted centre, outside its radius of
		// 100. It counts only in the city totals, which gives +2 buildings for the city but 1 for
		// the district.
		ushort station = Place("Police Station", new Vector3(-450f, 0f, -650f));
		City.Run(768);
		// The school's places count in its district and, as every district's, in the city's.
		Assert.Equal(300, manager.m_districts.m_buffer[district].GetEducation1Capacity());
		Assert.Equal(1u, manager.m_districts.m_buffer[district].m_playerData.m_finalBuildingCount);
		Assert.Equal(capacity + 300, manager.m_districts.m_buffer[0].GetEducation1Capacity());
		Assert.Equal(players + 2u, manager.m_districts.m_buffer[0].m_playerData.m_finalBuildingCount);
		Singleton<BuildingManager>.instance.ReleaseBuilding(school);
		Singleton<BuildingManager>.instance.ReleaseBuilding(station);
		// After both buildings are released, another run brings the school places back to the
		// baseline.
		City.Run(768);
		Assert.Equal(capacity, manager.m_districts.m_buffer[0].GetEducation1Capacity());
		Assert.Equal(0, manager.m_districts.m_buffer[district].GetEducation1Capacity());
		UIView.Find<UITabstrip>("DistrictOptionPanel").selectedIndex = 2;
		Click(Tool(DistrictTool.Layer.Districts, DistrictTool.Mode.Erase, 0), new Vector3(-600f, 0f, -600f));
		UIView.Find<UITabstrip>("DistrictOptionPanel").selectedIndex = 1;
		ToolsModifierControl.SetTool<DefaultTool>();
		// Building costs money, so the starting cash is put back.
		Singleton<EconomyManager>.instance.m_cashAmount = cash;
	}
}
