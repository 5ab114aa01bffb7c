/*
 * Saves the simulation to a memory stream, clears what it wrote into the district manager, and
 * loads the stream back through the level loader. It then compares names, flags, painted cells,
 * policies and campus records with the values read before saving. The second test saves and loads
 * a city with buildings inside a campus and a park, and checks that the per-area building counts
 * are rebuilt after loading. Both tests turn the content packs on before creating their areas and
 * off again at the end, and erase or release what they made.
 */
using System.IO;
using ColossalFramework;
using UnityEngine;
using Xunit;

/// <summary>
/// Saving and loading: the simulation's data written to a stream and loaded back by the level
/// loader.
/// </summary>
public class SaveTests
{
	[Fact]
	public void SavedCityLoadsBackEqual()
	{
		City.Load();
		DistrictManager manager = Singleton<DistrictManager>.instance;
		SimulationManager simulation = Singleton<SimulationManager>.instance;
		// A saved campus is kept on loading only when its pack is owned, and so are the other
		// helpers' parks of the shared city.
		SteamHelper.SetDLCOwned(SteamHelper.DLC.ParksDLC, true);
		SteamHelper.SetDLCOwned(SteamHelper.DLC.IndustryDLC, true);
		SteamHelper.SetDLCOwned(SteamHelper.DLC.CampusDLC, true);
		byte a;
		byte b;
		byte campus;
		Assert.True(manager.CreateDistrict(out a));
		Assert.True(manager.CreateDistrict(out b));
		manager.ApplyBrush(false, new Vector3(-600f, 0f, 450f), 80f, a);
		manager.ApplyBrush(false, new Vector3(-400f, 0f, 550f), 80f, b);
		Assert.True(manager.CreatePark(out campus, DistrictPark.ParkType.University, DistrictPark.ParkLevel.Level1));
		manager.ApplyBrush(true, new Vector3(-500f, 0f, 500f), 100f, campus);
		// Names are set through queued actions that run on the next step, so one frame runs before
		// anything is saved.
		simulation.AddAction(manager.SetDistrictName(a, "Old Town"));
		simulation.AddAction(manager.SetDistrictName(b, "Harbour"));
		simulation.AddAction(manager.SetParkName(campus, "Hill College"));
		City.Run(1);
		manager.SetDistrictPolicy(DistrictPolicies.Policies.SmokeDetectors, a);
		manager.SetParkPolicy(DistrictPolicies.Policies.FreeLunch, campus);
		ref DistrictPark park = ref manager.m_parks.m_buffer[campus];
		park.AddAcademicWork();
		park.AddAcademicWork();
		// The ticket income is written before AdvanceYear so that it lands in the Last year read
		// back after loading, along with the 320 students and 45 attractiveness passed here.
		park.m_ledger.WriteTicketsIncome(DistrictPark.SportIndex.Basketball, 4200uL);
		park.m_ledger.AdvanceYear(1, 320, 45, 2);
		District.Flags flagsA = manager.m_districts.m_buffer[a].m_flags;
		uint alphaA = manager.m_districts.m_buffer[a].m_totalAlpha;
		uint alphaB = manager.m_districts.m_buffer[b].m_totalAlpha;
		DistrictPark saved = park;
		MemoryStream stream = new MemoryStream();
		simulation.SaveData(stream);

		// What the loader does not read from the stream (the props and trees counted into the
		// parks) is kept aside for the other tests of the shared city.
		DistrictPark[] parks = (DistrictPark[])manager.m_parks.m_buffer.Clone();
		// Erasing and releasing before the load means every later assert must be satisfied by the
		// stream; the asserts below confirm the state is cleared.
		manager.ApplyBrush(false, new Vector3(-600f, 0f, 450f), 120f, 0);
		manager.ApplyBrush(false, new Vector3(-400f, 0f, 550f), 120f, 0);
		manager.ReleasePark(campus);
		Assert.Equal(District.Flags.None, manager.m_districts.m_buffer[a].m_flags);
		Assert.Null(manager.GetParkName(campus));
		// The stream is rewound, because saving left its position at the end.
		stream.Position = 0L;
		Singleton<LoadingManager>.instance.LoadLevel(SimulationManager.UpdateMode.LoadGame, stream);
		// Each park's prop, tree and decoration counts are copied back from the clone taken before
		// the load.
		for (int i = 0; i < parks.Length; i++)
		{
			manager.m_parks.m_buffer[i].m_propCount = parks[i].m_propCount;
			manager.m_parks.m_buffer[i].m_treeCount = parks[i].m_treeCount;
			manager.m_parks.m_buffer[i].m_decorationCount = parks[i].m_decorationCount;
			manager.m_parks.m_buffer[i].m_decorationCount2 = parks[i].m_decorationCount2;
		}

		Assert.Equal("Old Town", manager.GetDistrictName(a));
		Assert.Equal("Harbour", manager.GetDistrictName(b));
		Assert.Equal("Hill College", manager.GetParkName(campus));
		Assert.Equal(flagsA, manager.m_districts.m_buffer[a].m_flags);
		// park is a ref into the buffer, so these asserts read the loaded values.
		Assert.Equal(saved.m_flags, park.m_flags);
		Assert.Equal(alphaA, manager.m_districts.m_buffer[a].m_totalAlpha);
		Assert.Equal(alphaB, manager.m_districts.m_buffer[b].m_totalAlpha);
		Assert.Equal(saved.m_totalAlpha, park.m_totalAlpha);
		// The painted cells survive too: the points still map to district b and to the campus.
		Assert.Equal(b, manager.GetDistrict(new Vector3(-400f, 0f, 550f)));
		Assert.Equal(campus, manager.GetPark(new Vector3(-500f, 0f, 500f)));
		Assert.True(manager.IsDistrictPolicySet(DistrictPolicies.Policies.SmokeDetectors, a));
		Assert.False(manager.IsDistrictPolicySet(DistrictPolicies.Policies.SmokeDetectors, b));
		Assert.True(manager.IsParkPolicySet(DistrictPolicies.Policies.FreeLunch, campus));
		Assert.Equal(DistrictPark.ParkType.University, park.m_parkType);
		Assert.Equal(saved.m_academicWorksData, park.m_academicWorksData);
		Assert.Equal(2, park.m_academicWorksData.m_worksCount);
		DistrictYearReportData last = park.m_ledger.ReadYearData(DistrictPark.AcademicYear.Last);
		Assert.Equal(320, last.m_studentCount);
		Assert.Equal(45, last.m_campusAttractiveness);
		Assert.Equal(4200uL, last.ticketsIncome[(int)DistrictPark.SportIndex.Basketball]);
		Assert.Equal(saved.m_ledger.ReadYearData(DistrictPark.AcademicYear.Last).m_academicWorksData, last.m_academicWorksData);

		manager.ApplyBrush(false, new Vector3(-600f, 0f, 450f), 120f, 0);
		manager.ApplyBrush(false, new Vector3(-400f, 0f, 550f), 120f, 0);
		manager.ReleasePark(campus);
		SteamHelper.SetDLCOwned(SteamHelper.DLC.ParksDLC, false);
		SteamHelper.SetDLCOwned(SteamHelper.DLC.IndustryDLC, false);
		SteamHelper.SetDLCOwned(SteamHelper.DLC.CampusDLC, false);
	}

	[Fact]
	public void LoadedBuildingsAreCountedInTheirAreasAgain()
	{
		City.Load();
		DistrictManager manager = Singleton<DistrictManager>.instance;
		SimulationManager simulation = Singleton<SimulationManager>.instance;
		SteamHelper.SetDLCOwned(SteamHelper.DLC.ParksDLC, true);
		SteamHelper.SetDLCOwned(SteamHelper.DLC.CampusDLC, true);
		byte campus;
		byte park;
		ushort admin;
		Assert.True(manager.CreatePark(out campus, DistrictPark.ParkType.University, DistrictPark.ParkLevel.Level1));
		Assert.True(manager.CreatePark(out park, DistrictPark.ParkType.Generic, DistrictPark.ParkLevel.Level1));
		CampusTests.Campus(500f, 500f, out admin, campus);
		manager.ApplyBrush(true, new Vector3(-400f, 0f, -600f), 90f, park);
		ushort faculty = CampusTests.Build("University Faculty", 470f, 530f);
		ushort arena = CampusTests.Build("Basketball Arena", 530f, 530f);
		ushort gate = CampusTests.Build("City Park Main Gate", -400f, -600f);
		ushort pavilion = CampusTests.Build("Park Pavilion", -350f, -560f);
		// 300 frames run before saving and again after loading, so both the saved and the reloaded
		// buildings are stepped into their areas.
		City.Run(300);
		MemoryStream stream = new MemoryStream();
		simulation.SaveData(stream);
		stream.Position = 0L;
		Singleton<LoadingManager>.instance.LoadLevel(SimulationManager.UpdateMode.LoadGame, stream);
		City.Run(300);

		BuildingManager buildings = Singleton<BuildingManager>.instance;
		ref DistrictPark area = ref manager.m_parks.m_buffer[campus];
		// After loading, each building is counted once in its own area.
		Assert.Equal(1, manager.GetParkBuildingCount(campus, buildings.m_buildings.m_buffer[faculty].Info));
		Assert.Equal(1, manager.GetParkBuildingCount(campus, buildings.m_buildings.m_buffer[arena].Info));
		Assert.Equal(1, manager.GetParkBuildingCount(park, buildings.m_buildings.m_buffer[pavilion].Info));
		Assert.Equal(1, area.GetArenasCount());
		Assert.Equal(1, area.GetActiveArenasCount());
		// Releasing the arena lowers both the building count and the arena counts at once, without
		// a step.
		buildings.ReleaseBuilding(arena);
		Assert.Equal(0, manager.GetParkBuildingCount(campus, PrefabCollection<BuildingInfo>.FindLoaded("Basketball Arena")));
		Assert.Equal(0, area.GetArenasCount());
		Assert.Equal(0, area.GetActiveArenasCount());
		CampusTests.Remove(campus, admin, faculty);
		CampusTests.Remove(park, gate, pavilion);
		SteamHelper.SetDLCOwned(SteamHelper.DLC.ParksDLC, false);
		SteamHelper.SetDLCOwned(SteamHelper.DLC.CampusDLC, false);
	}
}
