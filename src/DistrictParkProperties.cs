using System;
using UnityEngine;

/// <summary>
/// Settings of park, industry and campus areas, part of DistrictProperties. Tables per type and
/// level are indexed type * 6 + level (ParkType by ParkLevel); tables per level by ParkLevel and
/// tables per type by ParkType. A new object holds tables of that size with zero settings, filled
/// in by the scene.
/// </summary>
[Serializable]
public class DistrictParkProperties
{
	public const int TYPE_COUNT = 15;

	public const int LEVEL_COUNT = 6;

	[Serializable]
	public class ParkLevelInfo
	{
		public int m_maxAttractiveness;
		public int m_attractivenessFactor;
		public int m_entertainmentFactor;
		public float m_entertainmentRange;
		public int m_visitorCapacityFactor;
		public int m_defaultTicketPrice;
		public int m_visitorLevelupRequirement;
		public int m_entertainmentLevelupRequirement;
	}

	[Serializable]
	public class IndustryLevelInfo
	{
		public int m_processingRateFactor;
		public int m_pollutionFactor;
		public int m_productionLevelupRequirement;
		public int m_workerLevelupRequirement;
	}

	[Serializable]
	public class CampusLevelInfo
	{
		public int m_studentsRequirement;
		public int m_academicWorksRequirement;
		public int m_attractivenessRequirement;
		public uint m_tuitionMoneyPerStudent;
		public int m_exchangeStudentAttractiveness;
	}

	/// <summary>
	/// Campus settings: academic staff, academic works, research grant and varsity sports.
	/// </summary>
	[Serializable]
	public class CampusProperties
	{
		public int m_academicStaffCountMin;
		public int m_academicStaffCountMax;
		public int m_academicStaffMaxChanceBonus;
		public AnimationCurve m_academicStaffWageCost = new AnimationCurve();
		public int m_academicWorkBaseChance;
		public int m_campusBuildingMaxAcademicChanceBonus;
		public int m_studentsNeededForAcademicWorkChance;
		public int m_researchGrantPrice;

		public int m_initialWinPercentageChance;
		public int m_randomChanceModifier;
		public int m_attractivenessBonusPerMatchWon;
		public int m_attractivenessBonusPerTrophy;
		public int m_maxVarsityAttractivenessBonus;
		public int m_minPrizePerTrophy;
		public int m_prizeStep;
	}

	public ManualMilestone[] m_parkLevelMilestones = new ManualMilestone[TYPE_COUNT * LEVEL_COUNT];

	public ParkLevelInfo[] m_parkLevelInfo = DistrictParkProperties.Create<ParkLevelInfo>(TYPE_COUNT * LEVEL_COUNT);

	public IndustryLevelInfo[] m_industryLevelInfo = DistrictParkProperties.Create<IndustryLevelInfo>(LEVEL_COUNT);

	public CampusLevelInfo[] m_campusLevelInfo = DistrictParkProperties.Create<CampusLevelInfo>(LEVEL_COUNT);

	public CampusProperties m_campusProperties = new CampusProperties();

	/// <summary>
	/// Curves over the area size in cells.
	/// </summary>
	public AnimationCurve m_parkAreaDeteriorationRate = new AnimationCurve();

	public AnimationCurve m_parkAreaEntertainmentFactor = new AnimationCurve();

	public AnimationCurve[] m_parkAreaUpkeepCost = DistrictParkProperties.Create<AnimationCurve>(TYPE_COUNT);

	public AnimationCurve[] m_parkAreaMaxMaintenanceLevel = DistrictParkProperties.Create<AnimationCurve>(LEVEL_COUNT);

	private static T[] Create<T>(int count) where T : new()
	{
		T[] array = new T[count];
		for (int i = 0; i < count; i++)
		{
			array[i] = new T();
		}
		return array;
	}
}
