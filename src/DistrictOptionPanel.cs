/*
 * Maps a three-tab strip to the district tool's brush size, with tabs 0, 1 and 2 picking the
 * small, medium and large values. Awake hides the panel and hooks tab-change and visibility
 * handlers, and Start then selects the middle tab.
 */
using UnityEngine;
using ColossalFramework;
using ColossalFramework.UI;

public class DistrictOptionPanel : OptionPanelBase
{
    /// <summary>
    /// Brush sizes chosen by tab index; these are the defaults unless set elsewhere on the
    /// component.
    /// </summary>
    public int m_SmallBrushSize = 50;
    public int m_MediumBrushSize = 200;
    public int m_LargeBrushSize = 400;

    void Awake()
    {
        HidePanel();

        DistrictTool disTool = ToolsModifierControl.GetTool<DistrictTool>();
        // Without a district tool or a tabstrip component, no handlers are attached and tabs
        // change nothing.
        if (disTool != null)
        {
            UITabstrip tabstrip = component as UITabstrip;
            if (tabstrip != null)
            {
                tabstrip.eventSelectedIndexChanged += delegate (UIComponent sender, int index)
                {
                    // An index above 2 leaves the brush size as it was.
                    switch (index)
                    {
                        case 0: disTool.m_brushSize = m_SmallBrushSize; break;
                        case 1: disTool.m_brushSize = m_MediumBrushSize; break;
                        case 2: disTool.m_brushSize = m_LargeBrushSize; break;
                        default: break;
                    }
                };

                component.eventVisibilityChanged += delegate (UIComponent sender, bool visible)
                {
                    // Showing the panel reapplies the selected tab's size without needing a tab
                    // click.
                    if (visible)
                    {
                        switch (tabstrip.selectedIndex)
                        {
                            case 0: disTool.m_brushSize = m_SmallBrushSize; break;
                            case 1: disTool.m_brushSize = m_MediumBrushSize; break;
                            case 2: disTool.m_brushSize = m_LargeBrushSize; break;
                            default: break;
                        }
                    }
                };
            }
        }
    }

    void Start()
    {
        UITabstrip tabstrip = component as UITabstrip;
        // Index 1 maps to m_MediumBrushSize, which defaults to 200.
        tabstrip.selectedIndex = 1;
    }
}
