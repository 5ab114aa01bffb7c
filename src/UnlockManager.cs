using System;
using ColossalFramework;
using UnityEngine;

/// <summary>
/// Decides what the player may use: a feature, service or policy is unlocked once its milestone
/// is passed; one with no milestone is open from the start.
/// </summary>
public class UnlockManager : Singleton<UnlockManager>
{
	public enum Feature
	{
		None = -1,
		Districts,
		Policies,
		DeathCare,
		WaterPumping,
		ParkAreas,
		IndustryAreas,
		IndustryAreasOre,
		IndustryAreasOil,
		CampusAreas,
		CampusAreasUniversity,
		CampusAreasLiberalArts,
		Count
	}

	/// <summary>
	/// Milestones set by the scene, indexed by feature, service and policy (group * 32 + bit).
	/// </summary>
	public MilestoneInfo[] m_featureMilestones = new MilestoneInfo[(int)Feature.Count];

	public MilestoneInfo[] m_serviceMilestones = new MilestoneInfo[32];

	public MilestoneInfo[] m_policyMilestones = new MilestoneInfo[256];

	public event Action<MilestoneInfo> EventMilestoneUnlocked;

	public event Action m_milestonesUpdated;

	public bool Unlocked(MilestoneInfo milestone)
	{
		return milestone == null || milestone.IsPassed();
	}

	public bool Unlocked(Feature feature)
	{
		return feature == Feature.None || this.Unlocked(this.m_featureMilestones[(int)feature]);
	}

	public bool Unlocked(ItemClass.Service service)
	{
		return this.Unlocked(this.m_serviceMilestones[(int)service]);
	}

	public bool Unlocked(DistrictPolicies.Policies policy)
	{
		return this.Unlocked(this.GetMilestone(policy));
	}

	public MilestoneInfo GetMilestone(DistrictPolicies.Policies policy)
	{
		int index = (int)policy;
		return index >= 0 && index < this.m_policyMilestones.Length ? this.m_policyMilestones[index] : null;
	}

	/// <summary>
	/// Passes or takes back a milestone when forced, and tells the listeners when its state
	/// changed.
	/// </summary>
	public void CheckMilestone(MilestoneInfo info, bool forceUnlock, bool forceRelock)
	{
		bool wasPassed = info.IsPassed();
		if (forceUnlock)
		{
			info.m_passed = true;
		}
		else if (forceRelock)
		{
			info.m_passed = false;
		}
		bool passed = info.IsPassed();
		if (passed == wasPassed)
		{
			return;
		}
		if (passed && this.EventMilestoneUnlocked != null)
		{
			this.EventMilestoneUnlocked(info);
		}
		if (this.m_milestonesUpdated != null)
		{
			this.m_milestonesUpdated();
		}
	}
}
