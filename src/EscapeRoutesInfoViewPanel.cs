/*
 * Runs the escape routes info view, which needs only one-time setup. After loading completes, it
 * colors three legend sprites from the escape routes mode properties, sets the coverage gradient
 * from the coverage manager's bad and good colors, and fills the title label. While the component
 * is enabled, it listens for locale changes so the label follows the current language.
 */
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.Plugins;
using ColossalFramework.PlatformServices;
using ColossalFramework.IO;
using ColossalFramework.UI;
using UnityEngine;

public class EscapeRoutesInfoViewPanel : InfoViewPanel
{
    private UITextureSprite m_CoverageGradient;
    private UILabel m_label;
    private bool m_initialized;


    protected override void Start()
    {
        base.Start();
        m_CoverageGradient = base.Find<UITextureSprite>("CoverageGradient");
        m_label = base.Find<UILabel>("Label");
    }

    private void OnEnable()
    {
        // The subscription lasts only while the component is enabled. The removal in OnDisable
        // works because a new delegate with the same target and method compares equal to the one
        // added here.
        LocaleManager.eventLocaleChanged += new LocaleManager.LocaleChangedHandler(OnLocaleChanged);
    }

    private void OnDisable()
    {
        LocaleManager.eventLocaleChanged -= new LocaleManager.LocaleChangedHandler(OnLocaleChanged);
    }


    private void OnLocaleChanged()
    {
        m_label.text = Locale.Get("INFOVIEWS", "EscapeRoutes");
    }

    /// <summary>
    /// Does nothing after the first successful run. While loading is incomplete, it returns and
    /// retries on the next update.
    /// </summary>
    protected override void UpdatePanel()
    {
        if (!m_initialized)
        {
            if (Singleton<LoadingManager>.exists)
            {
                if (Singleton<LoadingManager>.instance.m_loadingComplete)
                {
                    var activeColourSprite = Find<UISprite>("ColorActive");
                    var inActiveColourSprite = Find<UISprite>("ColorInactive");
                    var evacuatedColour = Find<UISprite>("ColorEvacuated");
                    if (InfoManager.exists)
                    {
                        var infoManager = Singleton<InfoManager>.instance;
                        activeColourSprite.color = infoManager.m_properties.m_modeProperties[(int)InfoManager.InfoMode.EscapeRoutes].m_activeColor;
                        inActiveColourSprite.color = infoManager.m_properties.m_modeProperties[(int)InfoManager.InfoMode.EscapeRoutes].m_inactiveColor;
                        evacuatedColour.color = infoManager.m_properties.m_modeProperties[(int)InfoManager.InfoMode.EscapeRoutes].m_negativeColor;
                    }
                    // The gradient goes from bad coverage at _ColorA to good coverage at _ColorB,
                    // and it is left unset when no CoverageManager exists.
                    if (CoverageManager.exists)
                    {
                        var covManager = Singleton<CoverageManager>.instance;
                        m_CoverageGradient.renderMaterial.SetColor("_ColorA", covManager.m_properties.m_badCoverage);
                        m_CoverageGradient.renderMaterial.SetColor("_ColorB", covManager.m_properties.m_goodCoverage);
                    }
                }
                else return;
            }
            // Called here so the label is filled even if the locale never changes while the panel
            // is enabled.
            OnLocaleChanged();
            m_initialized = true;
        }
    }
}
