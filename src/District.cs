/*
 * Keeps one district's policy bits and statistics; each category gathers counts during a step, and
 * SimulationStep publishes them as final figures. IsPolicySet, SetPolicy and UnsetPolicy decode a
 * Policies value the same way, choosing one of six flag fields and one bit within it. In
 * SimulationStep every district but 0 adds its figures into slot 0 before publishing and clearing
 * its own, so slot 0 carries the city totals into its next step. Happiness and crime rate are
 * derived last, and the getters read only published figures.
 */
using System;
using ColossalFramework;
using UnityEngine;

/// <summary>
/// One district slot of DistrictManager.m_districts. Slot 0 is the area outside every district and,
/// since every other district adds its figures to it at each step, also holds the whole city's
/// figures that the panels read.
/// </summary>
public struct District
{
	[Flags]
	public enum Flags
	{
		None = 0,
		Created = 1,
		CustomName = 2
	}

	/// <summary>
	/// Example: a policy value of 37 gives group 37 &gt;&gt; 5 = 1 and shift 37 &amp; 31 = 5, so it
	/// tests mask 32 in the field whose group value is 1. A group that has no case in the switch
	/// returns false.
	/// </summary>
	public bool IsPolicySet(DistrictPolicies.Policies policy)
	{
		// The bits above the low five select the policy group and the low five the bit (C# masks
		// the shift count). Park policies are kept on DistrictPark, so they are never set here.
		switch ((DistrictPolicies.Types)((int)policy >> 5))
		{
		case DistrictPolicies.Types.Specialization:
			// The cast puts the single bit into the group's own flag type. The test is true when
			// that bit is set, whatever the group's other bits hold.
			return (this.m_specializationPolicies & (DistrictPolicies.Specialization)(1 << (int)policy)) != DistrictPolicies.Specialization.None;
		case DistrictPolicies.Types.Services:
			return (this.m_servicePolicies & (DistrictPolicies.Services)(1 << (int)policy)) != DistrictPolicies.Services.None;
		case DistrictPolicies.Types.Taxation:
			return (this.m_taxationPolicies & (DistrictPolicies.Taxation)(1 << (int)policy)) != DistrictPolicies.Taxation.None;
		case DistrictPolicies.Types.CityPlanning:
			return (this.m_cityPlanningPolicies & (DistrictPolicies.CityPlanning)(1 << (int)policy)) != DistrictPolicies.CityPlanning.None;
		case DistrictPolicies.Types.Special:
			return (this.m_specialPolicies & (DistrictPolicies.Special)(1 << (int)policy)) != DistrictPolicies.Special.None;
		case DistrictPolicies.Types.Event:
			return (this.m_eventPolicies & (DistrictPolicies.Event)(1 << (int)policy)) != DistrictPolicies.Event.None;
		}
		return false;
	}

	/// <summary>
	/// Sets only the chosen bit with OR, so setting a policy that is already set changes nothing. A
	/// value whose group has no case is ignored without error. The matching *Effect fields are not
	/// touched here.
	/// </summary>
	public void SetPolicy(DistrictPolicies.Policies policy)
	{
		switch ((DistrictPolicies.Types)((int)policy >> 5))
		{
		case DistrictPolicies.Types.Specialization:
			this.m_specializationPolicies |= (DistrictPolicies.Specialization)(1 << (int)policy);
			break;
		case DistrictPolicies.Types.Services:
			this.m_servicePolicies |= (DistrictPolicies.Services)(1 << (int)policy);
			break;
		case DistrictPolicies.Types.Taxation:
			this.m_taxationPolicies |= (DistrictPolicies.Taxation)(1 << (int)policy);
			break;
		case DistrictPolicies.Types.CityPlanning:
			this.m_cityPlanningPolicies |= (DistrictPolicies.CityPlanning)(1 << (int)policy);
			break;
		case DistrictPolicies.Types.Special:
			this.m_specialPolicies |= (DistrictPolicies.Special)(1 << (int)policy);
			break;
		case DistrictPolicies.Types.Event:
			this.m_eventPolicies |= (DistrictPolicies.Event)(1 << (int)policy);
			break;
		}
	}

	/// <summary>
	/// Clears the bit by ANDing with its complement, which leaves every other policy of the group
	/// as it was. Clearing a policy that is not set does nothing, and a group that has no case is
	/// ignored.
	/// </summary>
	public void UnsetPolicy(DistrictPolicies.Policies policy)
	{
		switch ((DistrictPolicies.Types)((int)policy >> 5))
		{
		case DistrictPolicies.Types.Specialization:
			this.m_specializationPolicies &= (DistrictPolicies.Specialization)(~(1 << (int)policy));
			break;
		case DistrictPolicies.Types.Services:
			this.m_servicePolicies &= (DistrictPolicies.Services)(~(1 << (int)policy));
			break;
		case DistrictPolicies.Types.Taxation:
			this.m_taxationPolicies &= (DistrictPolicies.Taxation)(~(1 << (int)policy));
			break;
		case DistrictPolicies.Types.CityPlanning:
			this.m_cityPlanningPolicies &= (DistrictPolicies.CityPlanning)(~(1 << (int)policy));
			break;
		case DistrictPolicies.Types.Special:
			this.m_specialPolicies &= (DistrictPolicies.Special)(~(1 << (int)policy));
			break;
		case DistrictPolicies.Types.Event:
			this.m_eventPolicies &= (DistrictPolicies.Event)(~(1 << (int)policy));
			break;
		}
	}

	/// <summary>
	/// Turns what was gathered since the last step into the final figures and starts a new count.
	/// Every district but 0 first adds its gathered figures to district 0, the city; district 0 is
	/// stepped first in each 256-frame cycle, so it publishes the totals of the previous cycle.
	/// </summary>
	public void SimulationStep(byte district)
	{
		// District 0 skips the adding step, since it would otherwise add its own figures to
		// itself.
		if (district != 0)
		{
			// This is a ref to the buffer element, so the additions land in the stored slot 0 and
			// not in a copy of the struct.
			ref District city = ref Singleton<DistrictManager>.instance.m_districts.m_buffer[0];
			// These additions run before this district's own Update and Reset below, so slot 0
			// receives the figures as they stand when this step begins.
			city.m_populationData.Add(ref this.m_populationData);
			city.m_childData.Add(ref this.m_childData);
			city.m_teenData.Add(ref this.m_teenData);
			city.m_youngData.Add(ref this.m_youngData);
			city.m_adultData.Add(ref this.m_adultData);
			city.m_seniorData.Add(ref this.m_seniorData);
			city.m_elementaryEligibleData.Add(ref this.m_elementaryEligibleData);
			city.m_highschoolEligibleData.Add(ref this.m_highschoolEligibleData);
			city.m_universityEligibleData.Add(ref this.m_universityEligibleData);
			city.m_birthData.Add(ref this.m_birthData);
			city.m_deathData.Add(ref this.m_deathData);
			city.m_education1Data.Add(ref this.m_education1Data);
			city.m_education2Data.Add(ref this.m_education2Data);
			city.m_education3Data.Add(ref this.m_education3Data);
			city.m_student1Data.Add(ref this.m_student1Data);
			city.m_student2Data.Add(ref this.m_student2Data);
			city.m_student3Data.Add(ref this.m_student3Data);
			city.m_libraryVisitorData.Add(ref this.m_libraryVisitorData);
			city.m_educated0Data.Add(ref this.m_educated0Data);
			city.m_educated1Data.Add(ref this.m_educated1Data);
			city.m_educated2Data.Add(ref this.m_educated2Data);
			city.m_educated3Data.Add(ref this.m_educated3Data);
			city.m_residentialData.Add(ref this.m_residentialData);
			city.m_commercialData.Add(ref this.m_commercialData);
			city.m_visitorData.Add(ref this.m_visitorData);
			city.m_industrialData.Add(ref this.m_industrialData);
			city.m_officeData.Add(ref this.m_officeData);
			city.m_playerData.Add(ref this.m_playerData);
			city.m_farmingData.Add(ref this.m_farmingData);
			city.m_forestryData.Add(ref this.m_forestryData);
			city.m_oreData.Add(ref this.m_oreData);
			city.m_oilData.Add(ref this.m_oilData);
			city.m_leisureData.Add(ref this.m_leisureData);
			city.m_touristData.Add(ref this.m_touristData);
			city.m_organicData.Add(ref this.m_organicData);
			city.m_selfsufficientData.Add(ref this.m_selfsufficientData);
			city.m_hightechData.Add(ref this.m_hightechData);
			city.m_playerConsumption.Add(ref this.m_playerConsumption);
			city.m_residentialConsumption.Add(ref this.m_residentialConsumption);
			city.m_commercialConsumption.Add(ref this.m_commercialConsumption);
			city.m_industrialConsumption.Add(ref this.m_industrialConsumption);
			city.m_officeConsumption.Add(ref this.m_officeConsumption);
			city.m_productionData.Add(ref this.m_productionData);
			city.m_groundData.Add(ref this.m_groundData);
			city.m_usageData.Add(ref this.m_usageData);
			city.m_importData.Add(ref this.m_importData);
			city.m_exportData.Add(ref this.m_exportData);
			city.m_tourist1Data.Add(ref this.m_tourist1Data);
			city.m_tourist2Data.Add(ref this.m_tourist2Data);
			city.m_tourist3Data.Add(ref this.m_tourist3Data);
			city.m_hippieData.Add(ref this.m_hippieData);
			city.m_hipsterData.Add(ref this.m_hipsterData);
			city.m_redneckData.Add(ref this.m_redneckData);
			// Every category handled in the Update and Reset blocks below is also added here. A
			// new statistic field needs an Add, an Update and a Reset, or it is left out of the
			// city totals or never published.
			city.m_gangstaData.Add(ref this.m_gangstaData);
		}
		// For each category, Update must run before its Reset; otherwise the figures published
		// would be those of an empty count.
		this.m_populationData.Update();
		this.m_childData.Update();
		this.m_teenData.Update();
		this.m_youngData.Update();
		this.m_adultData.Update();
		this.m_seniorData.Update();
		this.m_elementaryEligibleData.Update();
		this.m_highschoolEligibleData.Update();
		this.m_universityEligibleData.Update();
		this.m_birthData.Update();
		this.m_deathData.Update();
		this.m_education1Data.Update();
		this.m_education2Data.Update();
		this.m_education3Data.Update();
		this.m_student1Data.Update();
		this.m_student2Data.Update();
		this.m_student3Data.Update();
		this.m_libraryVisitorData.Update();
		this.m_educated0Data.Update();
		this.m_educated1Data.Update();
		this.m_educated2Data.Update();
		this.m_educated3Data.Update();
		this.m_residentialData.Update();
		this.m_commercialData.Update();
		this.m_visitorData.Update();
		this.m_industrialData.Update();
		this.m_officeData.Update();
		this.m_playerData.Update();
		this.m_farmingData.Update();
		this.m_forestryData.Update();
		this.m_oreData.Update();
		this.m_oilData.Update();
		this.m_leisureData.Update();
		this.m_touristData.Update();
		this.m_organicData.Update();
		this.m_selfsufficientData.Update();
		this.m_hightechData.Update();
		this.m_playerConsumption.Update();
		this.m_residentialConsumption.Update();
		this.m_commercialConsumption.Update();
		this.m_industrialConsumption.Update();
		this.m_officeConsumption.Update();
		this.m_productionData.Update();
		this.m_groundData.Update();
		this.m_usageData.Update();
		this.m_importData.Update();
		this.m_exportData.Update();
		this.m_tourist1Data.Update();
		this.m_tourist2Data.Update();
		this.m_tourist3Data.Update();
		this.m_hippieData.Update();
		this.m_hipsterData.Update();
		this.m_redneckData.Update();
		this.m_gangstaData.Update();
		// Starts the next count from zero for every category. The final figures just published are
		// what the getters below return until the next step.
		this.m_populationData.Reset();
		this.m_childData.Reset();
		this.m_teenData.Reset();
		this.m_youngData.Reset();
		this.m_adultData.Reset();
		this.m_seniorData.Reset();
		this.m_elementaryEligibleData.Reset();
		this.m_highschoolEligibleData.Reset();
		this.m_universityEligibleData.Reset();
		this.m_birthData.Reset();
		this.m_deathData.Reset();
		this.m_education1Data.Reset();
		this.m_education2Data.Reset();
		this.m_education3Data.Reset();
		this.m_student1Data.Reset();
		this.m_student2Data.Reset();
		this.m_student3Data.Reset();
		this.m_libraryVisitorData.Reset();
		this.m_educated0Data.Reset();
		this.m_educated1Data.Reset();
		this.m_educated2Data.Reset();
		this.m_educated3Data.Reset();
		this.m_residentialData.Reset();
		this.m_commercialData.Reset();
		this.m_visitorData.Reset();
		this.m_industrialData.Reset();
		this.m_officeData.Reset();
		this.m_playerData.Reset();
		this.m_farmingData.Reset();
		this.m_forestryData.Reset();
		this.m_oreData.Reset();
		this.m_oilData.Reset();
		this.m_leisureData.Reset();
		this.m_touristData.Reset();
		this.m_organicData.Reset();
		this.m_selfsufficientData.Reset();
		this.m_hightechData.Reset();
		this.m_playerConsumption.Reset();
		this.m_residentialConsumption.Reset();
		this.m_commercialConsumption.Reset();
		this.m_industrialConsumption.Reset();
		this.m_officeConsumption.Reset();
		this.m_productionData.Reset();
		this.m_groundData.Reset();
		this.m_usageData.Reset();
		this.m_importData.Reset();
		this.m_exportData.Reset();
		this.m_tourist1Data.Reset();
		this.m_tourist2Data.Reset();
		this.m_tourist3Data.Reset();
		this.m_hippieData.Reset();
		this.m_hipsterData.Reset();
		this.m_redneckData.Reset();
		this.m_gangstaData.Reset();
		// Happiness and crime rate are the building-weighted averages over the zoned and player
		// buildings.
		uint buildings = 0u;
		uint happiness = 0u;
		uint crime = 0u;
		// Only these five categories enter the average. m_visitorData is also a
		// DistrictPrivateData but is left out. Example: 10 residential buildings at happiness 80
		// and 30 commercial ones at 40 give (800 + 1200) / 40 = 50.
		District.AddAverage(ref this.m_residentialData, ref buildings, ref happiness, ref crime);
		District.AddAverage(ref this.m_commercialData, ref buildings, ref happiness, ref crime);
		District.AddAverage(ref this.m_industrialData, ref buildings, ref happiness, ref crime);
		District.AddAverage(ref this.m_officeData, ref buildings, ref happiness, ref crime);
		District.AddAverage(ref this.m_playerData, ref buildings, ref happiness, ref crime);
		// Integer division truncates, and with no buildings counted the result is 0 instead of a
		// division by zero. The byte cast loses nothing while each category's figure fits a byte,
		// because a weighted mean never exceeds its largest input.
		this.m_finalHappiness = (byte)((buildings == 0u) ? 0u : (happiness / buildings));
		this.m_finalCrimeRate = (byte)((buildings == 0u) ? 0u : (crime / buildings));
	}

	/// <summary>
	/// Reads a category's final figures, which is why SimulationStep calls it only after the Update
	/// and Reset blocks. Each building counts once, so a category with many buildings weighs more
	/// than one with few.
	/// </summary>
	private static void AddAverage(ref DistrictPrivateData data, ref uint buildings, ref uint happiness, ref uint crime)
	{
		buildings += data.m_finalBuildingCount;
		happiness += data.m_finalHappiness * data.m_finalBuildingCount;
		crime += data.m_finalCrimeRate * data.m_finalBuildingCount;
	}

	/// <summary>
	/// Adds what a building was actually supplied with during this step.
	/// </summary>
	public void AddUsageData(int electricity, int heating, int water, int sewage)
	{
		// The amounts go into the gathered usage counts and are published at the next
		// SimulationStep. The uint casts expect amounts that are not negative.
		this.m_usageData.m_tempElectricityUsage += (uint)electricity;
		this.m_usageData.m_tempHeatingUsage += (uint)heating;
		this.m_usageData.m_tempWaterUsage += (uint)water;
		this.m_usageData.m_tempSewageUsage += (uint)sewage;
	}

	public int GetElectricityCapacity()
	{
		return (int)this.m_productionData.m_finalElectricityCapacity;
	}

	public int GetElectricityConsumption()
	{
		// Sums the final figures of the five consumer groups; the district's own production is not
		// subtracted. The addition is done in the unsigned type, and the total is cast to int only
		// at the end.
		return (int)(this.m_playerConsumption.m_finalElectricityConsumption + this.m_residentialConsumption.m_finalElectricityConsumption + this.m_commercialConsumption.m_finalElectricityConsumption + this.m_industrialConsumption.m_finalElectricityConsumption + this.m_officeConsumption.m_finalElectricityConsumption);
	}

	public int GetWaterCapacity()
	{
		return (int)this.m_productionData.m_finalWaterCapacity;
	}

	public int GetWaterConsumption()
	{
		return (int)(this.m_playerConsumption.m_finalWaterConsumption + this.m_residentialConsumption.m_finalWaterConsumption + this.m_commercialConsumption.m_finalWaterConsumption + this.m_industrialConsumption.m_finalWaterConsumption + this.m_officeConsumption.m_finalWaterConsumption);
	}

	public int GetCriminalCapacity()
	{
		return (int)this.m_productionData.m_finalCriminalCapacity;
	}

	public int GetCriminalAmount()
	{
		return (int)this.m_productionData.m_finalCriminalAmount;
	}

	/// <summary>
	/// Criminals caught but not yet in a cell.
	/// </summary>
	public int GetExtraCriminals()
	{
		return (int)this.m_productionData.m_finalCriminalExtra;
	}

	public int GetEducation1Capacity()
	{
		return (int)this.m_productionData.m_finalEducation1Capacity;
	}

	public int GetEducation1Need()
	{
		// Citizens still eligible for elementary school. GetEducation1Rate treats this count as
		// the part not yet educated.
		return (int)this.m_elementaryEligibleData.m_finalCount;
	}

	public int GetEducation1Rate()
	{
		// Example: 300 educated and 100 still eligible give (30000 + 200) / 400 = 75 percent.
		return District.GetRate(this.m_education1Data.m_finalCount, this.m_elementaryEligibleData.m_finalCount);
	}

	public int GetEducation2Capacity()
	{
		return (int)this.m_productionData.m_finalEducation2Capacity;
	}

	public int GetEducation2Need()
	{
		return (int)this.m_highschoolEligibleData.m_finalCount;
	}

	public int GetEducation2Rate()
	{
		return District.GetRate(this.m_education2Data.m_finalCount, this.m_highschoolEligibleData.m_finalCount);
	}

	public int GetEducation3Capacity()
	{
		return (int)this.m_productionData.m_finalEducation3Capacity;
	}

	public int GetEducation3Need()
	{
		return (int)this.m_universityEligibleData.m_finalCount;
	}

	public int GetEducation3Rate()
	{
		return District.GetRate(this.m_education3Data.m_finalCount, this.m_universityEligibleData.m_finalCount);
	}

	/// <summary>
	/// Share in percent of the citizens who have the education among those who have it or still
	/// need it; 0 when nobody is counted.
	/// </summary>
	private static int GetRate(uint educated, uint eligible)
	{
		uint total = educated + eligible;
		if (total == 0u)
		{
			return 0;
		}
		// Adding half the total before dividing rounds to the nearest percent instead of down.
		// With 1 of 3: (100 + 1) / 3 = 33; with 2 of 3: (200 + 1) / 3 = 67.
		return (int)((educated * 100u + (total >> 1)) / total);
	}

	public int GetLibraryCapacity()
	{
		return (int)this.m_productionData.m_finalLibraryCapacity;
	}

	public int GetLibraryVisitorCount()
	{
		return (int)this.m_libraryVisitorData.m_finalCount;
	}

	public District.Flags m_flags;

	public uint m_totalAlpha;

	public ulong m_randomSeed;

	public ushort m_Style;

	public Vector3 m_nameLocation;

	public Vector2 m_nameSize;

	/// <summary>
	/// Set at the end of SimulationStep from the building-weighted average there; it is 0 while the
	/// district has no counted buildings. m_finalCrimeRate is set the same way.
	/// </summary>
	public byte m_finalHappiness;

	public byte m_finalCrimeRate;

	/// <summary>
	/// Written by SetPolicy and UnsetPolicy and read by IsPolicySet. No method here touches the
	/// matching *Effect field, and the same holds for the other policy pairs below.
	/// </summary>
	public DistrictPolicies.Specialization m_specializationPolicies;

	public DistrictPolicies.Specialization m_specializationPoliciesEffect;

	public DistrictPolicies.Services m_servicePolicies;

	public DistrictPolicies.Services m_servicePoliciesEffect;

	public DistrictPolicies.Taxation m_taxationPolicies;

	public DistrictPolicies.Taxation m_taxationPoliciesEffect;

	public DistrictPolicies.CityPlanning m_cityPlanningPolicies;

	public DistrictPolicies.CityPlanning m_cityPlanningPoliciesEffect;

	public DistrictPolicies.Special m_specialPolicies;

	public DistrictPolicies.Special m_specialPoliciesEffect;

	public DistrictPolicies.Event m_eventPolicies;

	public DistrictPolicies.Event m_eventPoliciesEffect;

	/// <summary>
	/// Each statistic from here to the end of the struct goes through the same cycle in
	/// SimulationStep: it is added into slot 0 (except in slot 0 itself), then updated, then reset.
	/// </summary>
	public DistrictPopulationData m_populationData;

	public DistrictAgeData m_childData;

	public DistrictAgeData m_teenData;

	public DistrictAgeData m_youngData;

	public DistrictAgeData m_adultData;

	public DistrictAgeData m_seniorData;

	public DistrictAgeData m_elementaryEligibleData;

	public DistrictAgeData m_highschoolEligibleData;

	public DistrictAgeData m_universityEligibleData;

	public DistrictAgeData m_birthData;

	public DistrictAgeData m_deathData;

	public DistrictAgeData m_education1Data;

	public DistrictAgeData m_education2Data;

	public DistrictAgeData m_education3Data;

	public DistrictAgeData m_student1Data;

	public DistrictAgeData m_student2Data;

	public DistrictAgeData m_student3Data;

	public DistrictAgeData m_libraryVisitorData;

	public DistrictEducationData m_educated0Data;

	public DistrictEducationData m_educated1Data;

	public DistrictEducationData m_educated2Data;

	public DistrictEducationData m_educated3Data;

	public DistrictPrivateData m_residentialData;

	public DistrictPrivateData m_commercialData;

	/// <summary>
	/// Added to the city and published like the other categories, but not part of the happiness and
	/// crime averages.
	/// </summary>
	public DistrictPrivateData m_visitorData;

	public DistrictPrivateData m_industrialData;

	public DistrictPrivateData m_officeData;

	public DistrictPrivateData m_playerData;

	public DistrictSpecializationData m_farmingData;

	public DistrictSpecializationData m_forestryData;

	public DistrictSpecializationData m_oreData;

	public DistrictSpecializationData m_oilData;

	public DistrictSpecializationData m_leisureData;

	public DistrictSpecializationData m_touristData;

	public DistrictSpecializationData m_organicData;

	public DistrictSpecializationData m_selfsufficientData;

	public DistrictSpecializationData m_hightechData;

	public DistrictConsumptionData m_playerConsumption;

	public DistrictConsumptionData m_residentialConsumption;

	public DistrictConsumptionData m_commercialConsumption;

	public DistrictConsumptionData m_industrialConsumption;

	public DistrictConsumptionData m_officeConsumption;

	/// <summary>
	/// Source of every capacity getter above, and of the criminal amount and extra figures.
	/// </summary>
	public DistrictProductionData m_productionData;

	public DistrictGroundData m_groundData;

	/// <summary>
	/// Filled by AddUsageData between steps and published by SimulationStep.
	/// </summary>
	public DistrictUsageData m_usageData;

	public DistrictResourceData m_importData;

	public DistrictResourceData m_exportData;

	public DistrictTouristData m_tourist1Data;

	public DistrictTouristData m_tourist2Data;

	public DistrictTouristData m_tourist3Data;

	public DistrictSubCultureData m_hippieData;

	public DistrictSubCultureData m_hipsterData;

	public DistrictSubCultureData m_redneckData;

	public DistrictSubCultureData m_gangstaData;
}
