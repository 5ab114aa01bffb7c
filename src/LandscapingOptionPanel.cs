/*
 * Option panel that maps the landscaping brush size strip and strength button onto TerrainTool's
 * brush size and strength. Each terrain mode has its own BrushInfo table, with three sizes and
 * three strengths per size. Awake wires the strip, the button and the panel's visibility to
 * UpdateTerrainToolSettings. That method looks up the table for the tool's current mode and writes
 * the chosen values into the tool; Refresh does the same when the base panel refreshes.
 */
using System;
using ColossalFramework;
using ColossalFramework.Math;
using ColossalFramework.UI;
using UnityEngine;

public class LandscapingOptionPanel : OptionPanelBase
{
	/// <summary>
	/// Holds one size per tab of the size strip and, for each size, an array indexed by the
	/// strength button's active state (0 to 2).
	/// </summary>
	[Serializable]
	public class BrushInfo
	{
		public float m_BrushSizeSmall = 50f;
		public float m_BrushSizeMedium = 100f;
		public float m_BrushSizeLarge = 200f;
        public float[] m_BrushStrengthSmall = new float[]{0.005f, 0.01f, 0.02f};
        public float[] m_BrushStrengthMedium = new float[]{0.005f, 0.01f, 0.02f};
        public float[] m_BrushStrengthLarge = new float[]{0.005f, 0.01f, 0.02f};
	}

	public LandscapingOptionPanel.BrushInfo m_ShiftBrushInfo;
	public LandscapingOptionPanel.BrushInfo m_LevelBrushInfo;
	public LandscapingOptionPanel.BrushInfo m_SoftenBrushInfo;
	public LandscapingOptionPanel.BrushInfo m_SlopeBrushInfo;

	private UIMultiStateButton m_BrushStrengthButton;
	private UITabstrip m_SizeTabStrip;

	private LandscapingOptionPanel.BrushInfo GetBrushInfo(TerrainTool terrainTool)
	{
		// Modes other than Shift, Level, Soften and Slope return null.
		switch (terrainTool.m_mode)
		{
            case TerrainTool.Mode.Shift: return m_ShiftBrushInfo;
            case TerrainTool.Mode.Level: return m_LevelBrushInfo;
            case TerrainTool.Mode.Soften: return m_SoftenBrushInfo;
            case TerrainTool.Mode.Slope: return m_SlopeBrushInfo;
            default: return null;
		}
	}

	private void Awake()
	{
        // The panel starts hidden. If no TerrainTool exists, no handlers are attached.
        Hide();
        TerrainTool terrainTool = ToolsModifierControl.GetTool<TerrainTool>();
        if (terrainTool != null)
        {
            m_SizeTabStrip = base.Find<UITabstrip>("BrushSizeStrip");
            m_BrushStrengthButton = base.Find<UIMultiStateButton>("BrushStrength");
            if(m_BrushStrengthButton != null)
            {
                // Both controls start at index 0, which selects the small brush and the first
                // strength entry.
                m_BrushStrengthButton.activeStateIndex = 0;
                m_BrushStrengthButton.eventActiveStateIndexChanged += delegate(UIComponent component, int index)
                {
                    UpdateTerrainToolSettings(terrainTool);
                };
            }
            if(m_SizeTabStrip != null)
            {
                m_SizeTabStrip.selectedIndex = 0;
                m_SizeTabStrip.eventSelectedIndexChanged += delegate(UIComponent sender, int index)
                {
                    UpdateTerrainToolSettings(terrainTool);
                };
                // Reapplies the current size and strength each time the panel is shown, so the
                // tool gets the table for whatever mode it is in then. This handler is attached
                // only when the size strip exists.
                base.component.eventVisibilityChanged += delegate(UIComponent sender, bool visible)
                {
                    if (visible)
                    {
                        UpdateTerrainToolSettings(terrainTool);
                    }
                };
            }
        }
	}

	private void UpdateTerrainToolSettings(TerrainTool terrainTool)
	{
		int activeStateIndex = m_BrushStrengthButton.activeStateIndex;
		// With the default tables, strip index 1 and strength state 2 give brush size 100 and
		// strength m_BrushStrengthMedium[2] = 0.02. Strip indices other than 0 to 2 change
		// nothing.
		switch (m_SizeTabStrip.selectedIndex)
		{
            case 0: ApplyTerrainToolSettingsSmall(terrainTool, activeStateIndex); break;
            case 1: ApplyTerrainToolSettingsMedium(terrainTool, activeStateIndex); break;
            case 2: ApplyTerrainToolSettingsLarge(terrainTool, activeStateIndex); break;
		}
	}

	protected override void Refresh() {
        // The base refresh runs first, then the current selection is pushed to the tool again.
        base.Refresh();

        TerrainTool terrainTool = ToolsModifierControl.GetTool<TerrainTool>();
        if(terrainTool != null)
        {
            UpdateTerrainToolSettings(terrainTool);
        }
    }

	private void ApplyTerrainToolSettingsSmall(TerrainTool terrainTool, int strengthIndex)
	{
		LandscapingOptionPanel.BrushInfo brushInfo = GetBrushInfo(terrainTool);
		terrainTool.m_brushSize = brushInfo.m_BrushSizeSmall;
        terrainTool.m_strength = brushInfo.m_BrushStrengthSmall[strengthIndex];
	}

	private void ApplyTerrainToolSettingsMedium(TerrainTool tool, int strengthIndex)
	{
        LandscapingOptionPanel.BrushInfo brushInfo = GetBrushInfo(tool);
        tool.m_brushSize = brushInfo.m_BrushSizeMedium;
		tool.m_strength = brushInfo.m_BrushStrengthMedium[strengthIndex];
	}

	private void ApplyTerrainToolSettingsLarge(TerrainTool tool, int strengthIndex)
	{
		BrushInfo brushInfo = GetBrushInfo(tool);
		tool.m_brushSize = brushInfo.m_BrushSizeLarge;
		tool.m_strength = brushInfo.m_BrushStrengthLarge[strengthIndex];
	}

	public void Show()
	{
		base.component.Show();
	}

	public void Hide()
	{
		base.component.Hide();
	}
}
