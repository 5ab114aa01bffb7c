/*
 * Drives the entertainment info view. Start looks up the tab buttons, sizes them to share the
 * tabstrip width according to which of two DLCs are owned, and hides the tabs for DLCs that are
 * not owned. Start also ties tab selection to the InfoManager sub mode. UpdatePanel colors the
 * legend once after loading completes. After that, on every update it refreshes each tab's unlock
 * state and moves the selected tab to the InfoManager's next sub mode, so selection flows both
 * ways between the tabstrip and the InfoManager.
 */
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.PlatformServices;
using ColossalFramework.UI;
using UnityEngine;

public class EntertainmentInfoViewPanel : InfoViewPanel
{
    private bool m_initialized;
    private UIPanel m_parkAreasContainer;
    private UILabel m_buildingLabel;
    private UITabstrip m_tabstrip;
    private UIButton m_parksPlazasTab;
    private UIButton m_parkAreasTab;
    private UIButton m_uniqueBuildingsTab;
    private UIButton m_librariesTab;
    private UIButton m_arenasTab;


    protected override void Start()
    {
        base.Start();

        this.m_parkAreasContainer = base.Find<UIPanel>("LegendParks");
        this.m_buildingLabel = base.Find<UILabel>("BuildingLabel");

        this.m_tabstrip = base.Find<UITabstrip>("Tabstrip");

        this.m_parksPlazasTab = base.Find<UIButton>("ParkNPlazas");
        this.m_uniqueBuildingsTab = base.Find<UIButton>("UniqueBuildings");
        this.m_parkAreasTab = base.Find<UIButton>("Parks");
        this.m_librariesTab = base.Find<UIButton>("Libraries");
        this.m_arenasTab = base.Find<UIButton>("SportArenas");

        bool parksDLCOwned = SteamHelper.IsDLCOwned(SteamHelper.DLC.ParksDLC);
        bool campusDLCOwned = SteamHelper.IsDLCOwned(SteamHelper.DLC.CampusDLC);

        // Owning exactly one of the two DLCs gives 4 tabs, owning neither gives 3, and owning both
        // gives 5. For example, with a tabstrip 600 wide and both DLCs owned, each tab is 120
        // wide.
        float numTabs = 3f;
        if (parksDLCOwned != campusDLCOwned)
        {
            numTabs = 4f;
        }
        else if (!parksDLCOwned && !campusDLCOwned)
        {
            numTabs = 3f;
        }
        else
        {
            numTabs = 5f;
        }

        // All five buttons get the same width before any are hidden, and the count matches the
        // tabs that stay visible, so the visible tabs fill the strip exactly.
        float tabWidth = this.m_tabstrip.width / numTabs;

        this.m_parkAreasTab.width = tabWidth;
        this.m_parksPlazasTab.width = tabWidth;
        this.m_uniqueBuildingsTab.width = tabWidth;
        this.m_librariesTab.width = tabWidth;
        this.m_arenasTab.width = tabWidth;

        if (!parksDLCOwned)
        {
            this.m_parkAreasTab.Hide();
        }

        if (!campusDLCOwned)
        {
            this.m_arenasTab.Hide();
        }

        this.m_Tabstrip.eventSelectedIndexChanged += (sender, id) =>
        {
            if (InfoManager.exists)
            {
                // A selection that matches the pending sub mode leaves the override flag
                // unchanged, which covers the selection UpdatePanel makes on each update. Only
                // picking a different tab sets the flag.
                if (id != (int) InfoManager.instance.NextSubMode)
                {
                    ToolBase.OverrideInfoMode = true;
                }

                InfoManager.instance.SetCurrentMode(InfoManager.instance.NextMode, (InfoManager.SubInfoMode) id);
            }
            // The building label text is chosen by tab index, and the park areas legend is shown
            // only when tab index 2 is selected.
            this.m_buildingLabel.text = Locale.Get("ENTERTAINMENTINFOVIEW_BUILDING", id);
            this.m_parkAreasContainer.isVisible = (id == 2);
        };
    }

    /// <summary>
    /// Opens the panel registered in the UI library under the name ParksOverviewPanel.
    /// </summary>
    public void OnOpenParksOverviewPanel()
    {
        UIView.library.Show<ParksOverviewPanel>("ParksOverviewPanel");
    }
    protected override void UpdatePanel()
    {
        if (!this.m_initialized)
        {
            if (Singleton<LoadingManager>.exists)
            {
                if (Singleton<LoadingManager>.instance.m_loadingComplete)
                {
                    // The sprites are looked up and colored only when an InfoManager exists. The
                    // rate gradient runs from the negative color at _ColorA to the target color at
                    // _ColorB.
                    if (InfoManager.exists)
                    {
                        var colorActive = this.Find<UISprite>("ColorActive");
                        var colorInactive = this.Find<UISprite>("ColorInactive");
                        var infoManager = Singleton<InfoManager>.instance;
                        colorActive.color = infoManager.m_properties.m_modeProperties[(int)InfoManager.InfoMode.Entertainment].m_activeColor;
                        colorInactive.color = infoManager.m_properties.m_modeProperties[(int)InfoManager.InfoMode.Entertainment].m_inactiveColor;
                        var rateGradient = this.Find<UITextureSprite>("RateGradient");
                        rateGradient.renderMaterial.SetColor("_ColorA", infoManager.m_properties.m_modeProperties[(int)InfoManager.InfoMode.Entertainment].m_negativeColor);
                        rateGradient.renderMaterial.SetColor("_ColorB", infoManager.m_properties.m_modeProperties[(int)InfoManager.InfoMode.Entertainment].m_targetColor);
                    }
                }
                else return;
            }
            this.m_initialized = true;
        }
        // The park areas, parks and plazas, and libraries tabs all follow the Beautification
        // unlock, while the arenas tab follows VarsitySports.
        SetTabUnlockedState(this.m_parkAreasTab, ItemClass.Service.Beautification);
        SetTabUnlockedState(this.m_parksPlazasTab, ItemClass.Service.Beautification);
        SetTabUnlockedState(this.m_librariesTab, ItemClass.Service.Beautification);
        SetTabUnlockedState(this.m_arenasTab, ItemClass.Service.VarsitySports);
        if (InfoManager.exists)
        {
            // Runs on every update, so the visible tab keeps following the InfoManager's next sub
            // mode even when that mode changes elsewhere.
            this.m_Tabstrip.selectedIndex = (int) InfoManager.instance.NextSubMode;
        }
    }
}
