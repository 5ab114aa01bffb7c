/*
 * Scroll panel listing PoliceDepartment building prefabs; clicking a button switches to the
 * building tool with that prefab.
 */
using System;
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.DataBinding;
using ColossalFramework.Plugins;
using ColossalFramework.IO;
using ColossalFramework.UI;
using UnityEngine;

public sealed class PolicePanel : GeneratedScrollPanel
{
	public override ItemClass.Service service => ItemClass.Service.PoliceDepartment;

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
			// Nothing happens if the button holds no BuildingInfo or the tool switch returns null;
			// otherwise relocation is reset to 0.
			BuildingTool buildingTool = ToolsModifierControl.SetTool<BuildingTool>();
			if (buildingTool != null)
			{
				buildingTool.m_prefab = buildingInfo;
				buildingTool.m_relocate = 0;
			}
		}
	}
}
