/*
 * Records campus statistics for each academic year: varsity sports results per sport, trophies,
 * grants, academic works, toga parties, milestones and campus level. DistrictYearReportData holds
 * one year. DistrictYearReportLedger keeps ten of them in a rolling window, with the current year
 * in the last slot. Every write goes to that current slot. AdvanceYear stamps campus info onto it
 * and then shifts all reports one slot toward index 0, dropping the oldest. Reads take a year
 * offset counted back from the current slot.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.Math;
using ColossalFramework.IO;
using ColossalFramework.Threading;

/// <summary>
/// This is a struct, so it is copied whenever it is assigned or returned. Only calls made on the
/// array element itself change the stored report.
/// </summary>
public struct DistrictYearReportData {
	/// <summary>
	/// These arrays have one entry for each of five sport indices. They start null in a default
	/// struct, and the properties below create them on first use.
	/// </summary>
	private ulong[] m_ticketsIncome;

	private ulong[] m_winningsIncome;

	private byte[] m_matchesWon;

	private byte[] m_matchesLost;

	private byte[] m_matchesCancelled;

	private bool[] m_trophies;

	public byte m_reputationLevel;

	/// <summary>
	/// The getter allocates on first access. If it runs on a copy of the struct, only that copy
	/// keeps the new array.
	/// </summary>
	public ulong[] ticketsIncome {
		get {
			if (m_ticketsIncome == null) {
				m_ticketsIncome = new ulong[5];
			}
			return m_ticketsIncome;
		}
	}

	public ulong[] winningsIncome {
		get {
			if (m_winningsIncome == null) {
				m_winningsIncome = new ulong[5];
			}
			return m_winningsIncome;
		}
	}

	public byte[] matchesWon {
		get {
			if (m_matchesWon == null) {
				m_matchesWon = new byte[5];
			}
			return m_matchesWon;
		}
	}

	public byte[] matchesLost {
		get {
			if (m_matchesLost == null) {
				m_matchesLost = new byte[5];
			}
			return m_matchesLost;
		}
	}

	public byte[] matchesCancelled {
		get {
			if (m_matchesCancelled == null) {
				m_matchesCancelled = new byte[5];
			}
			return m_matchesCancelled;
		}
	}

	public bool[] trophies {
		get {
			if (m_trophies == null) {
				m_trophies = new bool[5];
			}
			return m_trophies;
		}
	}

	public int m_studentCount;

	public int m_campusAttractiveness;

	public int m_totalWorks;

	public byte m_grantType;

	public int m_grantWorkIndex;

	public AcademicWorksData m_academicWorksData;

	public ulong m_totalPrizeMoney;

	public byte m_togaPartyCount;

	public long m_togaPartyCurrentSeed;

	public long m_togaPartySeed1;

	public long m_togaPartySeed2;

	public string m_milestoneUnlocked;

	internal void AddAcademicWork(AcademicWorksData.AcademicWorkGenericType genericWorkType, int workIndex) {
		// Each work index sets one bit in the mask for its type; for example, index 3 sets the
		// value 8. C# masks an int shift count to its low five bits.
		int bitToSet = 1 << workIndex;
		if (genericWorkType == AcademicWorksData.AcademicWorkGenericType.One) {
			m_academicWorksData.m_worksType1 |= bitToSet;
		} else if (genericWorkType == AcademicWorksData.AcademicWorkGenericType.Two) {
			m_academicWorksData.m_worksType2 |= bitToSet;
		} else if (genericWorkType == AcademicWorksData.AcademicWorkGenericType.Three) {
			m_academicWorksData.m_worksType3 |= bitToSet;
		} else {
			UnityEngine.Debug.LogError("Invalid work type");
		}

		// The work count goes up even when the work type is invalid and no bit is set.
		m_academicWorksData.m_worksCount++;
	}

	public void WriteGrant(byte grantType, int academicWorkIndex)
	{
		m_grantType = grantType;
		m_grantWorkIndex = academicWorkIndex;
	}

	internal void WriteCampusLevelInfo(byte parkLevel, int studentCount, int campusAttractiveness, int totalWorks) {
		m_reputationLevel = parkLevel;
		m_studentCount = studentCount;
		m_campusAttractiveness = campusAttractiveness;
		m_totalWorks = totalWorks;
	}

	public long ReadCurrentTogaPartySeed() {
		return this.m_togaPartyCurrentSeed;
	}
	public void WriteCurrentTogaPartySeed(long seed) {
		m_togaPartyCurrentSeed = seed;
	}

	/// <summary>
	/// Only First and Second store a seed, but m_togaPartyCount is incremented for every party
	/// value.
	/// </summary>
	public void WriteTogaPartySeed(DistrictPark.TogaParty party, long seed) {
		switch (party) {
		case DistrictPark.TogaParty.First:
			m_togaPartySeed1 = seed;
			break;
		case DistrictPark.TogaParty.Second:
			m_togaPartySeed2 = seed;
			break;
		}
		m_togaPartyCount++;
	}

	public void WriteTicketsIncome(DistrictPark.SportIndex sport, ulong income) {
		int sportIndex = (int)sport;
		// Income accumulates across calls within the year rather than replacing the stored value.
		this.ticketsIncome[sportIndex] += income;
	}

	public void WriteWinningsIncome(DistrictPark.SportIndex sport, ulong income) {
		int sportIndex = (int)sport;
		this.winningsIncome[sportIndex] += income;
		// m_totalPrizeMoney grows with every winning, so it stays equal to the sum of all
		// per-sport winnings recorded since load.
		this.m_totalPrizeMoney += income;
	}

	public void WriteMatchWon(byte parkID, DistrictPark.SportIndex sport) {
		int sportIndex = (int)sport;
		this.matchesWon[sportIndex]++;

		// Besides counting the win, raises the dynamic attractiveness of the park at parkID in the
		// DistrictManager park buffer.
		int campusAttractivenessBonus = Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_attractivenessBonusPerMatchWon;
		Singleton<DistrictManager>.instance.m_parks.m_buffer[parkID].ModifyDynamicAttractiveness(campusAttractivenessBonus);
	}

	public void WriteMatchLost(byte parkID, DistrictPark.SportIndex sport) {
		int sportIndex = (int)sport;
		this.matchesLost[sportIndex]++;

		// A loss subtracts the same per-match-won bonus that a win adds.
		int campusAttractivenessBonus = Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_attractivenessBonusPerMatchWon;
		Singleton<DistrictManager>.instance.m_parks.m_buffer[parkID].ModifyDynamicAttractiveness(-campusAttractivenessBonus);
	}

	public void WriteMatchCancelled(DistrictPark.SportIndex sport) {
		int sportIndex = (int)sport;
		this.matchesCancelled[sportIndex]++;
	}

	/// <summary>
	/// Adds to the ref arguments instead of assigning them, so a caller can total several years or
	/// sports. The caller has to initialise the arguments first. The byte counters wrap past 255.
	/// </summary>
	public void ReadVarsitySportsData(DistrictPark.SportIndex sport, ref byte won, ref byte lost, ref byte cancelled, ref ulong winnings, ref ulong tickets) {
		int sportIndex = (int)sport;
		won += this.matchesWon[sportIndex];
		lost += this.matchesLost[sportIndex];
		cancelled += this.matchesCancelled[sportIndex];
		winnings += this.winningsIncome[sportIndex];
		tickets += this.ticketsIncome[sportIndex];
	}

	private void AssignTrophy(DistrictPark.SportIndex sport) {
		trophies[(int)sport] = true;
	}

	public int ReadTrophyCount() {
		int trophyCount = 0;
		// Loops over SportIndex.Count entries, while the arrays hold five.
		for (int iSport = 0; iSport < (int)DistrictPark.SportIndex.Count; iSport++) {
			trophyCount += CheckIfTrophyWasWon((DistrictPark.SportIndex)iSport) ? 1 : 0;
		}
		return trophyCount;
	}

	public bool CheckIfTrophyWasWon(DistrictPark.SportIndex sport) {
		return this.trophies[(int)sport];
	}

	/// <summary>
	/// Needs won to be at least 75% of finished matches, rounded up; e.g. 3 won, 1 lost gives
	/// quota 3, so a trophy is given, and 0 won, 1 lost gives quota 1, so none is. Cancelled matches do not count, and a trophy once set is
	/// never cleared here.
	/// </summary>
	public void CalculateTrophies() {
		for (int iSport = 0; iSport < (int)DistrictPark.SportIndex.Count; iSport++) {
			int won = this.matchesWon[iSport];
			int lost = this.matchesLost[iSport];
			int campaignFinished = won + lost;
			int quota = (campaignFinished * 75 + 99) / 100;

			// Without the campaignFinished > 0 check, a sport with no finished matches would have
			// quota 0 and won 0, and would receive a trophy.
			if (campaignFinished > 0 && won >= quota) {
				this.AssignTrophy((DistrictPark.SportIndex)iSport);
			}
		}
	}

	public int ReadTrophyAttractivenessBonus() {
		int report_attractivenessBonus = 0;
		for (int i = 0; i < (int)DistrictPark.SportIndex.Count; i++) {
			if (this.trophies[i]) {
				// Each trophy adds the configured bonus once; for example, two trophies give twice
				// the bonus.
				report_attractivenessBonus += Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_attractivenessBonusPerTrophy;
			}
		}
		return report_attractivenessBonus;
	}

	/// <summary>
	/// Fixed field order: Deserialize reads fields back in exactly this sequence, gated by save
	/// version. The grant work index and work total are written as 16-bit values, and the level and
	/// grant type as 8-bit values.
	/// </summary>
	public void Serialize(DataSerializer s) {
		s.WriteInt32(m_studentCount);
		s.WriteInt32(m_campusAttractiveness);
		s.WriteInt8(m_reputationLevel);
		s.WriteInt8(m_grantType);
		s.WriteInt16(m_grantWorkIndex);

		m_academicWorksData.Serialize(s);
		s.WriteULong64(m_totalPrizeMoney);

		// Each per-sport array is written as its own encoded block of five values.
		EncodedArray.ULong ticketsIncomeContainer = EncodedArray.ULong.BeginWrite(s);
		for (int sport = 0; sport < 5; sport++) {
			ticketsIncomeContainer.Write(ticketsIncome[sport]);
		}
		ticketsIncomeContainer.EndWrite();

		EncodedArray.ULong winningsIncomeContainer = EncodedArray.ULong.BeginWrite(s);
		for (int sport = 0; sport < 5; sport++) {
			winningsIncomeContainer.Write(winningsIncome[sport]);
		}
		winningsIncomeContainer.EndWrite();

		EncodedArray.Byte wonContainer = EncodedArray.Byte.BeginWrite(s);
		for (int sport = 0; sport < 5; sport++) {
			wonContainer.Write(matchesWon[sport]);
		}
		wonContainer.EndWrite();

		EncodedArray.Byte lostContainer = EncodedArray.Byte.BeginWrite(s);
		for (int sport = 0; sport < 5; sport++) {
			lostContainer.Write(matchesLost[sport]);
		}
		lostContainer.EndWrite();

		EncodedArray.Byte cancelledContainer = EncodedArray.Byte.BeginWrite(s);
		for (int sport = 0; sport < 5; sport++) {
			cancelledContainer.Write(matchesCancelled[sport]);
		}
		cancelledContainer.EndWrite();

		EncodedArray.Bool trophiesContainer = EncodedArray.Bool.BeginWrite(s);
		for (int sport = 0; sport < 5; sport++) {
			trophiesContainer.Write(trophies[sport]);
		}
		trophiesContainer.EndWrite();

		s.WriteInt8(m_togaPartyCount);
		s.WriteLong64(m_togaPartyCurrentSeed);
		s.WriteLong64(m_togaPartySeed1);
		s.WriteLong64(m_togaPartySeed2);
		s.WriteUniqueString(m_milestoneUnlocked);
		s.WriteInt16(m_totalWorks);
	}

	public void Deserialize(DataSerializer s) {
		// Saves older than this version leave every field below at its default. The arrays then
		// stay null until a property creates them.
		if (s.version >= 112014u) {
			m_studentCount = s.ReadInt32();
			m_campusAttractiveness = s.ReadInt32();
			m_reputationLevel = (byte)s.ReadInt8();
			m_grantType = (byte)s.ReadInt8();
			m_grantWorkIndex = s.ReadInt16();

			m_academicWorksData.Deserialize(s);
			m_totalPrizeMoney = s.ReadULong64();

			// A fresh array is allocated before reading, so any array shared with an earlier copy
			// of this struct is left untouched.
			m_ticketsIncome = new ulong[5];
			EncodedArray.ULong ticketsIncomeContainer = EncodedArray.ULong.BeginRead(s);
			for (int sport = 0; sport < 5; sport++) {
				m_ticketsIncome[sport] = ticketsIncomeContainer.Read();
			}
			ticketsIncomeContainer.EndRead();

			m_winningsIncome = new ulong[5];
			EncodedArray.ULong winningsIncomeContainer = EncodedArray.ULong.BeginRead(s);
			for (int sport = 0; sport < 5; sport++) {
				m_winningsIncome[sport] = winningsIncomeContainer.Read();
			}
			winningsIncomeContainer.EndRead();

			m_matchesWon = new byte[5];
			EncodedArray.Byte matchesWonContainer = EncodedArray.Byte.BeginRead(s);
			for (int sport = 0; sport < 5; sport++) {
				m_matchesWon[sport] = matchesWonContainer.Read();
			}
			matchesWonContainer.EndRead();

			m_matchesLost = new byte[5];
			EncodedArray.Byte matchesLostContainer = EncodedArray.Byte.BeginRead(s);
			for (int sport = 0; sport < 5; sport++) {
				m_matchesLost[sport] = matchesLostContainer.Read();
			}
			matchesLostContainer.EndRead();

			m_matchesCancelled = new byte[5];
			EncodedArray.Byte matchesCancelledContainer = EncodedArray.Byte.BeginRead(s);
			for (int sport = 0; sport < 5; sport++) {
				m_matchesCancelled[sport] = matchesCancelledContainer.Read();
			}
			matchesCancelledContainer.EndRead();

			m_trophies = new bool[5];
			EncodedArray.Bool trophiesContainer = EncodedArray.Bool.BeginRead(s);
			for (int sport = 0; sport < 5; sport++) {
				m_trophies[sport] = trophiesContainer.Read();
			}
			trophiesContainer.EndRead();
		}

		// Toga party fields come after the sports arrays, matching the order in which Serialize
		// writes them.
		if (s.version >= 112017u) {
			m_togaPartyCount = (byte)s.ReadInt8();
			m_togaPartyCurrentSeed = s.ReadLong64();
			m_togaPartySeed1 = s.ReadLong64();
			m_togaPartySeed2 = s.ReadLong64();
		}

		// The milestone string and the work total are read only from newer saves. Older saves keep
		// their previous values.
		if (s.version >= 112023u) {
			m_milestoneUnlocked = s.ReadUniqueString();
		}

		if (s.version >= 112026u) {
			m_totalWorks = s.ReadInt16();
		}
	}
}

public class DistrictYearReportLedger {
	/// <summary>
	/// Holds ten yearly reports. Slot 9 is the current year and lower slots are older years.
	/// </summary>
	private const int REPORT_COUNT = 10;
	private readonly int INDEX_OF_LAST_REPORT = REPORT_COUNT - 1;

	private DistrictYearReportData[] m_reports;

	public DistrictYearReportLedger() {
		this.m_reports = new DistrictYearReportData[REPORT_COUNT];
		for (int i = 0; i < REPORT_COUNT; i++) {
			this.m_reports[i] = new DistrictYearReportData();
		}
	}

	/// <summary>
	/// The year value is an offset back from the current slot; for example, 0 reads slot 9 and 1
	/// reads slot 8. The returned struct is a copy, but its arrays still refer to the stored ones
	/// when they exist.
	/// </summary>
	public DistrictYearReportData ReadYearData(DistrictPark.AcademicYear year) {
		return this.m_reports[INDEX_OF_LAST_REPORT - (int)year];
	}

	/// <summary>
	/// Campus info is written into the current year before the shift, so it ends up in slot 8 as
	/// the finished year's record.
	/// </summary>
	public void AdvanceYear(byte parkLevel, int studentCount, int campusAttractiveness, int totalWorks) {
		WriteCampusLevelInfo(parkLevel, studentCount, campusAttractiveness, totalWorks);

		if (this.m_reports != null) {
			for (int i = 0; i < INDEX_OF_LAST_REPORT; i++) {
				// Struct assignment moves each report down one slot together with its array
				// references. Slot 0's old report is discarded.
				this.m_reports[i] = this.m_reports[i + 1];
			}
			this.m_reports[INDEX_OF_LAST_REPORT] = new DistrictYearReportData();
		}
	}

	public long ReadCurrentTogaPartySeed() {
		return this.m_reports[INDEX_OF_LAST_REPORT].ReadCurrentTogaPartySeed();
	}

	public void WriteAcademicWork(AcademicWorksData.AcademicWorkGenericType genericWorkType, int workIndex) {
		this.m_reports[INDEX_OF_LAST_REPORT].AddAcademicWork(genericWorkType, workIndex);
	}

	/// <summary>
	/// The seed is stored both in the party-specific field and as the current seed. Each call also
	/// raises the toga party count.
	/// </summary>
	public void WriteCurrentTogaParty(DistrictPark.TogaParty party, long seed) {
		WriteTogaPartySeed(party, seed);
		this.m_reports[INDEX_OF_LAST_REPORT].WriteCurrentTogaPartySeed(seed);
	}

	public void WriteGrant(byte grantType, int academicWorkIndex) {
		this.m_reports[INDEX_OF_LAST_REPORT].WriteGrant(grantType, academicWorkIndex);
	}

	public void WriteUnlockedMilestone(string unlockedMilestone) {
		this.m_reports[INDEX_OF_LAST_REPORT].m_milestoneUnlocked = unlockedMilestone;
	}

	public void WriteTicketsIncome(DistrictPark.SportIndex sport, ulong income) {
		this.m_reports[INDEX_OF_LAST_REPORT].WriteTicketsIncome(sport, income);
	}

	public void WriteWinningsIncome(DistrictPark.SportIndex sport, ulong income) {
		this.m_reports[INDEX_OF_LAST_REPORT].WriteWinningsIncome(sport, income);
	}

	public void WriteMatchWon(byte parkID, DistrictPark.SportIndex sport) {
		this.m_reports[INDEX_OF_LAST_REPORT].WriteMatchWon(parkID, sport);
	}

	public void WriteMatchLost(byte parkID, DistrictPark.SportIndex sport) {
		this.m_reports[INDEX_OF_LAST_REPORT].WriteMatchLost(parkID, sport);
	}

	public void WriteMatchCancelled(DistrictPark.SportIndex sport) {
		this.m_reports[INDEX_OF_LAST_REPORT].WriteMatchCancelled(sport);
	}

	public void ReadVarsitySportsData(DistrictPark.AcademicYear year, DistrictPark.SportIndex sport, ref byte won, ref byte lost, ref byte cancelled, ref ulong winnings, ref ulong tickets) {
		this.m_reports[INDEX_OF_LAST_REPORT - (int)year].ReadVarsitySportsData(sport, ref won, ref lost, ref cancelled, ref winnings, ref tickets);
	}

	public int ReadTrophyCount(DistrictPark.AcademicYear year) {
		return this.m_reports[INDEX_OF_LAST_REPORT - (int)year].ReadTrophyCount();
	}

	public bool CheckIfTrophyWasWon(DistrictPark.AcademicYear year, DistrictPark.SportIndex sport) {
		return this.m_reports[INDEX_OF_LAST_REPORT - (int)year].CheckIfTrophyWasWon(sport);
	}

	public void CalculateTrophies() {
		// Works on slot 8, which after AdvanceYear holds the year just finished, and adds trophies
		// to it without removing any.
		this.m_reports[INDEX_OF_LAST_REPORT - 1].CalculateTrophies();
	}

	public int CalculateTrophyAttractivenessBonus() {
		// The trophy bonus counts the last two completed years, slots 8 and 7. The current year
		// never adds to it.
		int reportLastYear_attractivenessBonus = this.m_reports[INDEX_OF_LAST_REPORT - 1].ReadTrophyAttractivenessBonus();
		int reportTwoYearsAgo_attractivenessBonus = this.m_reports[INDEX_OF_LAST_REPORT - 2].ReadTrophyAttractivenessBonus();
		return reportLastYear_attractivenessBonus + reportTwoYearsAgo_attractivenessBonus;
	}

	public int ReadActiveTrophyCount() {
		// Counts the trophies of the two years that CalculateTrophyAttractivenessBonus also uses,
		// through the Last and TwoAgo offsets.
		return ReadTrophyCount(DistrictPark.AcademicYear.Last) + ReadTrophyCount(DistrictPark.AcademicYear.TwoAgo);
	}

	public void Deserialize(DataSerializer s) {
		// Reads all ten reports in slot order, the same order Serialize writes them. Each report
		// applies its own version checks.
		for (int i = 0; i < REPORT_COUNT; i++) {
			this.m_reports[i].Deserialize(s);
		}
	}

	public void Serialize(DataSerializer s) {
		for (int i = 0; i < REPORT_COUNT; i++) {
			this.m_reports[i].Serialize(s);
		}
	}

	private void WriteTogaPartySeed(DistrictPark.TogaParty party, long seed) {
		this.m_reports[INDEX_OF_LAST_REPORT].WriteTogaPartySeed(party, seed);
	}

	private void WriteCampusLevelInfo(byte parkLevel, int studentCount, int campusAttractiveness, int totalWorks) {
		this.m_reports[INDEX_OF_LAST_REPORT].WriteCampusLevelInfo(parkLevel, studentCount, campusAttractiveness, totalWorks);
	}

}
