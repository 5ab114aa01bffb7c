/*
 * Shows the electricity info view. On the first update after loading completes, it colors four
 * legend sprites from the electricity mode properties. On every update, it reads capacity and
 * consumption from entry 0 of the district buffer and writes them to the meter and the two labels.
 * Start must run before UpdatePanel, because UpdatePanel uses the controls that Start looks up.
 */
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.Threading;
using ColossalFramework.UI;
using UnityEngine;

public class ElectricityInfoViewPanel : InfoViewPanel
{
    UISlider m_ElectricityMeter;
    UILabel m_Consumption;
    UILabel m_Production;
    private bool m_initialized;


    protected override void Start()
    {
        base.Start();
        // The meter and labels are looked up once by name and kept in fields, so UpdatePanel does
        // not have to search the component tree on each update.
        m_ElectricityMeter = Find<UISlider>("ElectricityMeter");
        m_Consumption = Find<UILabel>("Consumption");
        m_Production = Find<UILabel>("Production");
    }

    protected override void UpdatePanel()
    {
        // Legend colors are set only once. While loading is still running, the method returns
        // early and tries again on the next update. If no LoadingManager exists at all, the panel
        // is marked initialized without any coloring.
        if (!m_initialized)
        {
            if (Singleton<LoadingManager>.exists)
            {
                if (Singleton<LoadingManager>.instance.m_loadingComplete)
                {
                    var colorActive = Find<UISprite>("ColorActive");
                    var colorInactive = Find<UISprite>("ColorInactive");
                    var colorConnected = Find<UISprite>("ColorConnected");
                    var colorDisconnected = Find<UISprite>("ColorDisconnected");
                    if (Singleton<InfoManager>.exists)
                    {
                        var infoManager = Singleton<InfoManager>.instance;
                        colorActive.color = infoManager.m_properties.m_modeProperties[(int)InfoManager.InfoMode.Electricity].m_activeColor;
                        colorInactive.color = infoManager.m_properties.m_modeProperties[(int)InfoManager.InfoMode.Electricity].m_inactiveColor;
                        colorConnected.color = infoManager.m_properties.m_modeProperties[(int)InfoManager.InfoMode.Electricity].m_targetColor;
                        colorDisconnected.color = infoManager.m_properties.m_modeProperties[(int)InfoManager.InfoMode.Electricity].m_negativeColor;
                    }
                }
                else return;
            }
            m_initialized = true;
        }

        // Both values stay 0 when no DistrictManager exists, so the meter and labels then show
        // zero.
        var capacity = 0;
        var consumption = 0;
        if (Singleton<DistrictManager>.exists)
        {
            capacity = Singleton<DistrictManager>.instance.m_districts.m_buffer[0].GetElectricityCapacity();
            consumption = Singleton<DistrictManager>.instance.m_districts.m_buffer[0].GetElectricityConsumption();
        }
        m_ElectricityMeter.value = GetPercentage(capacity, consumption);
        // Integer division by 1000 drops the remainder, so a consumption of 12500 is shown as 12.
        m_Consumption.text = StringUtils.SafeFormat(Locale.Get("INFO_ELECTRICITY_CONSUMPTION"), consumption / 1000);
        m_Production.text = StringUtils.SafeFormat(Locale.Get("INFO_ELECTRICITY_PRODUCTION"), capacity / 1000);
    }
}
