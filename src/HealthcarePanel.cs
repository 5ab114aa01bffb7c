/*
 * Scroll panel listing HealthCare building prefabs; clicking a button selects the building tool
 * with that prefab.
 */
using ColossalFramework.Globalization;
using ColossalFramework.DataBinding;
using UnityEngine;
using ColossalFramework.UI;

public sealed class HealthcarePanel : GeneratedScrollPanel
{
	public override ItemClass.Service service => ItemClass.Service.HealthCare;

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
			// Buttons without a BuildingInfo, or a failed tool switch, are ignored; m_relocate is
			// set to 0 each time a prefab is picked.
			BuildingTool buildingTool = ToolsModifierControl.SetTool<BuildingTool>();
			if (buildingTool != null)
			{
				buildingTool.m_prefab = buildingInfo;
				buildingTool.m_relocate = 0;
			}
		}
	}
}
