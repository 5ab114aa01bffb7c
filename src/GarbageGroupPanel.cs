/*
 * Builds the Garbage toolbar's group tabs. IsServiceValid also accepts PlayerIndustry and
 * Beautification prefabs, GetCategoryOrder ranks the default tab 0 and the industry tabs 1 to 6,
 * and CustomRefreshPanel adds the industry tabs only when the Industry DLC is owned. Those tabs
 * use PTGroupInfo, so each one is locked or unlocked through an UnlockManager feature. Changing
 * tabs records the sub-tab index on the main toolbar, then refreshes its advisor.
 */
using ColossalFramework;
using ColossalFramework.Plugins;
using ColossalFramework.UI;
using UnityEngine;

public class GarbageGroupPanel : GeneratedGroupPanel
{
	/// <summary>
	/// With Feature.None this tab shows no unlock text and uses the base lock state; otherwise both
	/// come from the stored feature.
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

	public override ItemClass.Service service => ItemClass.Service.Garbage;

	protected override bool IsServiceValid(PrefabInfo info)
	{
		// Accepts a prefab when the base check passes or its service is PlayerIndustry or
		// Beautification.
		if (!base.IsServiceValid(info) && info.GetService() != ItemClass.Service.PlayerIndustry)
		{
			return info.GetService() == ItemClass.Service.Beautification;
		}
		return true;
	}

	public override GroupFilter groupFilter => GroupFilter.Building | GroupFilter.Unique;

	protected override int GetCategoryOrder(string name)
	{
		if (name == "Default")
		{
			return 0;
		}
		if (name == "IndustryForestry")
		{
			return 1;
		}
		if (name == "IndustryFarming")
		{
			return 2;
		}
		if (name == "IndustryOre")
		{
			return 3;
		}
		if (name == "IndustryOil")
		{
			return 4;
		}
		if (name == "IndustryWarehouses")
		{
			return 5;
		}
		if (name == "IndustryUniqueFactory")
		{
			return 6;
		}
		// Any name not listed, including a misspelled one, sorts last.
		return int.MaxValue;
	}

	protected override bool CustomRefreshPanel()
	{
		CreateGroupItem(new GroupInfo("Default", GetCategoryOrder("Default"), "Garbage"), "MAIN_CATEGORY");
		// Ore and oil each need their own feature; forestry, farming, warehouses and the unique
		// factory tab share IndustryAreas.
		if (SteamHelper.IsDLCOwned(SteamHelper.DLC.IndustryDLC))
		{
			CreateGroupItem(new PTGroupInfo("IndustryForestry", GetCategoryOrder("IndustryForestry"), UnlockManager.Feature.IndustryAreas, "Garbage"), "MAIN_CATEGORY");
			CreateGroupItem(new PTGroupInfo("IndustryFarming", GetCategoryOrder("IndustryFarming"), UnlockManager.Feature.IndustryAreas, "Garbage"), "MAIN_CATEGORY");
			CreateGroupItem(new PTGroupInfo("IndustryOre", GetCategoryOrder("IndustryOre"), UnlockManager.Feature.IndustryAreasOre, "Garbage"), "MAIN_CATEGORY");
			CreateGroupItem(new PTGroupInfo("IndustryOil", GetCategoryOrder("IndustryOil"), UnlockManager.Feature.IndustryAreasOil, "Garbage"), "MAIN_CATEGORY");
			CreateGroupItem(new PTGroupInfo("IndustryWarehouses", GetCategoryOrder("IndustryWarehouses"), UnlockManager.Feature.IndustryAreas, "Garbage"), "MAIN_CATEGORY");
			CreateGroupItem(new PTGroupInfo("IndustryUniqueFactory", GetCategoryOrder("IndustryUniqueFactory"), UnlockManager.Feature.IndustryAreas, "Garbage"), "MAIN_CATEGORY");
		}
		return true;
	}

	protected override void OnTabIndexChangedImpl(UIComponent component, int value)
	{
		// The index is written before UpdateAdvisor is called, so the advisor refresh sees the new
		// tab.
		GameMainToolbar.instance.m_currentSubTabIndex = value;
		GameMainToolbar.instance.UpdateAdvisor();
	}
}
