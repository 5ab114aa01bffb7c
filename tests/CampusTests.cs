/*
 * Exercises campus areas end to end. Helpers place buildings with a fixed random seed, paint a
 * campus park around a point with its administration building, fill student places with new
 * citizens, and release everything again. Tests run the simulation for set step counts and read
 * the park's fields in DistrictManager's park buffer, building problem flags, the academic-year
 * event and the campus panels. Parks are read through a ref into that buffer, so values read after
 * later City.Run calls are the current ones. Each test, when its checks pass, releases the
 * buildings and park it made.
 */
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.Math;
using ColossalFramework.UI;
using UnityEngine;
using Xunit;

/// <summary>
/// Campus areas (J10, J11, J20, J21), in the square around (500, 500).
/// </summary>
public class CampusTests
{
	internal static ushort Build(string name, float x, float z)
	{
		ushort building;
		// Seeding the Randomizer with 1 makes every placement draw the same numbers; the assert
		// fails the test if the building cannot go at (x, 0, z) with angle 0.
		Randomizer r = new Randomizer(1);
		Assert.True(Singleton<BuildingManager>.instance.CreateBuilding(out building, ref r, PrefabCollection<BuildingInfo>.FindLoaded(name), new Vector3(x, 0f, z), 0f, 0, 0u));
		return building;
	}

	/// <summary>
	/// A campus area painted around the point, with its administration building.
	/// </summary>
	internal static byte Campus(float x, float z, out ushort admin, byte park = 0)
	{
		// Park 0 means none was given, so a new level-1 generic campus is created; a nonzero park
		// is painted as is, which lets a caller choose the park index.
		if (park == 0)
		{
			Singleton<DistrictManager>.instance.CreatePark(out park, DistrictPark.ParkType.GenericCampus, DistrictPark.ParkLevel.Level1);
		}
		// The brush has radius 90 around the point; the admin sits 30 west and 30 south, about 42
		// away, inside the painted area.
		Singleton<DistrictManager>.instance.ApplyBrush(true, new Vector3(x, 0f, z), 90f, park);
		admin = Build("University Administration", x - 30f, z - 30f);
		return park;
	}

	/// <summary>
	/// Citizens of the city enrolled in the building's student places.
	/// </summary>
	internal static void Enroll(ushort building, int count)
	{
		CitizenManager cm = Singleton<CitizenManager>.instance;
		// Walks the building's citizen units from m_citizenUnits through m_nextUnit, filling up to
		// five slots in each unit flagged Student and passing over the rest; 120 citizens in
		// all-Student units fill 24 units.
		uint unit = Singleton<BuildingManager>.instance.m_buildings.m_buffer[building].m_citizenUnits;
		Randomizer r = new Randomizer(building);
		for (int i = 0; i < count; unit = cm.m_units.m_buffer[unit].m_nextUnit)
		{
			for (int j = 0; j < 5 && i < count && (cm.m_units.m_buffer[unit].m_flags & CitizenUnit.Flags.Student) != 0; j++, i++)
			{
				uint citizen;
				cm.CreateCitizen(out citizen, 100, 0, ref r);
				// The student flag and the work building point each new citizen at this school's
				// place.
				cm.m_citizens.m_buffer[citizen].m_flags |= Citizen.Flags.Student;
				cm.m_citizens.m_buffer[citizen].m_workBuilding = building;
				cm.m_units.m_buffer[unit].SetCitizen(j, citizen);
			}
		}
	}

	internal static void Remove(byte park, params ushort[] buildings)
	{
		foreach (ushort building in buildings)
		{
			Singleton<BuildingManager>.instance.ReleaseBuilding(building);
		}
		Singleton<DistrictManager>.instance.ReleasePark(park);
		City.Run(2);
	}

	/// <summary>
	/// Runs until the year report pops up (it pauses the game) and closes it as the player would.
	/// </summary>
	internal static void RunToYearEnd(AcademicYearReportPanel report)
	{
		// Capped at 200000 steps; the loop stops as soon as the simulation is paused, and the
		// assert then requires the report to be showing.
		for (int i = 0; i < 200000 && !Singleton<SimulationManager>.instance.SimulationPaused; i++)
		{
			City.Run(1);
		}
		Assert.True(report.component.isVisible);
		report.Hide();
		City.Run(1);
	}

	[Fact]
	public void CampusBuildingsJoinTheirAreaWithStudentsAttractivenessAndExpenses()
	{
		City.Load();
		DistrictManager dm = Singleton<DistrictManager>.instance;
		BuildingManager bm = Singleton<BuildingManager>.instance;
		ushort admin;
		byte park = Campus(400f, 400f, out admin);
		// Faculty and first library lie within the 90-unit brush around (400, 400); the second
		// library at (400, 660) is 260 away, outside it.
		ushort faculty = Build("University Faculty", 430f, 390f);
		ushort library = Build("University Library", 390f, 430f);
		ushort outside = Build("University Library", 400f, 660f);
		Enroll(faculty, 120);
		Enroll(library, 30);
		// After 512 steps the generic campus has become a University, and the student count is the
		// 120 plus 30 enrolled.
		City.Run(512);
		ref DistrictPark campus = ref dm.m_parks.m_buffer[park];
		Assert.Equal(DistrictPark.ParkType.University, campus.m_parkType);
		Assert.Equal(150u, campus.m_studentCount);
		Assert.Equal(300u, campus.m_studentCapacity);
		Assert.Equal(20, campus.GetCampusAttractiveness());
		// Tuition is per student at the level-1 entry of the level table: 150 students times its
		// per-student money.
		Assert.Equal(150u * dm.m_properties.m_parkProperties.m_campusLevelInfo[1].m_tuitionMoneyPerStudent, campus.m_finalTicketIncome);
		int upkeep = 0;
		// The campus expense is the maintenance summed over the three buildings inside; the
		// outside library is left out and flagged NotInCampusArea instead.
		foreach (ushort building in new[] { admin, faculty, library })
		{
			upkeep += ((PlayerBuildingAI)bm.m_buildings.m_buffer[building].Info.m_buildingAI).GetFinalAdjustedMaintenanceCost(building, ref bm.m_buildings.m_buffer[building]);
		}
		Assert.Equal(upkeep, dm.GetCampusExpenses(park));
		Assert.NotEqual(Notification.Problem.None, bm.m_buildings.m_buffer[outside].m_problems & Notification.Problem.NotInCampusArea);
		Assert.Equal(Notification.Problem.None, bm.m_buildings.m_buffer[library].m_problems & Notification.Problem.NotInCampusArea);
		// Removing the library drops the count to the faculty's 120 and attractiveness to 0, so
		// the 20 came from the library.
		bm.ReleaseBuilding(library);
		City.Run(256);
		Assert.Equal(120u, campus.m_studentCount);
		Assert.Equal(0, campus.GetCampusAttractiveness());
		Remove(park, admin, faculty, outside);
	}

	[Fact]
	public void AcademicYearRunsThroughMidtermAndTogaPartyToTheLedger()
	{
		City.Load();
		DistrictManager dm = Singleton<DistrictManager>.instance;
		BuildingManager bm = Singleton<BuildingManager>.instance;
		EventManager em = Singleton<EventManager>.instance;
		ushort admin;
		byte park = Campus(600f, 400f, out admin);
		ushort faculty = Build("University Faculty", 630f, 390f);
		ushort library = Build("University Library", 590f, 430f);
		Enroll(faculty, 150);
		City.Run(600);
		ref DistrictPark campus = ref dm.m_parks.m_buffer[park];
		ushort year = bm.m_buildings.m_buffer[admin].m_eventIndex;
		Assert.IsType<AcademicYearAI>(em.m_events.m_buffer[year].Info.m_eventAI);
		// The party times are drawn at random; a year may draw none.
		if (em.m_events.m_buffer[year].m_togaPartyStartTime1 == 0f && em.m_events.m_buffer[year].m_togaPartyStartTime2 == 0f)
		{
			// A start time of 0.1 ensures at least one party for the checks below.
			em.m_events.m_buffer[year].m_togaPartyStartTime1 = 0.1f;
		}
		int arrived = 0;
		// Steps 64 at a time, at most 2000 times, until the year is half over and someone has come
		// to a party; the maximum arrival count seen over the batches is kept.
		for (int i = 0; i < 2000 && (campus.GetAcademicYearProgress() < 0.5f || arrived == 0); i++)
		{
			City.Run(64);
			arrived = Mathf.Max(arrived, campus.m_arrivedAtParty);
		}
		Assert.True(arrived > 0);
		ushort mainGate;
		Assert.True(dm.MainCampusExists(out mainGate));
		Assert.Equal(mainGate, dm.m_academicYearMidterm.m_buildingID);
		RunToYearEnd(UIView.library.Get<AcademicYearReportPanel>("AcademicYearReportPanel"));
		DistrictYearReportData last = campus.m_ledger.ReadYearData(DistrictPark.AcademicYear.Last);
		Assert.Equal(150, last.m_studentCount);
		Assert.Equal((byte)DistrictPark.ParkLevel.Level1, last.m_reputationLevel);
		Assert.True(last.m_togaPartyCount >= 1);
		City.Run(600);
		Assert.False(campus.GraduationInProgress());
		// After 600 more steps the graduation is over and the admin carries a different event
		// index, a new academic year.
		Assert.NotEqual(year, bm.m_buildings.m_buffer[admin].m_eventIndex);
		Remove(park, admin, faculty, library);
	}

	[Fact]
	public void MainCampusPassesOnWhenItsAdministrationGoes()
	{
		City.Load();
		DistrictManager dm = Singleton<DistrictManager>.instance;
		byte first;
		byte second;
		dm.CreatePark(out first, DistrictPark.ParkType.GenericCampus, DistrictPark.ParkLevel.Level1);
		dm.CreatePark(out second, DistrictPark.ParkType.GenericCampus, DistrictPark.ParkLevel.Level1);
		ushort adminA;
		ushort adminB;
		// Park A takes the lower of the two created indices and runs 600 steps before park B
		// exists.
		byte parkA = Campus(400f, 600f, out adminA, (byte)Mathf.Min(first, second));
		City.Run(600);
		byte parkB = Campus(600f, 600f, out adminB, (byte)Mathf.Max(first, second));
		City.Run(600);
		// With A's administration gone, a main gate must still exist, must not be A's admin, and
		// A's main-campus flag must be cleared.
		Singleton<BuildingManager>.instance.ReleaseBuilding(adminA);
		City.Run(2);
		ushort mainGate;
		Assert.True(dm.MainCampusExists(out mainGate));
		Assert.NotEqual(adminA, mainGate);
		Assert.False(dm.m_parks.m_buffer[parkA].m_isMainCampus);
		dm.ReleasePark(parkA);
		Remove(parkB, adminB);
	}

	[Fact]
	public void CampusPanelShowsTheCampusAndWritesBack()
	{
		City.Load();
		DistrictManager dm = Singleton<DistrictManager>.instance;
		EconomyManager economy = Singleton<EconomyManager>.instance;
		ushort admin;
		byte park = Campus(400f, 400f, out admin);
		ushort faculty = Build("University Faculty", 430f, 390f);
		Enroll(faculty, 42);
		City.Run(300);
		InstanceID id = default(InstanceID);
		id.Park = park;
		WorldInfoPanel.Show<CampusWorldInfoPanel>(Vector3.zero, id);
		CampusWorldInfoPanel panel = UIView.library.Get<CampusWorldInfoPanel>("CampusWorldInfoPanel");
		City.Run(1);
		Assert.Equal(dm.GetParkName(park), panel.Find<UITextField>("AreaName").text);
		// With only the faculty, the capacity is 200 (300 when a library was added too).
		Assert.Equal("Students: 42 / 200", panel.Find<UILabel>("StudentCapacityLabel").text);
		Assert.Equal("Academic works: 0 / 48", panel.Find<UILabel>("TotalAcademicWorksLabel").text);
		Assert.EndsWith("level 1", panel.Find<UILabel>("ReputationLabel").text);
		UITextField name = panel.Find<UITextField>("AreaName");
		name.text = "North Campus";
		// The new name is committed on Return, as when a player presses Enter.
		name.OnKeyDown(new UIKeyEventParameter(name, KeyCode.Return, false, false, false));
		panel.Find<UISlider>("SliderAcademicStaff").value = 12f;
		// In German the sorted team names are out of the identities' order; the policy rows are filled again.
		UIDropDown identities = panel.Find<UIDropDown>("DropDownVarsityIdentity");
		identities.selectedIndex = 0;
		LocaleManager locales = SingletonLite<LocaleManager>.instance;
		locales.LoadLocaleByIndex(locales.GetLocaleIndex("de"));
		// The chosen index is the German name's place in the sorted list; after switching back,
		// the stored identity must be Eagles' index in VARSITY_IDENTITIES, not this list position.
		identities.selectedIndex = System.Array.IndexOf(identities.items, Locale.Get("CAMPUSPANEL_VARSITYSPORTS_TEAMSUFFIX", "Eagles"));
		UIButton policy = panel.Find<UIPanel>("PoliciesPanel").components[0].Find<UIButton>("PolicyButton");
		policy.SimulateClick();
		City.Run(2);
		locales.LoadLocaleByIndex(locales.GetLocaleIndex("en"));
		Assert.Equal(System.Array.IndexOf(DistrictPark.VARSITY_IDENTITIES, "Eagles"), dm.m_parks.m_buffer[park].m_varsityIdentityIndex);
		Assert.Equal("North Campus", dm.GetParkName(park));
		Assert.Equal(12, dm.m_parks.m_buffer[park].m_academicStaffCount);
		Assert.True(dm.IsParkPolicySet((DistrictPolicies.Policies)policy.objectUserData, park));
		long cash = economy.m_cashAmount;
		int price = dm.m_properties.m_parkProperties.m_campusProperties.m_researchGrantPrice * 100;
		UIButton grant = panel.Find<UIButton>("ButtonBuyResearchGrant");
		// One unit short of the price, the click must buy nothing, leaving grant type 0 and cash
		// untouched; with the saved cash back the same click buys and takes exactly the price.
		economy.m_cashAmount = price - 1;
		City.Run(1);
		grant.SimulateClick();
		City.Run(1);
		Assert.Equal(0, dm.m_parks.m_buffer[park].m_grantType);
		Assert.Equal(price - 1, economy.m_cashAmount);
		economy.m_cashAmount = cash;
		City.Run(1);
		grant.SimulateClick();
		City.Run(1);
		Assert.NotEqual(0, dm.m_parks.m_buffer[park].m_grantType);
		Assert.Equal(cash - price, economy.m_cashAmount);
		economy.m_cashAmount = cash;
		panel.Hide();
		Remove(park, admin, faculty);
	}

	[Fact]
	public void CampusPanelShowsArenaUpkeepOnTheScaleOfTheCampusBuildings()
	{
		City.Load();
		ushort admin;
		byte park = Campus(400f, 400f, out admin);
		City.Run(2);
		ushort arena = Build("Basketball Arena", 430f, 390f);
		City.Run(300);
		InstanceID id = default(InstanceID);
		id.Park = park;
		WorldInfoPanel.Show<CampusWorldInfoPanel>(Vector3.zero, id);
		CampusWorldInfoPanel panel = UIView.library.Get<CampusWorldInfoPanel>("CampusWorldInfoPanel");
		// The varsity sports tab is selected by the zOrder of its button.
		panel.SetTabstripSelectedIndex(panel.Find<UIButton>("TabVarsitySports").zOrder);
		City.Run(1);
		// The administration and the arena have the same maintenance cost.
		Assert.Equal("16", panel.Find<UILabel>("ExpensesBuildingUpkeep").text);
		Assert.Equal("16", panel.Find<UILabel>("UpkeepExpenses").text);
		panel.Hide();
		Remove(park, admin, arena);
	}

	[Fact]
	public void YearReportShowsEachYearOfTheCampus()
	{
		City.Load();
		DistrictManager dm = Singleton<DistrictManager>.instance;
		ushort admin;
		byte park = Campus(600f, 600f, out admin);
		ushort faculty = Build("University Faculty", 630f, 590f);
		ushort library = Build("University Library", 590f, 630f);
		Enroll(faculty, 120);
		City.Run(300);
		AcademicYearReportPanel report = UIView.library.Get<AcademicYearReportPanel>("AcademicYearReportPanel");
		// The year end is queued on the simulation instead of waiting a full year; the first
		// report, 120 students, is hidden before 30 more enroll in the library.
		Singleton<SimulationManager>.instance.AddAction(dm.OnAcademicYearEnded);
		City.Run(1);
		report.Hide();
		Enroll(library, 30);
		City.Run(300);
		Singleton<SimulationManager>.instance.AddAction(dm.OnAcademicYearEnded);
		City.Run(1);
		Assert.True(report.component.isVisible);
		System.Collections.Generic.List<byte> campi = new System.Collections.Generic.List<byte>();
		// Rebuilds the report's tab order, in-use campus parks with a main gate by ascending
		// index, so the park's tab is its position in this list.
		for (int i = 1; i < dm.m_parks.m_buffer.Length; i++)
		{
			if (dm.m_parks.m_buffer[i].m_flags != DistrictPark.Flags.None && dm.m_parks.m_buffer[i].IsCampus && dm.m_parks.m_buffer[i].m_mainGate != 0)
			{
				campi.Add((byte)i);
			}
		}
		report.Find<UITabstrip>("TabstripCampi").selectedIndex = campi.IndexOf(park);
		Assert.Equal(dm.GetParkName(park), report.Find<UIButton>("Tab" + (campi.IndexOf(park) + 1)).text);
		Assert.Equal(campi.Count > 1, report.Find<UIButton>("Tab2").isVisible);
		Assert.Equal("150", report.Find<UILabel>("NumberStudentCount").text);
		// The second year shows 150 and the change from the first, 150 - 120 = +30.
		Assert.Equal("(+30)", report.Find<UILabel>("NumberStudentCountChange").text);
		UIButton prev = report.Find<UIButton>("PrevYear");
		UIButton next = report.Find<UIButton>("NextYear");
		// Only two years exist, so Next is off on the latest and Prev goes off after one step
		// back.
		Assert.False(next.isEnabled);
		prev.SimulateClick();
		Assert.Equal("120", report.Find<UILabel>("NumberStudentCount").text);
		Assert.False(prev.isEnabled);
		next.SimulateClick();
		Assert.Equal("150", report.Find<UILabel>("NumberStudentCount").text);
		report.Hide();
		City.Run(1);
		Remove(park, admin, faculty, library);
	}

	[Fact]
	public void CampusLevelFollowsTheRequirementsAtTheYearEnd()
	{
		City.Load();
		DistrictManager dm = Singleton<DistrictManager>.instance;
		byte park;
		dm.CreatePark(out park, DistrictPark.ParkType.University, DistrictPark.ParkLevel.Level1);
		ref DistrictPark campus = ref dm.m_parks.m_buffer[park];
		DistrictParkProperties.CampusLevelInfo level2 = dm.m_properties.m_parkProperties.m_campusLevelInfo[2];
		// Students and attractiveness meet level 2 exactly but works are one short, so the year
		// end should keep level 1 unless the works count itself reaches the requirement during the
		// call, which the assertion also accepts.
		campus.m_studentCount = (uint)level2.m_studentsRequirement;
		campus.m_campusBuildingAttractiveness = (uint)level2.m_attractivenessRequirement;
		campus.m_academicWorksData.m_worksCount = level2.m_academicWorksRequirement - 1;
		campus.OnAcademicYearEnded(park);
		Assert.True(campus.m_parkLevel == DistrictPark.ParkLevel.Level1 || campus.m_academicWorksData.m_worksCount >= level2.m_academicWorksRequirement);
		campus.m_academicWorksData.m_worksCount = level2.m_academicWorksRequirement;
		campus.OnAcademicYearEnded(park);
		Assert.Equal(DistrictPark.ParkLevel.Level2, campus.m_parkLevel);
		Assert.Equal((byte)2, campus.m_ledger.ReadYearData(DistrictPark.AcademicYear.Last).m_reputationLevel);
		// With no students the next year end drops the campus back to level 1.
		campus.m_studentCount = 0;
		campus.OnAcademicYearEnded(park);
		Assert.Equal(DistrictPark.ParkLevel.Level1, campus.m_parkLevel);
		dm.ReleasePark(park);
	}
}
