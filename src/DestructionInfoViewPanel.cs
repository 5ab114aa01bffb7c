/*
 * Shows the destruction info view's legend. Once loading is complete it colors the swatches and
 * coverage gradient from the Destruction mode settings. It keeps three labels translated through
 * the locale-changed event, which OnEnable subscribes and OnDisable unsubscribes. UpdatePanel does
 * only one-time setup and reads no live values.
 */
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.UI;

public class DestructionInfoViewPanel : InfoViewPanel
{
	protected override void Start()
	{
		base.Start();
		this.m_CoverageGradient = base.Find<UITextureSprite>("CoverageGradient");
		this.m_label = base.Find<UILabel>("Label");
		this.m_destructionLabel = base.Find<UILabel>("DestructionLabel");
		this.m_labelBuilding = base.Find<UILabel>("Building");
	}

	private void OnEnable()
	{
		LocaleManager.eventLocaleChanged += this.OnLocaleChanged;
	}

	private void OnDisable()
	{
		LocaleManager.eventLocaleChanged -= this.OnLocaleChanged;
	}

	/// <summary>
	/// Rewrites all three labels from locale keys. UpdatePanel also calls this once, so the texts
	/// are set before any language change happens.
	/// </summary>
	private void OnLocaleChanged()
	{
		this.m_label.text = Locale.Get("INFOVIEWS", "Destruction");
		this.m_destructionLabel.text = Locale.Get("INFOVIEWS", "Destruction");
		this.m_labelBuilding.text = Locale.Get("BUILDING_TITLE", "Disaster Response Unit");
	}

	protected override void UpdatePanel()
	{
		// Does nothing at all until a LoadingManager exists.
		if (!this.m_initialized && Singleton<LoadingManager>.exists)
		{
			if (Singleton<LoadingManager>.instance.m_loadingComplete)
			{
				UISprite colorActive = base.Find<UISprite>("ColorActive");
				UISprite colorInactive = base.Find<UISprite>("ColorInactive");
				if (Singleton<InfoManager>.exists)
				{
					colorActive.color = Singleton<InfoManager>.instance.m_properties.m_modeProperties[(int)InfoManager.InfoMode.Destruction].m_activeColor;
					colorInactive.color = Singleton<InfoManager>.instance.m_properties.m_modeProperties[(int)InfoManager.InfoMode.Destruction].m_inactiveColor;
					this.m_CoverageGradient.renderMaterial.SetColor("_ColorB", Singleton<InfoManager>.instance.m_properties.m_modeProperties[(int)InfoManager.InfoMode.Destruction].m_negativeColor);
					this.m_CoverageGradient.renderMaterial.SetColor("_ColorA", Singleton<InfoManager>.instance.m_properties.m_modeProperties[(int)InfoManager.InfoMode.Destruction].m_targetColor);
				}
				else
				{
					// Leaves m_initialized false, so setup is tried again on the next update, once
					// InfoManager exists.
					return;
				}
			}
			this.OnLocaleChanged();
			this.m_initialized = true;
		}
	}

	private UITextureSprite m_CoverageGradient;

	private UILabel m_label;

	private UILabel m_destructionLabel;

	private UILabel m_labelBuilding;

	private bool m_initialized;
}
