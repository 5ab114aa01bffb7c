/*
 * Scroll panel with one button per TerrainTool.Mode, in the order Utils.GetOrderedEnumData
 * returns. Clicking a button switches to the terrain tool in that mode and shows the landscaping
 * option and info panels. The info panel is hidden again when the option bars are hidden. Each
 * button's tooltip shows a cubic cost derived from the terrain dirt price.
 */
using System;
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.DataBinding;
using ColossalFramework.Math;
using ColossalFramework.Plugins;
using ColossalFramework.UI;
using UnityEngine;

public sealed class LandscapingPanel : GeneratedScrollPanel
{
	public class LandscapingInfo
	{
		public int m_DirtPrice;
	}

	/// <summary>
	/// Filled once by the static constructor; RefreshPanel and OnButtonClicked both index into it.
	/// </summary>
	private static readonly PositionData<TerrainTool.Mode>[] kTools;

	private LandscapingInfo m_LandscapingInfo;

	public override ItemClass.Service service => ItemClass.Service.None;

	public override UIVerticalAlignment buttonsAlignment => UIVerticalAlignment.Bottom;

	/// <summary>
	/// Created lazily on first use, then reused for every button.
	/// </summary>
	private LandscapingInfo landscapingInfo
	{
		get
		{
			if (m_LandscapingInfo == null)
			{
				m_LandscapingInfo = new LandscapingInfo();
			}
			return m_LandscapingInfo;
		}
	}

	protected override void OnHideOptionBars()
	{
		UIView.library.Hide("LandscapingInfoPanel");
	}

	public override void RefreshPanel()
	{
		base.RefreshPanel();
		for (int i = 0; i < kTools.Length; i++)
		{
			SpawnEntry(kTools[i].enumName, enabled: true, null);
		}
	}

	protected override void OnButtonClicked(UIComponent comp)
	{
		// The button's zOrder is used as the index into kTools, so it has to match the order in
		// which RefreshPanel spawned the entries.
		int zOrder = comp.zOrder;
		TerrainTool terrainTool = ToolsModifierControl.SetTool<TerrainTool>();
		if (terrainTool != null)
		{
			terrainTool.m_mode = kTools[zOrder].enumValue;
			ShowLandscapingOptionPanel();
			UIView.library.Show("LandscapingInfoPanel");
		}
	}

	private void SpawnEntry(string name, bool enabled, MilestoneInfo info)
	{
		landscapingInfo.m_DirtPrice = ColossalFramework.Singleton<TerrainManager>.instance.m_properties.m_dirtPrice;
		// Multiplies the dirt price by 65536/262144 × 512/100 = 1.28; a dirt price of 100 gives a
		// cost of 128.
		float cost = (float)landscapingInfo.m_DirtPrice * 65536f / 262144f * 512f / 100f;
		string text = TooltipHelper.Format(LocaleFormatter.Title, Locale.Get("LANDSCAPING_TITLE", name), LocaleFormatter.Sprite, name, LocaleFormatter.Text, Locale.Get("LANDSCAPING_DESC", name), LocaleFormatter.Locked, (!enabled).ToString(), LocaleFormatter.Cost, LocaleFormatter.FormatCubicCost(cost));
		// Unlock details are appended only when an UnlockManager exists; RefreshPanel always
		// passes null milestone info.
		if (Singleton<UnlockManager>.exists)
		{
			ToolsModifierControl.GetUnlockingInfo(info, out var unlockDesc, out var currentValue, out var targetValue, out var progress, out var lockedInfo);
			string addText = TooltipHelper.Format(LocaleFormatter.LockedInfo, lockedInfo, LocaleFormatter.UnlockDesc, unlockDesc, LocaleFormatter.UnlockPopulationProgressText, progress, LocaleFormatter.UnlockPopulationTarget, targetValue, LocaleFormatter.UnlockPopulationCurrent, currentValue);
			text = TooltipHelper.Append(text, addText);
		}
		UIButton button = SpawnEntry(name, text, "Landscaping" + name, null, GeneratedPanel.landscapingTooltipBox, enabled);
		// All buttons share the same LandscapingInfo, whose price is overwritten on each spawn
		// with the current dirt price.
		button.objectUserData = landscapingInfo;
	}

	static LandscapingPanel()
	{
		kTools = Utils.GetOrderedEnumData<TerrainTool.Mode>();
	}
}
