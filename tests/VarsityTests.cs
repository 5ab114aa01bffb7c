/*
 * Tests of varsity sports on a campus. Each test starts from City.Load, advances the simulation in
 * City.Run steps, and ends by removing the campuses, arenas or park it made so the next test
 * starts without them. Visit sends residents from one building to another so that an arena's match
 * sees attendance. CountMascots counts the citizen instances that have the arena as their source.
 * ProbeMatch exposes the match AI's win probability for direct checks, and the trophy test writes
 * the ledger itself and ends academic years by hand.
 */
using System;
using ColossalFramework;
using ColossalFramework.Math;
using ColossalFramework.UI;
using UnityEngine;
using Xunit;

/// <summary>
/// Varsity sports (J12), the win probability's and the trophy's rules.
/// </summary>
public class VarsityTests
{
	/// <summary>
	/// Derives from the match AI only to call GetWinProbability from a test; the test adds it as a
	/// component on a new GameObject and destroys that object at the end.
	/// </summary>
	private class ProbeMatch : VarsitySportsMatchAI
	{
		public float Probability(ref EventData data)
		{
			// The test passes an EventData whose only filled field is m_building, so the arena is
			// the only input taken from the event.
			return GetWinProbability(0, ref data);
		}
	}

	/// <summary>
	/// Residents walking from one building to a visit at another.
	/// </summary>
	internal static void Visit(ushort source, ushort target, int count)
	{
		CitizenManager cm = Singleton<CitizenManager>.instance;
		CitizenInfo info = PrefabCollection<CitizenInfo>.FindLoaded("Residential Female Adult0");
		// Seeded with the target's id, so repeated visits to the same arena draw the same random
		// sequence.
		Randomizer r = new Randomizer(target);
		for (int i = 0; i < count; i++)
		{
			uint citizen;
			ushort instance;
			cm.CreateCitizen(out citizen, 100, 0, ref r);
			cm.CreateCitizenInstance(out instance, ref r, info, citizen);
			// The source is set before the target, so each instance starts out from source and
			// walks to target.
			info.m_citizenAI.SetSource(instance, ref cm.m_instances.m_buffer[instance], source);
			info.m_citizenAI.SetTarget(instance, ref cm.m_instances.m_buffer[instance], target);
		}
	}

	/// <summary>
	/// Follows the chain that starts at the arena's m_sourceCitizens through each instance's
	/// m_nextSourceInstance until the empty link 0; the match test treats these instances as
	/// mascots.
	/// </summary>
	private static int CountMascots(ushort arena)
	{
		CitizenManager cm = Singleton<CitizenManager>.instance;
		int count = 0;
		for (ushort i = Singleton<BuildingManager>.instance.m_buildings.m_buffer[arena].m_sourceCitizens; i != 0; i = cm.m_instances.m_buffer[i].m_nextSourceInstance)
		{
			count++;
		}
		return count;
	}

	[Fact]
	public void MovedArenaLeavesItsOldCampusForItsNewOne()
	{
		City.Load();
		DistrictManager dm = Singleton<DistrictManager>.instance;
		ushort adminA;
		ushort adminB;
		// The two campuses lie apart, and the arena's first spot (400, 640) lies next to campus
		// A's centre (380, 620).
		byte parkA = CampusTests.Campus(380f, 620f, out adminA);
		byte parkB = CampusTests.Campus(620f, 380f, out adminB);
		City.Run(2);
		ushort arena = CampusTests.Build("Basketball Arena", 400f, 640f);
		BuildingInfo info = Singleton<BuildingManager>.instance.m_buildings.m_buffer[arena].Info;
		Assert.Equal(1, dm.GetParkBuildingCount(parkA, info));
		// Moving the arena to (640, 400), next to campus B, must move both its park building count
		// and its arena count from A to B.
		Singleton<BuildingManager>.instance.RelocateBuilding(arena, new Vector3(640f, 0f, 400f), 0f);
		Assert.Equal(0, dm.GetParkBuildingCount(parkA, info));
		Assert.Equal(1, dm.GetParkBuildingCount(parkB, info));
		Assert.Equal(0, dm.m_parks.m_buffer[parkA].GetArenasCount());
		Assert.Equal(1, dm.m_parks.m_buffer[parkB].GetArenasCount());
		// An arena from outside any campus joins the campus that the first one left.
		ushort outside = CampusTests.Build("Basketball Arena", 900f, 900f);
		Singleton<BuildingManager>.instance.RelocateBuilding(outside, new Vector3(400f, 0f, 640f), 0f);
		Assert.Equal(1, dm.GetParkBuildingCount(parkA, info));
		Assert.Equal(1, dm.m_parks.m_buffer[parkA].GetArenasCount());
		CampusTests.Remove(parkA, adminA, outside);
		CampusTests.Remove(parkB, adminB, arena);
	}

	[Fact]
	public void ArenaHostsMatchesWrittenToTheLedgerAndThePanel()
	{
		City.Load();
		DistrictManager dm = Singleton<DistrictManager>.instance;
		BuildingManager bm = Singleton<BuildingManager>.instance;
		EventManager em = Singleton<EventManager>.instance;
		ushort admin;
		byte park = CampusTests.Campus(500f, 500f, out admin);
		// The campus is left to settle for 300 steps so the attractiveness read next is a stable
		// baseline.
		City.Run(300);
		ref DistrictPark campus = ref dm.m_parks.m_buffer[park];
		int attractiveness = campus.GetCampusAttractiveness();
		ushort arena = CampusTests.Build("Basketball Arena", 530f, 530f);
		Assert.Equal(1, campus.GetArenasCount());
		// The arena counts toward the campus's arenas at once, but becomes active, sets the sport
		// and adds its attractiveness only after the simulation runs.
		City.Run(256);
		Assert.Equal(1, campus.GetActiveArenasCount());
		Assert.Equal(DistrictPark.Sports.Basketball, campus.m_sports);
		Assert.Equal(attractiveness + VarsitySportsArenaAI.CampusAttractiveness, campus.GetCampusAttractiveness());
		InstanceID id = default(InstanceID);
		id.Park = park;
		WorldInfoPanel.Show<CampusWorldInfoPanel>(Vector3.zero, id);
		CampusWorldInfoPanel panel = UIView.library.Get<CampusWorldInfoPanel>("CampusWorldInfoPanel");
		// One step lets the panel fill its controls before the slider is moved.
		City.Run(1);
		panel.Find<UISlider>("SliderVarsityCheerleaders").value = 100f;
		City.Run(4);
		Assert.Equal(100, campus.m_cheerleadingBudget);
		Assert.Equal(attractiveness + VarsitySportsArenaAI.CampusAttractiveness + campus.CalculateCheerleadingAttractivenessBonus(), campus.GetCampusAttractiveness());
		// Waits at most 5000 steps for the arena's current event to reach Preparing, so visitors
		// arrive before the match starts.
		for (int i = 0; i < 5000 && (em.m_events.m_buffer[bm.m_buildings.m_buffer[arena].m_eventIndex].m_flags & EventData.Flags.Preparing) == EventData.Flags.None; i++)
		{
			City.Run(1);
		}
		ushort match = bm.m_buildings.m_buffer[arena].m_eventIndex;
		byte won = 0, lost = 0, cancelled = 0;
		ulong winnings = 0, tickets = 0;
		// Ledger counters are read before the match as a baseline, so the later checks compare
		// differences and not absolute values.
		campus.m_ledger.ReadVarsitySportsData(DistrictPark.AcademicYear.Current, DistrictPark.SportIndex.Basketball, ref won, ref lost, ref cancelled, ref winnings, ref tickets);
		Visit(admin, arena, 40);
		for (int i = 0; i < 5000 && (em.m_events.m_buffer[match].m_flags & EventData.Flags.Completed) == EventData.Flags.None; i++)
		{
			City.Run(1);
		}
		int visitors, others, capacity;
		((VarsitySportsMatchAI)em.m_events.m_buffer[match].Info.m_eventAI).CountVisitors(match, ref em.m_events.m_buffer[match], out visitors, out others, out capacity);
		Assert.Equal(40, visitors);
		byte won2 = 0, lost2 = 0;
		ulong tickets2 = 0;
		campus.m_ledger.ReadVarsitySportsData(DistrictPark.AcademicYear.Current, DistrictPark.SportIndex.Basketball, ref won2, ref lost2, ref cancelled, ref winnings, ref tickets2);
		bool success = (em.m_events.m_buffer[match].m_flags & EventData.Flags.Success) != EventData.Flags.None;
		// A match ends as exactly one win or one loss, chosen by its Success flag.
		Assert.Equal(won + (success ? 1 : 0), won2);
		Assert.Equal(lost + (success ? 0 : 1), lost2);
		// Ticket income grows by visitors times price: 40 visitors at a price of 500 would add
		// 20000.
		Assert.Equal(tickets + 40uL * campus.m_ticketPrice, tickets2);
		Assert.True(CountMascots(arena) > 0);
		panel.Find<UIColorField>("ColorFieldTeamColor").selectedColor = new Color(1f, 0f, 0f, 1f);
		City.Run(1);
		Assert.Equal(new Color32(255, 0, 0, 255), campus.m_varsityColor);
		ushort mascot = bm.m_buildings.m_buffer[arena].m_sourceCitizens;
		Assert.Equal(new Color32(255, 0, 0, 255), Singleton<CitizenManager>.instance.m_instances.m_buffer[mascot].m_color);
		// Choosing identity 2 turns on the Team03Ad event policy and removes the mascots, so the
		// count falls to 0.
		panel.Find<UIDropDown>("DropDownVarsityIdentity").selectedIndex = 2;
		City.Run(1);
		Assert.Equal(2, campus.m_varsityIdentityIndex);
		Assert.NotEqual(DistrictPolicies.Event.None, campus.m_eventPolicies & DistrictPolicies.Event.Team03Ad);
		Assert.Equal(0, CountMascots(arena));
		panel.SetTabstripSelectedIndex(panel.Find<UIButton>("TabVarsitySports").zOrder);
		City.Run(1);
		Assert.Equal(won2.ToString(), panel.Find<UILabel>("MatchesWon").text);
		Assert.Equal(lost2.ToString(), panel.Find<UILabel>("MatchesLost").text);
		// The ledger holds ticket income in cents, so the label shows it divided by 100 without
		// cents; 12345 is shown as 123.
		Assert.Equal((tickets2 / 100).ToString(Settings.moneyFormatNoCents, ColossalFramework.Globalization.LocaleManager.cultureInfo), panel.Find<UILabel>("TicketIncome").text);
		panel.Hide();
		// Releasing the last arena clears the campus's sports and resets its static varsity
		// attractiveness to 0.
		bm.ReleaseBuilding(arena);
		City.Run(2);
		Assert.Equal(0, campus.GetArenasCount());
		Assert.Equal(DistrictPark.Sports.None, campus.m_sports);
		Assert.Equal(0, campus.m_staticVarsityAttractivenessModifier);
		CampusTests.Remove(park, admin);
	}

	[Fact]
	public void ArenaReleasedAfterItsMatchEndedCancelsNoMatch()
	{
		City.Load();
		DistrictManager dm = Singleton<DistrictManager>.instance;
		BuildingManager bm = Singleton<BuildingManager>.instance;
		EventManager em = Singleton<EventManager>.instance;
		ushort admin;
		byte park = CampusTests.Campus(500f, 500f, out admin);
		City.Run(2);
		ushort arena = CampusTests.Build("Basketball Arena", 530f, 530f);
		// Waits at most 10000 steps for the arena's first match to complete; the completed event
		// is then Disorganizing.
		for (int i = 0; i < 10000 && (em.m_events.m_buffer[bm.m_buildings.m_buffer[arena].m_eventIndex].m_flags & EventData.Flags.Completed) == EventData.Flags.None; i++)
		{
			City.Run(1);
		}
		ushort match = bm.m_buildings.m_buffer[arena].m_eventIndex;
		Assert.NotEqual(EventData.Flags.None, em.m_events.m_buffer[match].m_flags & EventData.Flags.Disorganizing);
		byte won = 0, lost = 0, cancelled = 0;
		ulong winnings = 0, tickets = 0;
		dm.m_parks.m_buffer[park].m_ledger.ReadVarsitySportsData(DistrictPark.AcademicYear.Current, DistrictPark.SportIndex.Basketball, ref won, ref lost, ref cancelled, ref winnings, ref tickets);
		byte before = cancelled;
		// Releasing the arena after its match clears every flag on the event but adds no cancelled
		// match to the ledger.
		bm.ReleaseBuilding(arena);
		Assert.Equal(EventData.Flags.None, em.m_events.m_buffer[match].m_flags);
		dm.m_parks.m_buffer[park].m_ledger.ReadVarsitySportsData(DistrictPark.AcademicYear.Current, DistrictPark.SportIndex.Basketball, ref won, ref lost, ref cancelled, ref winnings, ref tickets);
		Assert.Equal(before, cancelled);
		CampusTests.Remove(park, admin);
	}

	[Fact]
	public void WinProbabilityFollowsAttendancePriceCoachesCheerleadingAndPolicy()
	{
		City.Load();
		DistrictManager dm = Singleton<DistrictManager>.instance;
		ushort admin;
		byte park = CampusTests.Campus(500f, 500f, out admin);
		ushort arena = CampusTests.Build("Basketball Arena", 530f, 530f);
		City.Run(300);
		ref DistrictPark campus = ref dm.m_parks.m_buffer[park];
		ProbeMatch probe = new GameObject("Probe Match").AddComponent<ProbeMatch>();
		probe.m_ticketPrice = campus.m_ticketPrice;
		EventData data = default(EventData);
		data.m_building = arena;
		// With no visitors yet, the probability is 30.
		Assert.Equal(30f, probe.Probability(ref data));
		Visit(admin, arena, 50);
		City.Run(300);
		// After 50 visitors and 300 steps it is 58.
		Assert.Equal(58f, probe.Probability(ref data));
		// Integer math: a price of 100 becomes 130 here and 70 below; 30% dearer costs 12 points
		// (46), 30% cheaper gains 12 (70).
		campus.m_ticketPrice = (ushort)(probe.m_ticketPrice * 13 / 10);
		Assert.Equal(46f, probe.Probability(ref data));
		campus.m_ticketPrice = (ushort)(probe.m_ticketPrice * 7 / 10);
		Assert.Equal(70f, probe.Probability(ref data));
		campus.m_ticketPrice = (ushort)probe.m_ticketPrice;
		// Two coaches hired 140 days ago, a full cheerleading budget and the FreeFanMerchandise
		// policy together add 9.4 points on top of 58.
		campus.m_coachCount = 2;
		campus.m_coachHireTimes[0] = campus.m_coachHireTimes[1] = Singleton<SimulationManager>.instance.m_currentGameTime.AddDays(-140);
		campus.m_cheerleadingBudget = 100;
		dm.SetParkPolicy(DistrictPolicies.Policies.FreeFanMerchandise, park);
		Assert.Equal(58f + 1f + 1.4f + 7f, probe.Probability(ref data), 3);
		// The argument of the campus's GetWinProbability is added straight onto the result:
		// passing 5 gives 5 more than passing 0.
		Assert.Equal(campus.GetWinProbability(0) + 5f, campus.GetWinProbability(5), 3);
		// The campus-side value starts from m_initialWinPercentageChance instead of attendance and
		// price, then adds the same 9.4 points.
		Assert.Equal(dm.m_properties.m_parkProperties.m_campusProperties.m_initialWinPercentageChance + 1f + 1.4f + 7f, campus.GetWinProbability(0), 3);
		UnityEngine.Object.Destroy(probe.gameObject);
		CampusTests.Remove(park, admin, arena);
	}

	[Fact]
	public void TrophyNeedsThreeQuartersOfMatchesWonAndPaysByStudents()
	{
		City.Load();
		DistrictManager dm = Singleton<DistrictManager>.instance;
		EconomyManager economy = Singleton<EconomyManager>.instance;
		byte park;
		dm.CreatePark(out park, DistrictPark.ParkType.University, DistrictPark.ParkLevel.Level1);
		ref DistrictPark campus = ref dm.m_parks.m_buffer[park];
		// Only basketball and football are set as the campus's sports; baseball gets a ledger
		// entry but is not among them.
		campus.m_sports = DistrictPark.Sports.Basketball | DistrictPark.Sports.Football;
		campus.m_studentCount = 1500;
		// Basketball ends with 6 wins and 2 losses (75%) and wins the trophy; football ends with 2
		// and 2 (50%) and does not.
		for (int i = 0; i < 4; i++)
		{
			campus.m_ledger.WriteMatchWon(park, DistrictPark.SportIndex.Basketball);
			campus.m_ledger.WriteMatchWon(park, i < 2 ? DistrictPark.SportIndex.Football : DistrictPark.SportIndex.Basketball);
			campus.m_ledger.WriteMatchLost(park, i < 2 ? DistrictPark.SportIndex.Football : DistrictPark.SportIndex.Basketball);
		}
		campus.m_ledger.WriteMatchLost(park, DistrictPark.SportIndex.Baseball);
		long cash = economy.m_cashAmount;
		// Ending the year moves the current ledger into AcademicYear.Last, where the trophy checks
		// read it.
		campus.OnAcademicYearEnded(park);
		Assert.True(campus.m_ledger.CheckIfTrophyWasWon(DistrictPark.AcademicYear.Last, DistrictPark.SportIndex.Basketball));
		Assert.False(campus.m_ledger.CheckIfTrophyWasWon(DistrictPark.AcademicYear.Last, DistrictPark.SportIndex.Football));
		Assert.False(campus.m_ledger.CheckIfTrophyWasWon(DistrictPark.AcademicYear.Last, DistrictPark.SportIndex.Baseball));
		Assert.Equal(1, campus.m_lifetimeTrophies);
		// 1500 students: the minimum prize and one step, rounded down to the thousand.
		ulong winnings, tickets, income;
		campus.CalculateVarsityIncome(out winnings, out tickets, out income);
		Assert.Equal(100000uL, winnings);
		// The prize is added straight to the city's cash.
		Assert.Equal(cash + 100000, economy.m_cashAmount);
		int bonus = dm.m_properties.m_parkProperties.m_campusProperties.m_attractivenessBonusPerTrophy;
		Assert.Equal(bonus, campus.GetVarsityAttractiveness());
		// The trophy bonus stays after one more year end and is gone after a second one.
		campus.OnAcademicYearEnded(park);
		Assert.Equal(bonus, campus.GetVarsityAttractiveness());
		campus.OnAcademicYearEnded(park);
		Assert.Equal(0, campus.GetVarsityAttractiveness());
		// Cash is put back and the park released so later tests do not inherit the prize.
		economy.m_cashAmount = cash;
		dm.ReleasePark(park);
	}
}
