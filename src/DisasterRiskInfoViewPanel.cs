/*
 * Sets up the disaster hazard legend once loading is complete. The active, inactive and evacuated
 * swatches take the DisasterHazard mode colors. The gradient runs from the neutral color to the
 * target color, with fixed shader step, scalar and offset values. No live data is read.
 */
using ColossalFramework;
using ColossalFramework.UI;

public class DisasterRiskInfoViewPanel : InfoViewPanel
{
	protected override void Start()
	{
		base.Start();
		this.m_Gradient = base.Find<UITextureSprite>("Gradient");
	}

	protected override void UpdatePanel()
	{
		if (!this.m_initialized)
		{
			if (Singleton<LoadingManager>.exists)
			{
				// Returning keeps m_initialized false, so setup is tried again on each update
				// until loading ends.
				if (!Singleton<LoadingManager>.instance.m_loadingComplete)
				{
					return;
				}
				UISprite colorActive = base.Find<UISprite>("ColorActive");
				UISprite colorInactive = base.Find<UISprite>("ColorInactive");
				UISprite colorEvacuated = base.Find<UISprite>("ColorEvacuated");
				if (Singleton<InfoManager>.exists)
				{
					colorActive.color = Singleton<InfoManager>.instance.m_properties.m_modeProperties[(int)InfoManager.InfoMode.DisasterHazard].m_activeColor;
					colorInactive.color = Singleton<InfoManager>.instance.m_properties.m_modeProperties[(int)InfoManager.InfoMode.DisasterHazard].m_inactiveColor;
					// The evacuated swatch reuses the mode's negative color.
					colorEvacuated.color = Singleton<InfoManager>.instance.m_properties.m_modeProperties[(int)InfoManager.InfoMode.DisasterHazard].m_negativeColor;
					this.m_Gradient.renderMaterial.SetColor("_ColorB", Singleton<InfoManager>.instance.m_properties.m_modeProperties[(int)InfoManager.InfoMode.DisasterHazard].m_targetColor);
					this.m_Gradient.renderMaterial.SetColor("_ColorA", Singleton<InfoManager>.instance.m_properties.m_neutralColor);
					this.m_Gradient.renderMaterial.SetFloat("_Step", 1f / 6f);
					this.m_Gradient.renderMaterial.SetFloat("_Scalar", 1.2f);
					this.m_Gradient.renderMaterial.SetFloat("_Offset", 0f);
				}
			}
			// Also reached when there is no LoadingManager, and then the coloring is skipped for
			// good.
			this.m_initialized = true;
		}
	}

	private UITextureSprite m_Gradient;

	private bool m_initialized;
}
