/*
 * Shows the disaster detection legend. One-time setup colors the swatches and a three-color
 * gradient from the DisasterDetection mode colors and the neutral color. A locale-changed
 * subscription, active only while the panel is enabled, keeps the title label translated. No live
 * values are read.
 */
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.UI;

public class DisasterDetectionInfoViewPanel : InfoViewPanel
{
	protected override void Start()
	{
		base.Start();
		this.m_CoverageGradient = base.Find<UITextureSprite>("Gradient");
		this.m_label = base.Find<UILabel>("Label");
	}

	private void OnEnable()
	{
		LocaleManager.eventLocaleChanged += this.OnLocaleChanged;
	}

	private void OnDisable()
	{
		LocaleManager.eventLocaleChanged -= this.OnLocaleChanged;
	}

	private void OnLocaleChanged()
	{
		this.m_label.text = Locale.Get("INFOVIEWS", "DisasterDetection");
	}

	protected override void UpdatePanel()
	{
		if (!this.m_initialized && Singleton<LoadingManager>.exists)
		{
			if (Singleton<LoadingManager>.instance.m_loadingComplete)
			{
				UISprite colorActive = base.Find<UISprite>("ColorActive");
				UISprite colorInactive = base.Find<UISprite>("ColorInactive");
				if (Singleton<InfoManager>.exists)
				{
					colorActive.color = Singleton<InfoManager>.instance.m_properties.m_modeProperties[(int)InfoManager.InfoMode.DisasterDetection].m_activeColor;
					colorInactive.color = Singleton<InfoManager>.instance.m_properties.m_modeProperties[(int)InfoManager.InfoMode.DisasterDetection].m_inactiveColor;
					// The gradient runs from the neutral color through activeColorB to the target
					// color. The step, scalar and offset floats are shader parameters and are set
					// only here.
					this.m_CoverageGradient.renderMaterial.SetColor("_ColorA", Singleton<InfoManager>.instance.m_properties.m_neutralColor);
					this.m_CoverageGradient.renderMaterial.SetColor("_ColorB", Singleton<InfoManager>.instance.m_properties.m_modeProperties[(int)InfoManager.InfoMode.DisasterDetection].m_activeColorB);
					this.m_CoverageGradient.renderMaterial.SetColor("_ColorC", Singleton<InfoManager>.instance.m_properties.m_modeProperties[(int)InfoManager.InfoMode.DisasterDetection].m_targetColor);
					this.m_CoverageGradient.renderMaterial.SetFloat("_Step", 1f / 4.5f);
					this.m_CoverageGradient.renderMaterial.SetFloat("_Scalar", 1.1f);
					this.m_CoverageGradient.renderMaterial.SetFloat("_Offset", 0f);
				}
			}
			// Runs whether or not the colors were set. It marks the panel initialized even when
			// loading is unfinished or InfoManager is missing, so the coloring is not tried again.
			this.OnLocaleChanged();
			this.m_initialized = true;
		}
	}

	private UITextureSprite m_CoverageGradient;

	private UILabel m_label;

	private bool m_initialized;
}
