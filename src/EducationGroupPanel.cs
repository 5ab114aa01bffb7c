/*
 * Builds the Education toolbar's group tabs. IsServiceValid widens which prefabs the panel
 * accepts, GetCategoryOrder ranks the tab names, and CustomRefreshPanel creates the tabs, adding
 * the campus and modder pack tabs only when the matching DLC is owned. Campus tabs use
 * PTGroupInfo, so their lock state comes from an unlock feature. Changing tabs records the new
 * sub-tab index on the main toolbar and then refreshes its advisor.
 */
using ColossalFramework;
using ColossalFramework.Plugins;
using ColossalFramework.UI;
using UnityEngine;

public class EducationGroupPanel : GeneratedGroupPanel
{
	/// <summary>
	/// Tab whose lock state and unlock text come from an UnlockManager feature; with Feature.None
	/// it has no unlock text and falls back to the base lock state.
	/// </summary>
	public class PTGroupInfo : GroupInfo
	{
		private UnlockManager.Feature m_Feature;

		public override string unlockText
		{
			get
			{
				if (m_Feature == UnlockManager.Feature.None)
				{
					return null;
				}
				return GetUnlockText(m_Feature);
			}
		}

		public override bool isUnlocked
		{
			get
			{
				if (m_Feature == UnlockManager.Feature.None)
				{
					return base.isUnlocked;
				}
				return ToolsModifierControl.IsUnlocked(m_Feature);
			}
		}

		public PTGroupInfo(string name, int order, UnlockManager.Feature feature, string subPanelType)
			: base(name, order, subPanelType)
		{
			m_Feature = feature;
		}
	}

	public override ItemClass.Service service => ItemClass.Service.Education;

	public override GroupFilter groupFilter => GroupFilter.Building | GroupFilter.Unique;

	protected override bool IsServiceValid(PrefabInfo info)
	{
		// Accepts a prefab when the base check passes or its service is PlayerEducation,
		// VarsitySports, Beautification or Monument.
		if (!base.IsServiceValid(info) && info.GetService() != ItemClass.Service.PlayerEducation && info.GetService() != ItemClass.Service.VarsitySports && info.GetService() != ItemClass.Service.Beautification)
		{
			return info.GetService() == ItemClass.Service.Monument;
		}
		return true;
	}

	protected override int GetCategoryOrder(string name)
	{
		if (name == "EducationDefault")
		{
			return 0;
		}
		if (name == "CampusAreaTradeSchool")
		{
			return 1;
		}
		if (name == "CampusAreaLiberalArts")
		{
			return 2;
		}
		if (name == "CampusAreaUniversity")
		{
			return 3;
		}
		if (name == "CampusAreaVarsitySports")
		{
			return 4;
		}
		if (name == "CampusAreaMuseums")
		{
			return 5;
		}
		if (name == "MonumentModderPack")
		{
			return 6;
		}
		// Unknown names get int.MaxValue, so they sort after all seven named tabs.
		return int.MaxValue;
	}

	protected override bool CustomRefreshPanel()
	{
		CreateGroupItem(new GroupInfo("EducationDefault", GetCategoryOrder("EducationDefault"), "Education"), "MAIN_CATEGORY");
		// Trade school, varsity sports and museums all share the CampusAreas feature, while
		// liberal arts and university each have their own.
		if (SteamHelper.IsDLCOwned(SteamHelper.DLC.CampusDLC))
		{
			CreateGroupItem(new PTGroupInfo("CampusAreaTradeSchool", GetCategoryOrder("CampusAreaTradeSchool"), UnlockManager.Feature.CampusAreas, "Education"), "MAIN_CATEGORY");
			CreateGroupItem(new PTGroupInfo("CampusAreaLiberalArts", GetCategoryOrder("CampusAreaLiberalArts"), UnlockManager.Feature.CampusAreasLiberalArts, "Education"), "MAIN_CATEGORY");
			CreateGroupItem(new PTGroupInfo("CampusAreaUniversity", GetCategoryOrder("CampusAreaUniversity"), UnlockManager.Feature.CampusAreasUniversity, "Education"), "MAIN_CATEGORY");
			CreateGroupItem(new PTGroupInfo("CampusAreaVarsitySports", GetCategoryOrder("CampusAreaVarsitySports"), UnlockManager.Feature.CampusAreas, "Education"), "MAIN_CATEGORY");
			CreateGroupItem(new PTGroupInfo("CampusAreaMuseums", GetCategoryOrder("CampusAreaMuseums"), UnlockManager.Feature.CampusAreas, "Education"), "MAIN_CATEGORY");
		}
		if (SteamHelper.IsDLCOwned(SteamHelper.DLC.ModderPack2))
		{
			CreateGroupItem(new GroupInfo("MonumentModderPack", GetCategoryOrder("MonumentModderPack"), "Education"), "MAIN_CATEGORY");
		}
		return true;
	}

	protected override void OnTabIndexChangedImpl(UIComponent component, int value)
	{
		// The index is stored before UpdateAdvisor runs, so the advisor update happens with the
		// new sub-tab already recorded.
		GameMainToolbar.instance.m_currentSubTabIndex = value;
		GameMainToolbar.instance.UpdateAdvisor();
	}
}
