/*
 * Shows a crime info view. Once loading has finished, it colors the legend swatches and three
 * gradients from the crime-rate and coverage settings. After that, on every update it reads the
 * district at index 0 to fill a jail-occupancy meter, prisoner and capacity labels, and a
 * crime-rate meter. Start caches these controls, and UpdatePanel uses the cached references.
 */
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.UI;

public class CrimeInfoViewPanel : InfoViewPanel
{
	protected override void Start()
	{
		base.Start();
		this.m_SafetyMeter = base.Find<UISlider>("SafetyMeter");
		this.m_SafetyLabel = base.Find<UILabel>("SafetyLabel");
		this.m_JailMeter = base.Find<UISlider>("JailMeter");
		this.m_Prisoners = base.Find<UILabel>("Prisoners");
		this.m_JailCapacity = base.Find<UILabel>("JailCapacity");
	}

	protected override void UpdatePanel()
	{
		// One-time setup. While loading is still running it returns before any data is read, and
		// it tries again on the next update. With no LoadingManager at all, it marks itself
		// initialized without coloring anything.
		if (!this.m_initialized)
		{
			if (Singleton<LoadingManager>.exists)
			{
				if (!Singleton<LoadingManager>.instance.m_loadingComplete)
				{
					return;
				}
				UISprite colorActive = base.Find<UISprite>("ColorActive");
				UISprite colorInactive = base.Find<UISprite>("ColorInactive");
				UITextureSprite rateGradient = base.Find<UITextureSprite>("RateGradient");
				UITextureSprite coverageGradient = base.Find<UITextureSprite>("CoverageGradient");
				UITextureSprite safetyGradient = base.Find<UITextureSprite>("SafetyGradient");
				if (Singleton<InfoManager>.exists)
				{
					colorActive.color = Singleton<InfoManager>.instance.m_properties.m_modeProperties[(int)InfoManager.InfoMode.CrimeRate].m_activeColor;
					colorInactive.color = Singleton<InfoManager>.instance.m_properties.m_modeProperties[(int)InfoManager.InfoMode.CrimeRate].m_inactiveColor;
					rateGradient.renderMaterial.SetColor("_ColorA", Singleton<InfoManager>.instance.m_properties.m_modeProperties[(int)InfoManager.InfoMode.CrimeRate].m_targetColor);
					rateGradient.renderMaterial.SetColor("_ColorB", Singleton<InfoManager>.instance.m_properties.m_modeProperties[(int)InfoManager.InfoMode.CrimeRate].m_negativeColor);
					// Copies the rate gradient's material after its two colors are set, so the
					// safety gradient shows the same colors. Moving this above the SetColor calls
					// would copy the old values.
					safetyGradient.renderMaterial.CopyPropertiesFromMaterial(rateGradient.renderMaterial);
				}
				if (Singleton<CoverageManager>.exists)
				{
					coverageGradient.renderMaterial.SetColor("_ColorA", Singleton<CoverageManager>.instance.m_properties.m_badCoverage);
					coverageGradient.renderMaterial.SetColor("_ColorB", Singleton<CoverageManager>.instance.m_properties.m_goodCoverage);
				}
			}
			this.m_initialized = true;
		}
		int crimeCapacity = 0;
		int criminalAmount = 0;
		int extraCriminals = 0;
		if (Singleton<DistrictManager>.exists)
		{
			crimeCapacity = Singleton<DistrictManager>.instance.m_districts.m_buffer[0].GetCriminalCapacity();
			criminalAmount = Singleton<DistrictManager>.instance.m_districts.m_buffer[0].GetCriminalAmount();
			extraCriminals = Singleton<DistrictManager>.instance.m_districts.m_buffer[0].GetExtraCriminals();
		}
		// Occupancy counts extra criminals on top of the ones held, while the prisoner label below
		// shows only criminalAmount.
		this.m_JailMeter.value = CrimeInfoViewPanel.GetPercentage(crimeCapacity, criminalAmount + extraCriminals);
		this.m_Prisoners.text = StringUtils.SafeFormat(Locale.Get("INFO_CRIME_PRISONERS"), new object[]
		{
			criminalAmount
		});
		this.m_JailCapacity.text = StringUtils.SafeFormat(Locale.Get("INFO_CRIME_JAILCAPACITY"), new object[]
		{
			crimeCapacity
		});
		int crimeRate = 0;
		if (Singleton<DistrictManager>.exists)
		{
			crimeRate = Singleton<DistrictManager>.instance.m_districts.m_buffer[0].m_finalCrimeRate;
		}
		// The raw crime rate gets a percent sign and goes straight into the safety slider. For
		// example, 12 gives the text suffix " - 12%" and a slider value of 12.
		this.m_SafetyLabel.text = Locale.Get("INFO_CRIMERATE_METER") + " - " + crimeRate + "%";
		this.m_SafetyMeter.value = crimeRate;
	}

	private UISlider m_SafetyMeter;

	private UILabel m_SafetyLabel;

	private UISlider m_JailMeter;

	private UILabel m_Prisoners;

	private UILabel m_JailCapacity;

	/// <summary>
	/// Set once the one-time coloring above has run or been skipped.
	/// </summary>
	private bool m_initialized;
}
