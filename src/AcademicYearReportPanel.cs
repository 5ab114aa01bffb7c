/*
 * Shows a yearly report for one or more campus areas and lets the player switch between campuses
 * and step back through earlier years. PopupPanel takes the campus park IDs, builds up to three
 * tabs and picks one. ShowReport then reads that campus's ledger entry for the chosen year and
 * fills every label, list and icon. Tab changes and the year arrows only change the selected tab
 * or m_yearIndex, then call RefreshYearSelectionArrows and ShowReport again. Start must run before
 * PopupPanel, because it finds the child controls and builds the template lists. Show and Hide
 * fade the panel in or out and queue a pause or unpause of the simulation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.Math;
using ColossalFramework.UI;
using ColossalFramework.PlatformServices;
using UnityEngine;

public class AcademicYearReportPanel : ToolsModifierControl
{
	/// <summary>
	/// Total width shared by the visible campus tabs. PopupPanel divides it by the campus count, so
	/// each tab's text gets that share of the width.
	/// </summary>
	private const int SMALL_TAB_WIDTH = 822;

	/// <summary>
	/// Fade length passed to both the Show and Hide animations.
	/// </summary>
	public float m_ShowHideTime = 0.15f;

	/// <summary>
	/// Text colours that SetChange applies to the "(+n)" and "(-n)" change labels.
	/// </summary>
	public Color32 m_positiveColor;
	public Color32 m_negativeColor;
	public Color32 m_neutralColor;

	UILabel m_labelTogaParties;
	UIPanel m_unlockedItemsContainer;
	UILabel m_sponsershipDealName;
	UIPanel m_level4Policy;
	UIPanel m_panelUnlockedBuildings;
	UILabel m_bonusTuitionFees;
	UILabel m_bonusExchangeStudents;
	UIPanel m_panelTrophies;
	UISprite m_basketball;
	UISprite m_swimming;
	UISprite m_trackAndField;
	UISprite m_baseball;
	UISprite m_football;
	UICheckBox m_stopBotheringMe;
	UILabel m_labelSelectedYear;
	UIButton m_prevYear;
	UIButton m_nextYear;
	UIPanel m_panelTogaParties;
	UILabel m_partyText2;
	UILabel m_partyText1;
	UILabel m_numberAcademicWorksChange;
	UILabel m_numberStudentCountChange;
	UILabel m_numberAttractiveness;
	UILabel m_numberStudentCount;
	UILabel m_numberAttractivenessChange;
	UILabel m_numberAcademicWorks;
	UILabel m_labelLevelLastYear;
	UILabel m_labelLevelThisYear;
	UILabel m_workDescriptionGrant;
	UILabel m_workNameGrant;
	UISprite m_workThumbnailGrant;
	UIPanel m_panelAcademicWorkGrant;
	UIPanel m_panelAcademicWorks;
	UIPanel m_academicWorksContainer;
	UITabstrip m_tabstripCampi;
	UIButton m_tab3;
	UIButton m_tab2;
	UIButton m_tab1;
	UILabel m_labelWorksCreated;

	UITemplateList<UIPanel> m_worksList;

	/// <summary>
	/// Park IDs of the campuses in the report, one per tab, in tab order. This is the caller's list
	/// itself, not a copy.
	/// </summary>
	List<byte> m_reportCampi;
	/// <summary>
	/// Which year's report is shown. 1 is the newest entry the ledger holds, and larger values go
	/// further back. ShowReport treats index + 1 as the previous year.
	/// </summary>
	int m_yearIndex;
	/// <summary>
	/// Campus whose report is on screen. It stays 0 until ShowReport first runs, and OnViewCampus
	/// does nothing while it is 0.
	/// </summary>
	byte m_currentCampusID;

	UITemplateList<UIComponent> m_UnlockedItems;

	/// <summary>
	/// Pool of localized toga-party texts. It is rebuilt for each report because picking a text
	/// removes it from the pool.
	/// </summary>
	List<string> m_togaPartyTextList;

	private OptionsGameplayPanel m_OptionsGameplayPanel;
	/// <summary>
	/// Looks up the gameplay options panel on first use and caches it. Later reads of the opt-out
	/// flag reuse that cached panel.
	/// </summary>
	private OptionsGameplayPanel optionsGameplayPanel
	{
		get
		{
			if(m_OptionsGameplayPanel == null)
			{
				OptionsMainPanel panel = UIView.library.Get<OptionsMainPanel>("OptionsPanel");
				m_OptionsGameplayPanel = panel.GetComponentInChildren<OptionsGameplayPanel>();
			}
			return m_OptionsGameplayPanel;
		}
	}

	/// <summary>
	/// Finds every child control by name and wires up the checkbox and the tabstrip. All later
	/// methods rely on these references being set.
	/// </summary>
	void Start()
	{
		m_labelTogaParties = Find<UILabel>("LabelTogaParties");
		m_unlockedItemsContainer = Find<UIPanel>("UnlockedItemsContainer");
		m_sponsershipDealName = Find<UILabel>("SponsershipDealName");
		m_level4Policy = Find<UIPanel>("Level4Policy");
		m_panelUnlockedBuildings = Find<UIPanel>("PanelUnlockedBuildings");
		m_bonusTuitionFees = Find<UILabel>("BonusTuitionFees");
		m_bonusExchangeStudents = Find<UILabel>("BonusExchangeStudents");
		m_panelTrophies = Find<UIPanel>("PanelTrophies");
		m_basketball = Find<UISprite>("Basketball");
		m_swimming = Find<UISprite>("Swimming");
		m_trackAndField = Find<UISprite>("TrackAndField");
		m_baseball = Find<UISprite>("Baseball");
		m_football = Find<UISprite>("Football");
		m_stopBotheringMe = Find<UICheckBox>("StopBotheringMe");
		m_labelSelectedYear = Find<UILabel>("LabelSelectedYear");
		m_prevYear = Find<UIButton>("PrevYear");
		m_nextYear = Find<UIButton>("NextYear");
		m_panelTogaParties = Find<UIPanel>("PanelTogaParties");
		m_partyText2 = Find<UILabel>("PartyText2");
		m_partyText1 = Find<UILabel>("PartyText1");
		m_numberAcademicWorksChange = Find<UILabel>("NumberAcademicWorksChange");
		m_numberStudentCountChange = Find<UILabel>("NumberStudentCountChange");
		m_numberAttractiveness = Find<UILabel>("NumberAttractiveness");
		m_numberStudentCount = Find<UILabel>("NumberStudentCount");
		m_numberAttractivenessChange = Find<UILabel>("NumberAttractivenessChange");
		m_numberAcademicWorks = Find<UILabel>("NumberAcademicWorks");
		m_labelLevelLastYear = Find<UILabel>("LabelLevelLastYear");
		m_labelLevelThisYear = Find<UILabel>("LabelLeveThisYear");
		m_workDescriptionGrant = Find<UILabel>("WorkDescriptionGrant");
		m_workNameGrant = Find<UILabel>("WorkNameGrant");
		m_workThumbnailGrant = Find<UISprite>("WorkThumbnailGrant");
		m_panelAcademicWorkGrant = Find<UIPanel>("PanelAcademicWorkGrant");
		m_panelAcademicWorks = Find<UIPanel>("PanelAcademicWorks");
		m_academicWorksContainer = Find<UIPanel>("AcademicWorksContainer");
		m_tabstripCampi = Find<UITabstrip>("TabstripCampi");		
		m_tab3 = Find<UIButton>("Tab3");
		m_tab2 = Find<UIButton>("Tab2");
		m_tab1 = Find<UIButton>("Tab1");
		m_labelWorksCreated = Find<UILabel>("LabelWorksCreated");

		m_stopBotheringMe.eventCheckChanged += OnCheckChanged;
		m_worksList = new UITemplateList<UIPanel>(m_academicWorksContainer, "AcademicWorkTemplateReportVersion");
		m_tabstripCampi.eventSelectedIndexChanged += OnTabChanged;
		m_UnlockedItems = new UITemplateList<UIComponent>(Find<UIPanel>("UnlockedItemsContainer"), "UnlockedCampusAreaItemTemplate");
		m_togaPartyTextList = new List<string>();
	}

	private void OnTabChanged(UIComponent component, int value)
	{
		// Another campus may have fewer years of data. The year index is therefore clamped to that
		// campus's oldest readable year. The floor of 1 is applied last, so a campus with no
		// readable year still shows year 1.
		if(component.isVisible && (value >= 0 && value < m_reportCampi.Count))
		{
			int maxIndex = GetOldestAvailableReportIndex();
			if(m_yearIndex > maxIndex){
				m_yearIndex = maxIndex;
			}

			if(m_yearIndex < 1)
			{
				m_yearIndex = 1;
			}

			RefreshYearSelectionArrows();
			ShowReport();
		}
	}

	private void OnCheckChanged(UIComponent component, bool value)
	{
		// Writes the opt-out choice straight into the gameplay options. The next automatic
		// PopupPanel call then returns at once.
		optionsGameplayPanel.hideCampusAreaYearReport = value;
	}

	public void PopupPanel(List<byte> activeCampi, byte parkID, bool wasTriggeredByButton)
	{
		// A report the player asked for through the button always opens. An automatic report is
		// skipped when the player has opted out.
		if(!wasTriggeredByButton && optionsGameplayPanel.hideCampusAreaYearReport)
		{
			return;
		}

		// Automatic pop-ups pause the simulation when the panel opens. The pause is queued as a
		// simulation action rather than set from the UI thread.
		if(!wasTriggeredByButton && activeCampi.Count > 0)
		{
			Singleton<SimulationManager>.instance.AddAction(()=>{Singleton<SimulationManager>.instance.SimulationPaused = true;});
		}

		m_stopBotheringMe.isChecked = optionsGameplayPanel.hideCampusAreaYearReport;

		// An empty campus list leaves the panel untouched and does not show it. Only the first
		// three campuses get a tab.
		if(activeCampi.Count > 0)
		{
			m_reportCampi = activeCampi;
			m_yearIndex = 1;
			m_tab1.text = Singleton<DistrictManager>.instance.GetParkName(m_reportCampi[0]);
			// Example: two campuses give 822 / 2 = 411 for each tab. Three campuses give 274.
			// Longer names are cut to fit and end in "...".
			int peekWidth = SMALL_TAB_WIDTH / m_reportCampi.Count;
			HelperUtils.EnsureStringComponentWidth(m_tab1, peekWidth, "...", true);

			m_tab2.isVisible = m_reportCampi.Count > 1;
			m_tab3.isVisible = m_reportCampi.Count > 2;

			if(m_reportCampi.Count > 1)
			{
				m_tab2.text = Singleton<DistrictManager>.instance.GetParkName(m_reportCampi[1]);
				HelperUtils.EnsureStringComponentWidth(m_tab2, peekWidth, "...", true);
			}
			
			if(m_reportCampi.Count > 2)
			{
				m_tab3.text = Singleton<DistrictManager>.instance.GetParkName(m_reportCampi[2]);
				HelperUtils.EnsureStringComponentWidth(m_tab3, peekWidth, "...", true);
			}



			// A parkID of 0 means no campus was asked for, so the first tab is selected. Otherwise
			// the tab holding that campus is selected.
			if(parkID == 0)
			{
				m_tabstripCampi.selectedIndex = 0;
				parkID = m_reportCampi[0];
			}
			else
			{
				m_tabstripCampi.selectedIndex = m_reportCampi.IndexOf(parkID);
			}

			RefreshYearSelectionArrows();
			ShowReport();
			Show();
		}
	}

	/// <summary>
	/// Next moves toward newer reports by lowering the index. OnPrevYear raises it to go further
	/// back.
	/// </summary>
	public void OnNextYear()
	{
		m_yearIndex--;
		ShowReport();
		RefreshYearSelectionArrows();
	}

	public void OnPrevYear()
	{
		m_yearIndex++;
		ShowReport();
		RefreshYearSelectionArrows();
	}

	/// <summary>
	/// Next is disabled at year 1. Prev is disabled once the oldest readable year is reached.
	/// </summary>
	private void RefreshYearSelectionArrows()
	{
		// Disables Next at year 1 and Prev at the oldest readable year, then labels the year. The
		// label text is the AcademicYear enum name of the index, passed into the localized
		// "PREVIOUSYEAR" string.
		if(m_yearIndex <= 1)
		{
			m_nextYear.isEnabled = false;
		}
		else
		{
			m_nextYear.isEnabled = true;
		}

		if(m_yearIndex >= GetOldestAvailableReportIndex())
		{
			m_prevYear.isEnabled = false;
		}
		else
		{
			m_prevYear.isEnabled = true;
		}

		string monthYear = ((DistrictPark.AcademicYear)m_yearIndex).ToString();
		m_labelSelectedYear.text = Locale.Get("PREVIOUSYEAR", monthYear);
	}

	/// <summary>
	/// Scans years 1 to 8 and stops at the first one whose reputation level reads 0, taken as "no
	/// report". Example: years 1 and 2 have data and year 3 reads 0, so the result is 2. If year 1
	/// already reads 0 the result is 0. If all eight have data the result is 8.
	/// </summary>
	private int GetOldestAvailableReportIndex()
	{
		for(int year = 1; year <= 8; year++)
		{
			if(Singleton<DistrictManager>.instance.m_parks.m_buffer[m_reportCampi[m_tabstripCampi.selectedIndex]].m_ledger.ReadYearData((DistrictPark.AcademicYear)year).m_reputationLevel == 0)
			{
				return year - 1;
			}
		}
		return 8;
	}

	/// <summary>
	/// Formats the year-over-year difference. Example: 12 this year and 9 last year gives "(+3)" in
	/// the positive colour. 5 and 5 gives "(+0)" in the neutral colour. 4 and 7 gives "(-3)" in the
	/// negative colour.
	/// </summary>
	private void SetChange(UILabel label, int numberThisYear, int numberLastYear)
	{
		int change = numberThisYear - numberLastYear;

		if(change >= 0)
		{
			label.textColor = change > 0 ? m_positiveColor : m_neutralColor;
			label.text = "(+" + change.ToString() + ")";
		}
		else if(change < 0)
		{
			label.textColor = m_negativeColor;
			label.text = "(" + change.ToString() + ")";
		}
	}

	private void ShowReport()
	{
		// Reads the campus from the selected tab each time, so tab changes and year changes share
		// this one path.
		m_currentCampusID = m_reportCampi[m_tabstripCampi.selectedIndex];
		
		DistrictYearReportData retrievedReport = Singleton<DistrictManager>.instance.m_parks.m_buffer[m_currentCampusID].m_ledger.ReadYearData((DistrictPark.AcademicYear)m_yearIndex);
		// The previous year is read only while index + 1 stays below 10. Otherwise the freshly
		// constructed report stands in for it. Its reputation level decides hasPreviousYear.
		DistrictYearReportData lastYearsReport = new DistrictYearReportData();
		if(m_yearIndex + 1 < 10)
		{
			lastYearsReport = Singleton<DistrictManager>.instance.m_parks.m_buffer[m_currentCampusID].m_ledger.ReadYearData((DistrictPark.AcademicYear)(m_yearIndex + 1));
		}
		
		bool hasPreviousYear = lastYearsReport.m_reputationLevel != 0;
		
		m_labelLevelThisYear.text = Locale.Get("CAMPUSLEVEL", ((DistrictPark.ParkLevel)retrievedReport.m_reputationLevel).ToString());
		
		// With no previous report, the "last year" line shows Level1 instead of reading a level
		// from an empty entry.
		m_labelLevelLastYear.text = hasPreviousYear ? StringUtils.SafeFormat(Locale.Get("YEARREPORT_LEVELLASTYEAR"), Locale.Get("CAMPUSLEVEL", ((DistrictPark.ParkLevel)lastYearsReport.m_reputationLevel).ToString())) : StringUtils.SafeFormat(Locale.Get("YEARREPORT_LEVELLASTYEAR"),Locale.Get("CAMPUSLEVEL", ((DistrictPark.ParkLevel.Level1).ToString())));

		int thisYearsWorks = retrievedReport.m_totalWorks;
		m_numberAcademicWorks.text = thisYearsWorks.ToString();
		int lastYearsWorks = lastYearsReport.m_totalWorks;
		SetChange(m_numberAcademicWorksChange,thisYearsWorks,lastYearsWorks);

		m_numberAttractiveness.text = retrievedReport.m_campusAttractiveness.ToString();
		SetChange(m_numberAttractivenessChange,retrievedReport.m_campusAttractiveness,lastYearsReport.m_campusAttractiveness);		

		m_numberStudentCount.text = retrievedReport.m_studentCount.ToString();
		SetChange(m_numberStudentCountChange,retrievedReport.m_studentCount,lastYearsReport.m_studentCount);

		// The campus level indexes the level table for tuition per student and exchange-student
		// attractiveness. The attractiveness value is scaled by 0.01 so that the "P0" percent
		// format shows the raw number as a whole percentage.
		byte level = retrievedReport.m_reputationLevel;
		uint tuition = Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusLevelInfo[level].m_tuitionMoneyPerStudent;
		float exchangeBonus = Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusLevelInfo[level].m_exchangeStudentAttractiveness*0.01f;
		m_bonusTuitionFees.text = LocaleFormatter.FormatGeneric("YEARREPORT_TUITIONBONUS", tuition.ToString(Settings.moneyFormatNoCents, LocaleManager.cultureInfo));
		m_bonusExchangeStudents.text = LocaleFormatter.FormatGeneric("YEARREPORT_EXCHANGESTUDENTBONUS", exchangeBonus.ToString("P0", LocaleManager.cultureInfo));

		// A grant type of 0 means no grant, so the grant panel is hidden. Otherwise the generic
		// grant type is mapped to this campus type's work type. That type name picks the icon
		// sprite and the localized name and description, keyed by the grant work index.
		m_panelAcademicWorkGrant.isVisible = retrievedReport.m_grantType != 0;
		if(retrievedReport.m_grantType != 0)
		{
			string workType = AcademicWorksData.GetAcademicWorkType(Singleton<DistrictManager>.instance.m_parks.m_buffer[m_currentCampusID].m_parkType, (AcademicWorksData.AcademicWorkGenericType)retrievedReport.m_grantType).ToString();
			m_workThumbnailGrant.spriteName = "AWIcon" + workType;
			m_workNameGrant.text = Locale.Get("ACADEMICWORK", workType, retrievedReport.m_grantWorkIndex);
			m_workDescriptionGrant.text = Locale.Get("ACADEMICWORK_DESC", workType, retrievedReport.m_grantWorkIndex);
		}

		m_labelWorksCreated.text = StringUtils.SafeFormat(Locale.Get("YEARREPORT_WORKSCREATED"), retrievedReport.m_academicWorksData.m_worksCount);

		RefreshAcademicWorksList(m_worksList, retrievedReport.m_academicWorksData, Singleton<DistrictManager>.instance.m_parks.m_buffer[m_currentCampusID].m_parkType);

		m_panelTogaParties.isVisible = retrievedReport.m_togaPartyCount > 0;
		if(retrievedReport.m_togaPartyCount > 0)
		{
			// A count of 1 uses the single-party text. Any larger count uses the two-party text.
			string labelKey = retrievedReport.m_togaPartyCount == 1 ? "YEARREPORT_TOGAPARTY" : "YEARREPORT_TWOTOGAPARTIES";
			m_labelTogaParties.text = Locale.Get(labelKey);
			// The pool is refilled before any pick, so the removal done for an earlier report does
			// not shrink this one.
			RefreshPartyTextList();
			if(retrievedReport.m_togaPartySeed1 != 0)
			{
				// The stored seed makes the pick repeatable, so the same saved report shows the
				// same text every time. The first draw is discarded and the second is used.
				Randomizer randomizer = new Randomizer(retrievedReport.m_togaPartySeed1);
				int maxCount = m_togaPartyTextList.Count - 1;
				int index = randomizer.Int32(0, maxCount);
				index = randomizer.Int32(0, maxCount);
				m_partyText1.text = m_togaPartyTextList[index];
				// Removing the chosen text means the second party cannot show the same line as the
				// first.
				m_togaPartyTextList.RemoveAt(index);
				m_partyText1.isVisible = true;
			}
			else
			{
				m_partyText1.isVisible = false;
			}

			if(retrievedReport.m_togaPartySeed2 !=0)
			{
				Randomizer randomizer2 = new Randomizer(retrievedReport.m_togaPartySeed2);
				int maxCount = m_togaPartyTextList.Count - 1;
				int index = randomizer2.Int32(0, maxCount);
				index = randomizer2.Int32(0, maxCount);
				m_partyText2.text = m_togaPartyTextList[index];
				m_togaPartyTextList.RemoveAt(index);
				m_partyText2.isVisible = true;
			}
			else
			{
				m_partyText2.isVisible = false;
			}
		}

		// The trophy panel is shown only when the year has at least one trophy. Then each sport
		// icon is shown or hidden by whether that sport's trophy was won that year.
		int trophyCount = Singleton<DistrictManager>.instance.m_parks.m_buffer[m_currentCampusID].m_ledger.ReadTrophyCount((DistrictPark.AcademicYear)m_yearIndex);
		m_panelTrophies.isVisible = trophyCount > 0;
		if(trophyCount > 0)
		{
			m_baseball.isVisible = Singleton<DistrictManager>.instance.m_parks.m_buffer[m_currentCampusID].m_ledger.CheckIfTrophyWasWon((DistrictPark.AcademicYear)m_yearIndex, DistrictPark.SportIndex.Baseball);
			m_basketball.isVisible = Singleton<DistrictManager>.instance.m_parks.m_buffer[m_currentCampusID].m_ledger.CheckIfTrophyWasWon((DistrictPark.AcademicYear)m_yearIndex, DistrictPark.SportIndex.Basketball);
			m_football.isVisible = Singleton<DistrictManager>.instance.m_parks.m_buffer[m_currentCampusID].m_ledger.CheckIfTrophyWasWon((DistrictPark.AcademicYear)m_yearIndex, DistrictPark.SportIndex.Football);
			m_swimming.isVisible = Singleton<DistrictManager>.instance.m_parks.m_buffer[m_currentCampusID].m_ledger.CheckIfTrophyWasWon((DistrictPark.AcademicYear)m_yearIndex, DistrictPark.SportIndex.Swimming);
			m_trackAndField.isVisible = Singleton<DistrictManager>.instance.m_parks.m_buffer[m_currentCampusID].m_ledger.CheckIfTrophyWasWon((DistrictPark.AcademicYear)m_yearIndex, DistrictPark.SportIndex.TrackAndField);
		}

		// The unlock section appears when a milestone name was recorded or when the campus rose
		// from level 3 to level 4 between the two years. Each part inside it is shown on its own
		// condition.
		bool hasBuildingUnlocks = !string.IsNullOrEmpty(retrievedReport.m_milestoneUnlocked);
		bool gotSponsorshipDeal = retrievedReport.m_reputationLevel == 4 && lastYearsReport.m_reputationLevel == 3;

		if(hasBuildingUnlocks || gotSponsorshipDeal)
		{
			m_panelUnlockedBuildings.isVisible = true;

			m_unlockedItemsContainer.isVisible = hasBuildingUnlocks;
			if(hasBuildingUnlocks)
			{
				RefreshUnlockedItems(retrievedReport.m_milestoneUnlocked);
			}
			
			m_level4Policy.isVisible = gotSponsorshipDeal;
			if(gotSponsorshipDeal)
			{
				m_sponsershipDealName.text = Locale.Get("POLICIES", "SponsorshipDeal");
				m_level4Policy.tooltip = Locale.Get("POLICIES_DETAIL", "SponsorshipDeal");
			}
		}
		else
		{	
			m_panelUnlockedBuildings.isVisible = false;
		}
	}

	private void RefreshPartyTextList()
	{
		m_togaPartyTextList.Clear();
		// Capacity is set to the number of localized party texts and then used as the loop bound.
		// Entries 0 to count - 1 are added.
		m_togaPartyTextList.Capacity = (int)Locale.Count("YEARREPORT_TOGAPARTY_TEXT");
		for(int i = 0; i < m_togaPartyTextList.Capacity; i++)
		{
			m_togaPartyTextList.Add(Locale.Get("YEARREPORT_TOGAPARTY_TEXT", i));
		}
	}

	/// <summary>
	/// Collects every loaded building placed by hand, and every loaded prop, whose unlock milestone
	/// is a combined milestone. An item matches when the first milestone it requires has the given
	/// name. Items that fail any check, including a non-combined milestone or an empty requirement
	/// list, are skipped.
	/// </summary>
	private void RefreshUnlockedItems(string milestoneName)
	{
		List<PrefabInfo> unlockedItems = new List<PrefabInfo>();
		int buildingCount = PrefabCollection<BuildingInfo>.LoadedCount();
		for (uint i = 0u; i < buildingCount; i++)
		{
			BuildingInfo building = PrefabCollection<BuildingInfo>.GetLoaded(i);
			if(building != null && building.m_placementStyle == ItemClass.Placement.Manual && building.GetUnlockMilestone() != null)
			{
				CombinedMilestone combinedMilestone = building.GetUnlockMilestone() as CombinedMilestone;
				if(combinedMilestone != null && combinedMilestone.m_requirePassed.Length > 0 && combinedMilestone.m_requirePassed[0].m_name == milestoneName)
				{
					unlockedItems.Add(building);
				}
			}
		}
		
		int propCount = PrefabCollection<PropInfo>.LoadedCount();
		for (uint j = 0u; j < propCount; j++)
		{
			PropInfo prop = PrefabCollection<PropInfo>.GetLoaded(j);
			if (prop != null && prop.GetUnlockMilestone() != null)
			{
				CombinedMilestone combinedMilestone2 = prop.GetUnlockMilestone() as CombinedMilestone;
				if(combinedMilestone2 != null && combinedMilestone2.m_requirePassed.Length > 0 && combinedMilestone2.m_requirePassed[0].m_name == milestoneName)
				{
					unlockedItems.Add(prop);
				}
			}
		}

		// Sizes the template list to the match count, then fills each entry's thumbnail and
		// localized title in the same order the items were found.
		m_UnlockedItems.SetItemCount(unlockedItems.Count);
		int itemIndex = 0;
		foreach (PrefabInfo current in unlockedItems)
		{
			string thumbnail = current.m_Thumbnail;
			UITextureAtlas atlas = current.m_Atlas;
			UISprite sprite = m_UnlockedItems.items[itemIndex].Find<UISprite>("Thumbnail");
			// The prefab's atlas is used only when it actually has the thumbnail. If the name is
			// empty, or the sprite's current atlas lacks it, the default building thumbnail is
			// shown.
			if (atlas != null && atlas[thumbnail] != null && !string.IsNullOrEmpty(thumbnail))
			{
				sprite.atlas = atlas;
			}
			if (string.IsNullOrEmpty(thumbnail) || sprite.atlas[thumbnail] == null)
			{
				thumbnail = "ThumbnailBuildingDefault";
			}
			sprite.spriteName = thumbnail;
			m_UnlockedItems.items[itemIndex].Find<UILabel>("Name").text = current.GetLocalizedTitle();
			itemIndex++;
		}
	}

	private void RefreshAcademicWorksList(UITemplateList<UIPanel> uiList, AcademicWorksData worksData, DistrictPark.ParkType parkType)
	{
		List<string> workIndices = new List<string>();
		List<string> workNames = new List<string>();
		List<string> workDescriptions = new List<string>();
		// Fills three parallel lists with the works available for this campus type. The same
		// position in each list describes one work. The number from the first list picks the
		// "AWIcon" sprite.
		AcademicWorksData.GetAllAvailableAcademicWorks(ref worksData,parkType, workIndices, workNames, workDescriptions);
		if (workNames.Count > 0)
		{
			int counter = 0;
			foreach (UIPanel current in uiList.SetItemCount(workNames.Count))
			{
				UISprite workThumbnail = current.Find<UISprite>("WorkThumbnail");
				UILabel workLabel = current.Find<UILabel>("WorkName");
				UILabel descriptionLabel = current.Find<UILabel>("WorkDescription");
				workThumbnail.spriteName = "AWIcon" + workIndices[counter];
				workLabel.text = workNames[counter];
				descriptionLabel.text = workDescriptions[counter];
				counter++;
			}
		}
		// The works section is hidden when no work names come back.
		m_panelAcademicWorks.isVisible = workNames.Count > 0;
	}

	private void Show()
	{
		// Runs when the panel is hidden, or when it is visible but not fully opaque, such as
		// partway through a fade. A panel that is already fully shown is left alone.
		if ((this.component.opacity != 1f && this.component.isVisible) || !this.component.isVisible)
		{
			if(Singleton<SimulationManager>.exists)
			{
				// The pause is queued as a simulation action, and only when the simulation manager
				// exists.
				Singleton<SimulationManager>.instance.AddAction(()=>{Singleton<SimulationManager>.instance.SimulationPaused = true;});
			}
			this.component.CenterToParent();
			this.component.Show();
			this.component.Focus();
			// Fades opacity from 0 to 1 over m_ShowHideTime. The panel is centered, shown and
			// focused before the fade starts.
			ValueAnimator.Animate("AcademicYearPanel", delegate(float val)
			{
				this.component.opacity = val;
			}, new AnimatedFloat(0f, 1f, m_ShowHideTime));
		}
	}

	/// <summary>
	/// Queues an unpause, then fades from 1 to 0. The component is hidden only in the completion
	/// callback, so the fade-out is visible.
	/// </summary>
	public void Hide()
	{
		if (this.component.isVisible)
		{
			if(Singleton<SimulationManager>.exists)
			{
				Singleton<SimulationManager>.instance.AddAction(()=>{Singleton<SimulationManager>.instance.SimulationPaused = false;});
			}
			ValueAnimator.Animate("AcademicYearPanel", delegate(float val)
				{
					this.component.opacity = val;
				},
				new AnimatedFloat(1f, 0f, m_ShowHideTime),
				delegate()
				{
					this.component.Hide();
				});
		}
	}

	protected void OnVisibilityChanged(UIComponent comp, bool visible)
	{
		if (visible)
		{
			comp.Focus();
		}
	}


	/// <summary>
	/// Return and Escape both close the panel. The key event is marked used so nothing else acts on
	/// the same press.
	/// </summary>
	protected void OnKeyDown(UIComponent comp, UIKeyEventParameter p)
	{
		if (!p.used)
		{
			if ((p.keycode == KeyCode.Return) || (p.keycode == KeyCode.Escape))
			{
				Hide();
				p.Use();
			}
		}
	}

	/// <summary>
	/// Opens the campus info panel at the campus name location and points the camera at that
	/// campus. It uses the campus last shown by ShowReport.
	/// </summary>
	public void OnViewCampus()
	{
		if(m_currentCampusID != 0)
		{
			Vector3 location = Singleton<DistrictManager>.instance.m_parks.m_buffer[m_currentCampusID].m_nameLocation;
			InstanceID target = default(InstanceID);
			target.Park = m_currentCampusID;
			WorldInfoPanel.Show<CampusWorldInfoPanel>(location, target);
			cameraController.SetTarget(target, location, true);
		}
	}
}
