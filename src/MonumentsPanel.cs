/*
 * Scroll panel listing Monument building prefabs, except those whose AI is a MuseumAI. Clicking a
 * button selects the building tool with that prefab.
 */
using System;
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.DataBinding;
using ColossalFramework.Math;
using ColossalFramework.Threading;
using ColossalFramework.Plugins;
using ColossalFramework.IO;
using ColossalFramework.UI;
using UnityEngine;

public sealed class MonumentsPanel : GeneratedScrollPanel
{
	public override ItemClass.Service service => ItemClass.Service.Monument;

	public override void RefreshPanel()
	{
		base.RefreshPanel();
		PopulateAssets(AssetFilter.Building);
	}

	protected override void OnButtonClicked(UIComponent comp)
	{
		BuildingInfo buildingInfo = comp.objectUserData as BuildingInfo;
		if (buildingInfo != null)
		{
			BuildingTool buildingTool = ToolsModifierControl.SetTool<BuildingTool>();
			if (buildingTool != null)
			{
				buildingTool.m_prefab = buildingInfo;
				buildingTool.m_relocate = 0;
			}
		}
	}

	protected override bool IsServiceValid(BuildingInfo info)
	{
		// Museum buildings are rejected before the base check; every other prefab is decided by
		// the base.
		if (info.m_buildingAI is MuseumAI)
		{
			return false;
		}
		return base.IsServiceValid(info);
	}
}
