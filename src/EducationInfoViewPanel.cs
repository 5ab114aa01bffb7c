/*
 * Drives the education info view. Start caches the tabs and stat controls, and hooks the tabstrip
 * so that picking a tab switches the info sub-mode. UpdatePanel colors the swatches, gradients,
 * the education pie chart and its legend once loading is complete. Then, on every update, it syncs
 * the selected tab to InfoManager.NextSubMode and fills the chart and the elementary, high school,
 * university, campus and library figures from the district at index 0. GetValue turns counts into
 * a clamped whole percent, and GetPercentageV turns them into a raw fraction.
 */
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.UI;
using UnityEngine;

public class EducationInfoViewPanel : InfoViewPanel
{
	protected override void Start()
	{
		base.Start();
		this.m_grad = base.Find<UILabel>("Grad");
		this.m_building = base.Find<UILabel>("Building");
		this.m_university = base.Find<UIButton>("University");
		this.m_library = base.Find<UIButton>("Library");
		this.m_high = base.Find<UIButton>("High");
		this.m_elementary = base.Find<UIButton>("Elementary");
		this.m_campus = base.Find<UIButton>("Campus");
		// Tab indices are cast straight to SubInfoMode, so the tab order must match that enum.
		// Clicking a tab other than the pending sub-mode sets ToolBase.OverrideInfoMode before the
		// switch. The switch keeps NextMode as the main mode and changes only the sub-mode.
		this.m_Tabstrip.eventSelectedIndexChanged += delegate(UIComponent sender, int index)
		{
			if (Singleton<InfoManager>.exists)
			{
				if (index != (int)Singleton<InfoManager>.instance.NextSubMode)
				{
					ToolBase.OverrideInfoMode = true;
				}
				Singleton<InfoManager>.instance.SetCurrentMode(Singleton<InfoManager>.instance.NextMode, (InfoManager.SubInfoMode)index);
			}
			// The heading switches to library availability only on the library tab. The building
			// label looks up INFO_EDUCATION_BUILDING with the tab index as its variant.
			this.m_grad.text = (index != (int)InfoManager.SubInfoMode.LibraryEducation) ? Locale.Get("INFO_EDUCATION_GRADUATED") : Locale.Get("INFO_EDUCATION_LIBRARYAVAILABILITY");
			this.m_building.text = Locale.Get("INFO_EDUCATION_BUILDING", index);
		};
		this.m_ElementaryGraduated = base.Find<UILabel>("ElementaryGraduated");
		this.m_ElementaryEligible = base.Find<UILabel>("ElementaryEligible");
		this.m_ElementaryCapacity = base.Find<UILabel>("ElementaryCapacity");
		this.m_ElementaryMeter = base.Find<UISlider>("ElementaryMeter");
		this.m_HighGraduated = base.Find<UILabel>("HighGraduated");
		this.m_HighEligible = base.Find<UILabel>("HighEligible");
		this.m_HighCapacity = base.Find<UILabel>("HighCapacity");
		this.m_HighMeter = base.Find<UISlider>("HighMeter");
		this.m_UnivGraduated = base.Find<UILabel>("UnivGraduated");
		this.m_UnivEligible = base.Find<UILabel>("UnivEligible");
		this.m_UnivCapacity = base.Find<UILabel>("UnivCapacity");
		this.m_UnivMeter = base.Find<UISlider>("UnivMeter");
		this.m_CampusGraduated = base.Find<UILabel>("CampusGraduated");
		this.m_CampusEligible = base.Find<UILabel>("CampusEligible");
		this.m_CampusCapacity = base.Find<UILabel>("CampusCapacity");
		this.m_CampusMeter = base.Find<UISlider>("CampusMeter");
		// The library visitor label is the control named LibraryEligible.
		this.m_LibraryVisitors = base.Find<UILabel>("LibraryEligible");
		this.m_LibraryCapacity = base.Find<UILabel>("LibraryCapacity");
		this.m_LibraryMeter = base.Find<UISlider>("LibraryMeter");
		this.m_grad.text = Locale.Get("INFO_EDUCATION_GRADUATED");
		// Campus starts hidden, and the four other tabs get equal fixed widths.
		// SetTabUnlockedState, called on every update at the end of UpdatePanel, is later applied
		// to the campus and library tabs.
		this.m_campus.isVisible = false;
		this.m_library.width = this.m_university.width = this.m_high.width = this.m_elementary.width = 162.5f;
	}

	/// <summary>
	/// Rounds value/total to a whole percent and clamps it to 0..100. For example, 1 of 3 gives
	/// 33.33, which rounds to 33.
	/// </summary>
	private static int GetValue(int value, int total)
	{
		float ratio = (float)value / (float)total;
		return Mathf.Clamp(Mathf.RoundToInt(ratio * 100f), 0, 100);
	}

	/// <summary>
	/// Returns a raw fraction with no rounding or clamping, used for the pie chart slices. With
	/// value 0 and total 0, the float division gives NaN instead of throwing.
	/// </summary>
	private static float GetPercentageV(int value, int total)
	{
		return (float)value / (float)total;
	}

	/// <summary>
	/// Makes the same heading choice as the tab handler, based on the currently selected tab index.
	/// </summary>
	private void OnLocaleChanged()
	{
		if (this.m_Tabstrip.selectedIndex == (int)InfoManager.SubInfoMode.LibraryEducation)
		{
			this.m_grad.text = Locale.Get("INFO_EDUCATION_LIBRARYAVAILABILITY");
		}
		else
		{
			this.m_grad.text = Locale.Get("INFO_EDUCATION_GRADUATED");
		}
	}

	protected override void UpdatePanel()
	{
		// One-time setup. It returns, and tries again on each update, while loading is unfinished.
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
				if (Singleton<InfoManager>.exists)
				{
					colorActive.color = Singleton<InfoManager>.instance.m_properties.m_modeProperties[(int)InfoManager.InfoMode.Education].m_activeColor;
					colorInactive.color = Singleton<InfoManager>.instance.m_properties.m_modeProperties[(int)InfoManager.InfoMode.Education].m_inactiveColor;
					rateGradient.renderMaterial.SetColor("_ColorA", Singleton<InfoManager>.instance.m_properties.m_modeProperties[(int)InfoManager.InfoMode.Education].m_negativeColor);
					rateGradient.renderMaterial.SetColor("_ColorB", Singleton<InfoManager>.instance.m_properties.m_modeProperties[(int)InfoManager.InfoMode.Education].m_targetColor);
				}
				if (Singleton<CoverageManager>.exists)
				{
					coverageGradient.renderMaterial.SetColor("_ColorA", Singleton<CoverageManager>.instance.m_properties.m_badCoverage);
					coverageGradient.renderMaterial.SetColor("_ColorB", Singleton<CoverageManager>.instance.m_properties.m_goodCoverage);
				}
				// Each of the four slices gets the same inner and outer color from the public
				// color fields. The legend labels below are tinted to match, so slice i and its
				// legend share a color: 0 uneducated, 1 educated, 2 well educated, 3 highly
				// educated.
				this.m_EducationChart = base.Find<UIRadialChart>("EducationChart");
				UIRadialChart.SliceSettings uneducatedSlice = this.m_EducationChart.GetSlice(0);
				Color32 outterColor = this.m_UneducatedColor;
				this.m_EducationChart.GetSlice(0).outterColor = outterColor;
				uneducatedSlice.innerColor = outterColor;
				UIRadialChart.SliceSettings educatedSlice = this.m_EducationChart.GetSlice(1);
				outterColor = this.m_EducatedColor;
				this.m_EducationChart.GetSlice(1).outterColor = outterColor;
				educatedSlice.innerColor = outterColor;
				UIRadialChart.SliceSettings wellEducatedSlice = this.m_EducationChart.GetSlice(2);
				outterColor = this.m_WellEducatedColor;
				this.m_EducationChart.GetSlice(2).outterColor = outterColor;
				wellEducatedSlice.innerColor = outterColor;
				UIRadialChart.SliceSettings highlyEducatedSlice = this.m_EducationChart.GetSlice(3);
				outterColor = this.m_HighlyEducatedColor;
				this.m_EducationChart.GetSlice(3).outterColor = outterColor;
				highlyEducatedSlice.innerColor = outterColor;
				this.m_UneducatedLegend = base.Find<UILabel>("UneducatedAmount");
				this.m_EducatedLegend = base.Find<UILabel>("EducatedAmount");
				this.m_WellEducatedLegend = base.Find<UILabel>("WellEducatedAmount");
				this.m_HighlyEducatedLegend = base.Find<UILabel>("HighlyEducatedAmount");
				this.m_UneducatedLegend.color = this.m_UneducatedColor;
				this.m_EducatedLegend.color = this.m_EducatedColor;
				this.m_WellEducatedLegend.color = this.m_WellEducatedColor;
				this.m_HighlyEducatedLegend.color = this.m_HighlyEducatedColor;
			}
			this.m_initialized = true;
		}
		if (Singleton<InfoManager>.exists)
		{
			// Keeps the tab in step with the pending sub-mode on every update. If this assignment
			// raises eventSelectedIndexChanged, the handler sees an index equal to NextSubMode and
			// does not set OverrideInfoMode.
			this.m_Tabstrip.selectedIndex = (int)Singleton<InfoManager>.instance.NextSubMode;
			int elementaryRate = 0;
			int elementaryCapacity = 0;
			int elementaryNeed = 0;
			int highRate = 0;
			int highCapacity = 0;
			int highNeed = 0;
			int univRate = 0;
			int campusCapacity = 0;
			int campusRate = 0;
			int univCapacity = 0;
			int univNeed = 0;
			int campusNeed = 0;
			int libraryCapacity = 0;
			int libraryVisitors = 0;
			// Without a DistrictManager, all counters stay 0 and the labels and meters below show
			// zeros. The chart and legends are left untouched.
			if (Singleton<DistrictManager>.exists)
			{
				District district = Singleton<DistrictManager>.instance.m_districts.m_buffer[0];
				int uneducated = (int)district.m_educated0Data.m_finalCount;
				int educated = (int)district.m_educated1Data.m_finalCount;
				int wellEducated = (int)district.m_educated2Data.m_finalCount;
				int highlyEducated = (int)district.m_educated3Data.m_finalCount;
				int total = uneducated + educated + wellEducated + highlyEducated;
				int uneducatedPercent = EducationInfoViewPanel.GetValue(uneducated, total);
				int educatedPercent = EducationInfoViewPanel.GetValue(educated, total);
				int wellEducatedPercent = EducationInfoViewPanel.GetValue(wellEducated, total);
				int highlyEducatedPercent = EducationInfoViewPanel.GetValue(highlyEducated, total);
				int percentSum = uneducatedPercent + educatedPercent + wellEducatedPercent + highlyEducatedPercent;
				// Rounding can make the four percents miss 100, so the difference goes into the
				// uneducated share. For example, counts 1, 1, 1, 0 give 33, 33, 33, 0 (sum 99), so
				// uneducated becomes 100 - 66 = 34. A sum of 0 is left as it is, so an empty count
				// is not shown as 100% uneducated.
				if (percentSum != 0 && percentSum != 100)
				{
					uneducatedPercent = 100 - (educatedPercent + wellEducatedPercent + highlyEducatedPercent);
				}
				// The chart gets raw fractions, while the legend texts get the corrected whole
				// percents. So a legend value can differ slightly from its slice size.
				this.m_EducationChart.SetValues(new float[]
				{
					EducationInfoViewPanel.GetPercentageV(uneducated, total),
					EducationInfoViewPanel.GetPercentageV(educated, total),
					EducationInfoViewPanel.GetPercentageV(wellEducated, total),
					EducationInfoViewPanel.GetPercentageV(highlyEducated, total)
				});
				this.m_UneducatedLegend.text = LocaleFormatter.FormatPercentage(uneducatedPercent);
				this.m_EducatedLegend.text = LocaleFormatter.FormatPercentage(educatedPercent);
				this.m_WellEducatedLegend.text = LocaleFormatter.FormatPercentage(wellEducatedPercent);
				this.m_HighlyEducatedLegend.text = LocaleFormatter.FormatPercentage(highlyEducatedPercent);
				elementaryRate = district.GetEducation1Rate();
				elementaryCapacity = district.GetEducation1Capacity();
				elementaryNeed = district.GetEducation1Need();
				highRate = district.GetEducation2Rate();
				highCapacity = district.GetEducation2Capacity();
				highNeed = district.GetEducation2Need();
				// University and campus share the level-3 rate, capacity and need, so both columns
				// show the same numbers.
				campusRate = univRate = district.GetEducation3Rate();
				univCapacity = campusCapacity = district.GetEducation3Capacity();
				campusNeed = univNeed = district.GetEducation3Need();
				libraryCapacity = district.GetLibraryCapacity();
				libraryVisitors = district.GetLibraryVisitorCount();
			}
			this.m_ElementaryGraduated.text = StringUtils.SafeFormat(Locale.Get("INFO_EDUCATION_GRADUATEPERCENT"), new object[]
			{
				elementaryRate
			});
			this.m_ElementaryEligible.text = StringUtils.SafeFormat(Locale.Get("INFO_EDUCATION_ELIGIBLE"), new object[]
			{
				elementaryNeed
			});
			this.m_ElementaryCapacity.text = StringUtils.SafeFormat(Locale.Get("INFO_EDUCATION_CAPACITY"), new object[]
			{
				elementaryCapacity
			});
			// Each school meter passes capacity first and need second to the inherited
			// GetPercentage.
			this.m_ElementaryMeter.value = InfoViewPanel.GetPercentage(elementaryCapacity, elementaryNeed);
			this.m_HighGraduated.text = StringUtils.SafeFormat(Locale.Get("INFO_EDUCATION_GRADUATEPERCENT"), new object[]
			{
				highRate
			});
			this.m_HighEligible.text = StringUtils.SafeFormat(Locale.Get("INFO_EDUCATION_ELIGIBLE"), new object[]
			{
				highNeed
			});
			this.m_HighCapacity.text = StringUtils.SafeFormat(Locale.Get("INFO_EDUCATION_CAPACITY"), new object[]
			{
				highCapacity
			});
			this.m_HighMeter.value = InfoViewPanel.GetPercentage(highCapacity, highNeed);
			this.m_UnivGraduated.text = StringUtils.SafeFormat(Locale.Get("INFO_EDUCATION_GRADUATEPERCENT"), new object[]
			{
				univRate
			});
			this.m_UnivEligible.text = StringUtils.SafeFormat(Locale.Get("INFO_EDUCATION_ELIGIBLE"), new object[]
			{
				univNeed
			});
			this.m_UnivCapacity.text = StringUtils.SafeFormat(Locale.Get("INFO_EDUCATION_CAPACITY"), new object[]
			{
				univCapacity
			});
			this.m_UnivMeter.value = InfoViewPanel.GetPercentage(univCapacity, univNeed);
			this.m_CampusGraduated.text = StringUtils.SafeFormat(Locale.Get("INFO_EDUCATION_GRADUATEPERCENT"), new object[]
			{
				campusRate
			});
			this.m_CampusEligible.text = StringUtils.SafeFormat(Locale.Get("INFO_EDUCATION_ELIGIBLE"), new object[]
			{
				campusNeed
			});
			this.m_CampusCapacity.text = StringUtils.SafeFormat(Locale.Get("INFO_EDUCATION_CAPACITY"), new object[]
			{
				campusCapacity
			});
			this.m_CampusMeter.value = InfoViewPanel.GetPercentage(campusCapacity, campusNeed);
			this.m_LibraryCapacity.text = StringUtils.SafeFormat(Locale.Get("INFO_EDUCATION_LIBRARYCAPACITY"), new object[]
			{
				libraryCapacity
			});
			this.m_LibraryVisitors.text = StringUtils.SafeFormat(Locale.Get("INFO_EDUCATION_LIBRARYVISITORS"), new object[]
			{
				libraryVisitors
			});
			// Unlike the school meters, the library meter uses GetValue. It shows visitors as a
			// whole percent of capacity, clamped to 0..100; for example, 150 visitors and 200
			// capacity give 75.
			this.m_LibraryMeter.value = EducationInfoViewPanel.GetValue(libraryVisitors, libraryCapacity);
		}
		// Runs on every update, even without InfoManager. It is keyed to the Beautification
		// service for the library tab and to PlayerEducation for the campus tab.
		base.SetTabUnlockedState(this.m_library, ItemClass.Service.Beautification);
		base.SetTabUnlockedState(this.m_campus, ItemClass.Service.PlayerEducation);
	}

	private UILabel m_grad;

	private UILabel m_building;

	private UIButton m_university;

	private UIButton m_library;

	private UIButton m_high;

	private UIButton m_elementary;

	private UIButton m_campus;

	/// <summary>
	/// Public slice colors. They are read only during the one-time setup, so changes made after
	/// that are not shown in the chart or legend.
	/// </summary>
	public Color32 m_UneducatedColor;

	public Color32 m_EducatedColor;

	public Color32 m_WellEducatedColor;

	public Color32 m_HighlyEducatedColor;

	/// <summary>
	/// Found during the one-time setup rather than in Start, so it is null until that setup runs
	/// with loading complete.
	/// </summary>
	private UIRadialChart m_EducationChart;

	private UILabel m_UneducatedLegend;

	private UILabel m_EducatedLegend;

	private UILabel m_WellEducatedLegend;

	private UILabel m_HighlyEducatedLegend;

	private UILabel m_ElementaryGraduated;

	private UILabel m_ElementaryEligible;

	private UILabel m_ElementaryCapacity;

	private UISlider m_ElementaryMeter;

	private UILabel m_HighGraduated;

	private UILabel m_HighEligible;

	private UILabel m_HighCapacity;

	private UISlider m_HighMeter;

	private UILabel m_UnivGraduated;

	private UILabel m_UnivEligible;

	private UILabel m_UnivCapacity;

	private UISlider m_UnivMeter;

	private UILabel m_CampusGraduated;

	private UILabel m_CampusEligible;

	private UILabel m_CampusCapacity;

	private UISlider m_CampusMeter;

	private UILabel m_LibraryVisitors;

	private UILabel m_LibraryCapacity;

	private UISlider m_LibraryMeter;

	private bool m_initialized;
}
