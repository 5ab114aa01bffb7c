using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.Threading;
using ColossalFramework.UI;
using UnityEngine;

/// <summary>
/// Legend panel for the electricity view: four legend swatches plus a meter and labels comparing
/// city-wide production against consumption.
/// </summary>
public class ElectricityInfoViewPanel : InfoViewPanel
{
    UISlider m_ElectricityMeter;
    UILabel m_Consumption;
    UILabel m_Production;
    private bool m_initialized;


    protected override void Start()
    {
        base.Start();
        m_ElectricityMeter = Find<UISlider>("ElectricityMeter");
        m_Consumption = Find<UILabel>("Consumption");
        m_Production = Find<UILabel>("Production");
    }

    protected override void UpdatePanel()
    {
        // Legend colours are read once, after loading finishes; until then the method returns
        // early and nothing is drawn. Without a LoadingManager the flag is set with no colours
        // applied.
        if (!m_initialized)
        {
            if (Singleton<LoadingManager>.exists)
            {
                if (Singleton<LoadingManager>.instance.m_loadingComplete)
                {
                    var uISprite = Find<UISprite>("ColorActive");
                    var uISprite2 = Find<UISprite>("ColorInactive");
                    var uISprite3 = Find<UISprite>("ColorConnected");
                    var uISprite4 = Find<UISprite>("ColorDisconnected");
                    if (Singleton<InfoManager>.exists)
                    {
                        var infoManager = Singleton<InfoManager>.instance;
                        uISprite.color = infoManager.m_properties.m_modeProperties[(int)InfoManager.InfoMode.Electricity].m_activeColor;
                        uISprite2.color = infoManager.m_properties.m_modeProperties[(int)InfoManager.InfoMode.Electricity].m_inactiveColor;
                        uISprite3.color = infoManager.m_properties.m_modeProperties[(int)InfoManager.InfoMode.Electricity].m_targetColor;
                        uISprite4.color = infoManager.m_properties.m_modeProperties[(int)InfoManager.InfoMode.Electricity].m_negativeColor;
                    }
                }
                else return;
            }
            m_initialized = true;
        }

        var num = 0;
        var num2 = 0;
        if (Singleton<DistrictManager>.exists)
        {
            // District 0 in the buffer is the one read for city-wide totals here.
            num = Singleton<DistrictManager>.instance.m_districts.m_buffer[0].GetElectricityCapacity();
            num2 = Singleton<DistrictManager>.instance.m_districts.m_buffer[0].GetElectricityConsumption();
        }
        // GetPercentage gets capacity first and consumption second; swapping them changes what the
        // meter shows.
        m_ElectricityMeter.value = GetPercentage(num, num2);
        // Integer division drops the remainder, so 12,999 shows as 12 and anything under 1000
        // shows as 0.
        m_Consumption.text = StringUtils.SafeFormat(Locale.Get("INFO_ELECTRICITY_CONSUMPTION"), num2 / 1000);
        m_Production.text = StringUtils.SafeFormat(Locale.Get("INFO_ELECTRICITY_PRODUCTION"), num / 1000);
    }
}
