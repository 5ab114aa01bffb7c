/*
 * Shows and edits one campus area, the park that the inherited m_InstanceID points at, in a world
 * info panel: its name and icon, level progress, academic works, research grants, academic staff,
 * two policy groups and varsity sports. Start looks up every child control by name, builds the
 * template lists and subscribes the handlers. OnSetTarget loads the park's stored values into the
 * controls, and UpdateBindings refreshes the live figures on each binding update. Handlers mostly
 * queue their writes to the park record with SimulationManager.AddAction, and TogglePolicy
 * dispatches its follow-up UI refresh back through ThreadHelper.dispatcher. A GenericCampus park
 * gets only the no-administration panel, and most refresh paths are skipped for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ColossalFramework;
using ColossalFramework.DataBinding;
using ColossalFramework.Globalization;
using ColossalFramework.Plugins;
using ColossalFramework.Threading;
using ColossalFramework.UI;
using static AcademicWorksData;

/// <summary>
/// Overrides Start, OnSetTarget and UpdateBindings from WorldInfoPanel. Every read and write goes
/// to DistrictManager's park buffer entry at m_InstanceID.Park, so all methods act on whichever
/// park is targeted at the moment they run.
/// </summary>
public class CampusWorldInfoPanel : WorldInfoPanel
{
    /// <summary>
    /// Group keys passed to Utils.GetOrderedEnumData to choose the ordered policies for each list.
    /// RefreshPolicies and RefreshPolicyTooltips compare against the varsity key to apply the arena
    /// and level rules to the second list only.
    /// </summary>
    private static readonly string CAMPUS_AREA_POLICYID = "CampusArea";
    private static readonly string CAMPUS_AREA_VARSITY_POLICYID = "CampusAreaVarsity";

    /// <summary>
    /// Colors used by UpdateLevelProgressBar: normal while a value lies between the current and
    /// next requirement, bad below the current requirement, good at or past the next one.
    /// </summary>
    public Color32 m_progressColorNormal;
    public Color32 m_progressColorBad;
    public Color32 m_progressColorGood;

    /// <summary>
    /// Applied by ColorPolicyButton, depending on whether IsParkPolicySet reports the policy as set
    /// for this park.
    /// </summary>
    public Color m_policyActiveColor;
    public Color m_policyInactiveColor;

    public Color m_pastMatchWonColor;
    public Color m_pastMatchLostColor;
    public Color m_pastMatchGreyedOutColor;
    private UIButton m_tabAcademicWorks;
    private UISprite m_warningNoTuition;
    private UIButton m_buttonBuyResearchGrant;
    private UISprite m_icon;

    private UILabel m_academicYearLabel;
    private UILabel m_progressTooltipLabel;
    private UIPanel m_progressTooltip;
    private UIPanel m_noAdministrationPanel;
    private UITabContainer m_tabContainer;

    private ProgressBarUpdater m_progressBarUpdater;

    private UIPanel m_tooltipSprite;
    private UIButton m_maxAttractivenessReachedButton;
    private UILabel m_worksBaseChance;
    private UIPanel m_academicworksTooltip;
    private UILabel m_chanceLabel;
    private UILabel m_worksBuildings;
    private UILabel m_worksAcademicStaff;
    private UIButton m_buttonVarsityIdentityText;
    private UIButton m_buttonVarsityColorText;
    private UILabel m_expensesPolicies;
    private UILabel m_expensesAcademicStaff;
    private UILabel m_expensesVS;
    private UILabel m_expensesBuildingUpkeep;
    private UIPanel m_expensesTooltip;
    private UILabel m_labelNextLevel;
    private UISprite m_lineUpper;
    private UILabel m_labelAttractivenessTotal;
    private UILabel m_labelAttractivenessVS;
    private UILabel m_labelAttractivenessBuildings;
    private UISprite m_warningCampusAttractiveness;
    private UISprite m_warningStudentCount;
    private UISprite m_warningAcademicWorks;
    private UILabel m_progressLabelCampusAttractiveness;
    private UILabel m_progressLabelStudentCount;
    private UILabel m_progressLabelAcademicWorks;
    private UIProgressBar m_barCampusAttractiveness;
    private UIProgressBar m_barStudentCount;
    private UIProgressBar m_barAcademicWorks;
    private UILabel m_labelAcademicStaff;
    private UILabel m_upkeepAcademicStaff;
    private UISlider m_sliderAcademicStaff;
    private UILabel m_upkeepNumber;
    private UILabel m_tuitionNumber;
    private UILabel m_labelGrantPrice;
    private UILabel m_labelNoGrantSelection;
    private UIPanel m_panelGrantSelection;
    private UIDropDown m_dropdownWorkType;
    /// <summary>
    /// Filled by AcademicWorksData.AreAcademicWorksAvailable in RefreshResearchGrantPanel. Dropdown
    /// position i shows element i, so OnBuyResearchGrant can turn the selected index back into a
    /// work type. The list and the dropdown items must be rebuilt together.
    /// </summary>
    private readonly List<AcademicWorkGenericType> m_availableWorkTypes = new List<AcademicWorkGenericType>();
    private UITabstrip m_tabstrip;
    private UIScrollablePanel m_academicWorksContainer;
    private UILabel m_totalAcademicWorksLabel;
    private UILabel m_reputationLabel;
    private UILabel m_studentCapacityLabel;
    private UIProgressBar m_academicYearProgress;
    /// <summary>
    /// Rows for the CampusArea policy group. m_PoliciesList2 holds the varsity group.
    /// SetTemplateListValues sizes both to their policy count.
    /// </summary>
    private UITemplateList<UIPanel> m_PoliciesList;
    private UITemplateList<UIPanel> m_PoliciesList2;
    private UIButton m_buttonVarsityColorIconForeground;
    private UIButton m_buttonVarsityIdentityIconForeground;
    private UIButton m_tabVarsitySports;
    private UIButton m_tabBaseball;
    private UIButton m_tabBasketball;
    private UIButton m_tabFootball;
    private UIButton m_tabSwimming;
    private UIButton m_tabTrackAndField;
    private UIPanel m_panelVarsityLogoThumbnailBackground;
    private UIPanel m_panelVarsityLogoThumbnailForeground;
    private UILabel m_labelVarsityName;
    private UISlider m_sliderVarsityCoaches;
    private UILabel m_labelVarsityCoachesCost;
    private UISlider m_sliderVarsityTicketPrice;
    private UILabel m_labelVarsityTicketPrice;
    private UILabel m_labelVarsityCheerleaders;
    private UISlider m_sliderVarsityCheerleaders;
    private UIDropDown m_dropDownVarsityIdentity;
    // The VARSITY_IDENTITIES index of each dropdown position.
    private int[] m_identityOrder;
    private UIColorField m_colorFieldTeamColor;
    private UITabstrip m_tabstripVarsityMatchStats;
    /// <summary>
    /// Sport tabs in a fixed order. RefreshVarsityTab indexes this array with the match-stats
    /// tabstrip's selected index, and RefreshMatchInfo casts the same index to
    /// DistrictPark.SportIndex, so position i here, tab i and (SportIndex)i are treated as the same
    /// sport.
    /// </summary>
    private UIButton[] m_tabsVarsitySports;
    private UILabel m_matchesWon;
    private UILabel m_matchesLost;
    private UILabel m_matchesCancelled;
    private UILabel m_matchesTotal;
    private UILabel m_wonMatchesAttractiveness;
    private UILabel m_lostMatchesAttractiveness;
    private UILabel m_cheerleadingAttractiveness;
    private UILabel m_trophiesAttractiveness;
    private UILabel m_totalAttractiveness;
    private UILabel m_ticketIncome;
    private UILabel m_winningsIncome;
    private UILabel m_totalIncome;
    private UILabel m_upkeepExpenses;
    private UILabel m_coachingExpenses;
    private UILabel m_cheerleadingExpenses;
    private UILabel m_policyExpenses;
    private UILabel m_totalExpenses;
    private UILabel m_lifetimeTrophies;
    private UILabel m_activeTrophies;
    private UILabel m_sportTypesAttractiveness;
    private UITextField m_campusName;

    private UITemplateList<UIPanel> m_worksList;
    /// <summary>
    /// Looks up the FootballPoliciesTooltip component by name on first use and caches it. While the
    /// lookup returns null it is tried again on each access.
    /// </summary>
    private UIComponent policiesTooltip
    {
        get
        {
            if (m_policiesTooltip == null)
            {
                m_policiesTooltip = UIView.Find("FootballPoliciesTooltip");
            }
            return m_policiesTooltip;
        }
    }
    private UIComponent m_policiesTooltip;

    /// <summary>
    /// Same lazy lookup for DefaultTooltip. RefreshPolicyTooltips uses it for the plain balloon
    /// shown on locked or disabled policies.
    /// </summary>
    private UIComponent defaultTooltip
    {
        get
        {
            if (m_defaultTooltip == null)
            {
                m_defaultTooltip = UIView.Find("DefaultTooltip");
            }
            return m_defaultTooltip;
        }
    }
        
    private UIComponent m_defaultTooltip;

    /// <summary>
    /// Drives the five level bars found inside one panel and sets that panel's tooltip. It either
    /// names the current level or warns how many levels the campus risks losing.
    /// </summary>
    public class ProgressBarUpdater
    {
        private readonly UIProgressBar[] m_bars;
        private UIComponent m_parentPanel;

        /// <summary>
        /// The normal and all-completed colors have the same RGBA values. Only the leveling-down
        /// color looks different.
        /// </summary>
        private Color32 m_normalColor = new Color32(155, 186, 213, 255);
        private Color32 m_levelingDownColor = (Color32) Color.red;
        private Color32 m_allCompletedColor = new Color32(155, 186, 213, 255);

        public ProgressBarUpdater(UIComponent panel)
        {
            m_parentPanel = panel;
            // Always five bars, looked up as Level1Bar through Level5Bar inside the given panel.
            // Bar i stands for level i + 1.
            this.m_bars = new UIProgressBar[5];
            for (int i = 0; i < 5; i++)
            {
                this.m_bars[i] = panel.Find<UIProgressBar>("Level" + (i + 1) + "Bar");
            }
        }

        /// <summary>
        /// m_parkLevel is an enum; casting it through byte gives its numeric level for comparisons
        /// and array indexing.
        /// </summary>
        private int ParkLevel(int parkID)
        {
            return (byte) DistrictManager.instance.m_parks.m_buffer[parkID].m_parkLevel;
        }

        /// <summary>
        /// Does nothing for parkID 0. Example: current level 3 and next level 1 gives bars 0 to 2
        /// full, bars 1 and 2 red because they lie at or past the next level, bar 0 normal, bars 3
        /// and 4 empty. The tooltip then reports a risk of 2 levels. At level 5 with no drop, all
        /// five bars are full in the all-completed color.
        /// </summary>
        public void Update(int parkID)
        {
            if (parkID > 0)
            {
                int iCurrentLevel = ParkLevel(parkID);
                int iNextLevel = DistrictManager.instance.m_parks.m_buffer[parkID].GetNextCampusLevel();
                      
                int i = 0;
                for (; i < iCurrentLevel; i++)
                {
                    m_bars[i].value = 1f;
                    // Red marks only the levels that would be lost, that is positions from the
                    // next level up to the current one, and only when the next level is lower.
                    if (iNextLevel < iCurrentLevel && i >= iNextLevel)
                    {
                        m_bars[i].progressColor = m_levelingDownColor;
                    }                                                
                    else if (iCurrentLevel < 5)
                    {
                        m_bars[i].progressColor = m_normalColor;
                    }
                    else
                    {
                        m_bars[i].progressColor = m_allCompletedColor;
                    }
                }

                // Continues from where the first loop stopped, so every bar above the current
                // level is emptied.
                for (; i < 5; i++)
                {
                    m_bars[i].value = 0f;
                }

                // A drop risk replaces the level tooltip. The count is singular for a one-level
                // drop and plural for more, e.g. 1 level or 2 levels.
                if (iNextLevel < iCurrentLevel)
                {
                    int iDiff = iCurrentLevel - iNextLevel;
                    m_parentPanel.tooltip = StringUtils.SafeFormat(Locale.Get("CAMPUSPANEL_LEVELDOWNRISK"), new object[] { iDiff.ToString(), (iDiff == 1) ? Locale.Get("CAMPUSPANEL_LEVEL") : Locale.Get("CAMPUSPANEL_LEVELS") });
                }
                else
                {
                    m_parentPanel.tooltip = Locale.Get("CAMPUSLEVEL", DistrictManager.instance.m_parks.m_buffer[parkID].m_parkLevel.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Order matters here. Controls are found before any use, the identity list is filled before
    /// its dropdown handlers are attached, and the policy rows exist before their tooltips are set.
    /// OnSetTarget later fills the controls with a specific park's values.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        this.m_tabAcademicWorks = base.Find<UIButton>("TabAcademicWorks");
        this.m_warningNoTuition = base.Find<UISprite>("WarningNoTuition");
        this.m_buttonBuyResearchGrant = base.Find<UIButton>("ButtonBuyResearchGrant");
        this.m_icon = base.Find<UISprite>("Icon");
        // The updater does its own lookups of the five level bars inside the LevelProgress panel.
        this.m_progressBarUpdater = new ProgressBarUpdater(base.Find<UIPanel>("LevelProgress"));
        m_academicYearLabel = base.Find<UILabel>("AcademicYearLabel");
        m_progressTooltipLabel = base.Find<UILabel>("ProgressTooltipLabel");
        m_progressTooltip = base.Find<UIPanel>("ProgressTooltip");
        m_noAdministrationPanel = base.Find<UIPanel>("NoAdministrationPanel");
        m_tabContainer = base.Find<UITabContainer>("TabContainer");
        m_tooltipSprite = base.Find<UIPanel>("TooltipSprite");
        m_maxAttractivenessReachedButton = base.Find<UIButton>("MaxAttractivenessReachedButton");
        m_worksBaseChance = base.Find<UILabel>("WorksBaseChance");
        m_academicworksTooltip = base.Find<UIPanel>("AcademicworksTooltip");
        m_chanceLabel = base.Find<UILabel>("ChanceLabel");
        m_worksBuildings = base.Find<UILabel>("WorksBuildings");
        m_worksAcademicStaff = base.Find<UILabel>("WorksAcademicStaff");
        m_buttonVarsityIdentityText = base.Find<UIButton>("ButtonVarsityIdentityText");
        m_buttonVarsityColorText = base.Find<UIButton>("ButtonVarsityColorText");
        m_expensesPolicies = base.Find<UILabel>("ExpensesPolicies");
        m_expensesAcademicStaff = base.Find<UILabel>("ExpensesAcademicStaff");
        m_expensesVS = base.Find<UILabel>("ExpensesVS");
        m_expensesBuildingUpkeep = base.Find<UILabel>("ExpensesBuildingUpkeep");
        m_expensesTooltip = base.Find<UIPanel>("ExpensesTooltip");
        m_labelNextLevel = base.Find<UILabel>("LabelNextLevel");
        m_lineUpper = base.Find<UISprite>("LineUpper");
        m_labelAttractivenessTotal = base.Find<UILabel>("LabelAttractivenessTotal");
        m_labelAttractivenessVS = base.Find<UILabel>("LabelAttractivenessVS");
        m_labelAttractivenessBuildings = base.Find<UILabel>("LabelAttractivenessBuildings");
        m_warningCampusAttractiveness = base.Find<UISprite>("WarningCampusAttractiveness");
        m_warningStudentCount = base.Find<UISprite>("WarningStudentCount");
        m_warningAcademicWorks = base.Find<UISprite>("WarningAcademicWorks");
        m_progressLabelCampusAttractiveness = base.Find<UILabel>("ProgressLabelCampusAttractiveness");
        m_progressLabelStudentCount = base.Find<UILabel>("ProgressLabelStudentCount");
        m_progressLabelAcademicWorks = base.Find<UILabel>("ProgressLabelAcademicWorks");
        m_barCampusAttractiveness = base.Find<UIProgressBar>("BarCampusAttractiveness");
        m_barStudentCount = base.Find<UIProgressBar>("BarStudentCount");
        m_barAcademicWorks = base.Find<UIProgressBar>("BarAcademicWorks");
        m_labelAcademicStaff = base.Find<UILabel>("LabelAcademicStaff");
        m_upkeepAcademicStaff = base.Find<UILabel>("UpkeepAcademicStaff");
        m_upkeepNumber = base.Find<UILabel>("UpkeepNumber");
        m_tuitionNumber = base.Find<UILabel>("TuitionNumber");
        m_sliderAcademicStaff = base.Find<UISlider>("SliderAcademicStaff");
        m_labelGrantPrice = base.Find<UILabel>("LabelGrantPrice");
        m_labelNoGrantSelection = base.Find<UILabel>("LabelNoGrantSelection");
        m_panelGrantSelection = base.Find<UIPanel>("PanelGrantSelection");
        m_dropdownWorkType = base.Find<UIDropDown>("DropdownWorkType");
        m_tabstrip = base.Find<UITabstrip>("Tabstrip");
        m_academicWorksContainer = base.Find<UIScrollablePanel>("AcademicWorksContainer");
        m_totalAcademicWorksLabel = base.Find<UILabel>("TotalAcademicWorksLabel");
        m_reputationLabel = base.Find<UILabel>("ReputationLabel");
        m_studentCapacityLabel = base.Find<UILabel>("StudentCapacityLabel");
        m_academicYearProgress = base.Find<UIProgressBar>("AcademicYearProgress");
        m_campusName = base.Find<UITextField>("AreaName");
        m_buttonVarsityColorIconForeground = base.Find<UIButton>("ButtonVarsityColorIconForeground");
        m_buttonVarsityIdentityIconForeground = base.Find<UIButton>("ButtonVarsityIdentityIconForeground");
        m_tabVarsitySports = base.Find<UIButton>("TabVarsitySports");
        m_tabBaseball = base.Find<UIButton>("TabBaseball");
        m_tabBasketball = base.Find<UIButton>("TabBasketball");
        m_tabFootball = base.Find<UIButton>("TabFootball");
        m_tabSwimming = base.Find<UIButton>("TabSwimming");
        m_tabTrackAndField = base.Find<UIButton>("TabTrackAndField");
        m_panelVarsityLogoThumbnailBackground = base.Find<UIPanel>("PanelVarsityLogoThumbnailBackground");
        m_panelVarsityLogoThumbnailForeground = base.Find<UIPanel>("PanelVarsityLogoThumbnailForeground");
        m_labelVarsityName = base.Find<UILabel>("LabelVarsityName");
        m_sliderVarsityCoaches = base.Find<UISlider>("SliderVarsityCoaches");
        m_labelVarsityCoachesCost = base.Find<UILabel>("LabelVarsityCoachesCost");
        m_sliderVarsityTicketPrice = base.Find<UISlider>("SliderVarsityTicketPrice");
        m_labelVarsityTicketPrice = base.Find<UILabel>("LabelVarsityTicketPrice");
        m_labelVarsityCheerleaders = base.Find<UILabel>("LabelVarsityCheerleaders");
        m_sliderVarsityCheerleaders = base.Find<UISlider>("SliderVarsityCheerleaders");
        m_dropDownVarsityIdentity = base.Find<UIDropDown>("DropDownVarsityIdentity");
        m_colorFieldTeamColor = base.Find<UIColorField>("ColorFieldTeamColor");
        m_tabstripVarsityMatchStats = base.Find<UITabstrip>("TabstripVarsityMatchStats");
        m_matchesWon = base.Find<UILabel>("MatchesWon");
        m_matchesLost = base.Find<UILabel>("MatchesLost");
        m_matchesCancelled = base.Find<UILabel>("MatchesCancelled");
        m_matchesTotal = base.Find<UILabel>("MatchesTotal");
        m_wonMatchesAttractiveness = base.Find<UILabel>("WonMatchesAttractiveness");
        m_lostMatchesAttractiveness = base.Find<UILabel>("LostMatchesAttractiveness");
        m_cheerleadingAttractiveness = base.Find<UILabel>("CheerleadingAttractiveness");
        m_trophiesAttractiveness = base.Find<UILabel>("TrophiesAttractiveness");
        m_totalAttractiveness = base.Find<UILabel>("TotalAttractiveness");
        m_ticketIncome = base.Find<UILabel>("TicketIncome");
        m_winningsIncome = base.Find<UILabel>("WinningsIncome");
        m_totalIncome = base.Find<UILabel>("TotalIncome");
        m_upkeepExpenses = base.Find<UILabel>("UpkeepExpenses");
        m_coachingExpenses = base.Find<UILabel>("CoachingExpenses");
        m_cheerleadingExpenses = base.Find<UILabel>("CheerleadingExpenses");
        m_policyExpenses = base.Find<UILabel>("PolicyExpenses");
        m_totalExpenses = base.Find<UILabel>("TotalExpenses");
        m_lifetimeTrophies = base.Find<UILabel>("LifetimeTrophies");
        m_activeTrophies = base.Find<UILabel>("ActiveTrophies");
        m_sportTypesAttractiveness = base.Find<UILabel>("SportTypesAttractiveness");
        // Both policy lists clone the same CampusPolicyTemplate row. Rows are created later in
        // InitPolicies.
        m_PoliciesList = new UITemplateList<UIPanel>(base.Find<UIPanel>("PoliciesPanel"), "CampusPolicyTemplate");
        m_PoliciesList2 = new UITemplateList<UIPanel>(base.Find<UIPanel>("PoliciesPanel2"), "CampusPolicyTemplate");
        // The order must match DistrictPark.SportIndex and the match-stats tabstrip's tab order.
        m_tabsVarsitySports = new[] { m_tabBaseball, m_tabBasketball, m_tabFootball, m_tabSwimming, m_tabTrackAndField };
        // Filled before eventSelectedIndexChanged is subscribed, so any selection change from
        // setting the items cannot reach OnVarsityIdentityChanged and queue an identity write.
        GenerateIdentityList();
        m_dropDownVarsityIdentity.eventSelectedIndexChanged += OnVarsityIdentityChanged;
        m_dropDownVarsityIdentity.eventDropdownOpen += OnIdentityDropDownOpen;
        m_dropDownVarsityIdentity.eventDropdownClose += OnIdentityDropDownClose;
        m_sliderVarsityCoaches.eventValueChanged += OnCoachesCountChanged;
        m_sliderVarsityTicketPrice.eventValueChanged += OnTicketPriceChanged;
        m_sliderVarsityCheerleaders.eventValueChanged += OnCheerleadingBudgetChanged;
        m_colorFieldTeamColor.eventSelectedColorChanged += OnVarsityColorChanged;
        m_colorFieldTeamColor.eventColorPickerOpen += OnColorPickerOpen;
        m_colorFieldTeamColor.eventColorPickerClose += OnColorPickerClose;
        m_tabstripVarsityMatchStats.eventSelectedIndexChanged += OnMatchStatsTabClicked;
        m_tabstrip.eventSelectedIndexChanged += OnTabIndexChanged;
        m_campusName.eventTextSubmitted += OnRename;
        this.m_expensesTooltip.Hide();
        // Places the academic works tooltip above its anchor by its own height plus 25, and the
        // progress tooltip right of the year label by the label width plus 10. OnLocaleChanged
        // recomputes both because these sizes can change with new text.
        this.m_academicworksTooltip.arbitraryPivotOffset = new Vector2(0, -m_academicworksTooltip.height - 25);
        this.m_academicworksTooltip.Hide();
        this.m_progressTooltip.arbitraryPivotOffset = new Vector2(m_academicYearLabel.width + 10, 0);
        this.m_progressTooltip.Hide();
        // Stays at 0 until UpdateBindings finds an academic year event on the main gate.
        this.m_academicYearProgress.value = 0f;
        this.m_sliderAcademicStaff.eventValueChanged += OnAcademicStaffValueChanged;
        UnlockManager unlockManger = Singleton<UnlockManager>.instance;
        // Unlocking a milestone can unlock VisitingScholars or UniversalEducation, whose enabled
        // state RefreshPolicies derives from the unlock state.
        unlockManger.EventMilestoneUnlocked += OnMilestoneUnlocked;
        this.m_worksList = new UITemplateList<UIPanel>(m_academicWorksContainer, "AcademicWorkTemplate");
        // Builds the rows and click handlers, then sets the tooltips. Enabled state and colors
        // wait for RefreshPolicyLists in OnSetTarget.
        InitPolicies();
        RefreshAllPolicyTooltips();
    }
    /// <summary>
    /// Refreshes only for milestones that open the unlock panel, and only while this panel is
    /// visible. OnSetTarget refreshes the lists anyway when a park is shown again.
    /// </summary>
    private void OnMilestoneUnlocked(MilestoneInfo info)
    {
        if (info.m_openUnlockPanel && component.isVisible)
        {
            RefreshPolicyLists();
        }
    }

    // New Tooltips are refreshed when locale changes
    private void OnEnable()
    {
        if (LocaleManager.exists)
        {
            LocaleManager.eventLocaleChanged += OnLocaleChanged;
        }
    }

    /// <summary>
    /// Removes the same handler OnEnable added, so repeated enable and disable cycles never stack
    /// duplicate subscriptions.
    /// </summary>
    private void OnDisable()
    {
        if (LocaleManager.exists)
        {
            LocaleManager.eventLocaleChanged -= OnLocaleChanged;
        }
    }

    /// <summary>
    /// Loads the targeted park into every control. Name and icon are always set; everything else
    /// runs only for non-generic campuses. It runs again at the end of each academic year through
    /// OnAcademicYearEnded.
    /// </summary>
    protected override void OnSetTarget()
    {
        this.m_campusName.text = GetName();
        this.m_icon.spriteName = GetCampusIconName();

        var districtManager = Singleton<DistrictManager>.instance;
        // GenericCampus hides the tabstrip and tab container and shows the no-administration panel
        // instead. Any other park type shows the full administration tabs.
        bool showAdministrationInfo = districtManager.m_parks.m_buffer[m_InstanceID.Park].m_parkType != DistrictPark.ParkType.GenericCampus;
        this.m_tabstrip.isVisible = this.m_tabContainer.isVisible = showAdministrationInfo;
        this.m_noAdministrationPanel.isVisible = !showAdministrationInfo;
        if (showAdministrationInfo)
        {
            BuildingManager buildManager = Singleton<BuildingManager>.instance;
            // The tooltip thumbnail uses the main gate building's info atlas and thumbnail sprite,
            // so it changes with the campus's gate building.
            ushort iMainGateID = districtManager.m_parks.m_buffer[m_InstanceID.Park].m_mainGate;
            this.m_tooltipSprite.atlas = buildManager.m_buildings.m_buffer[iMainGateID].Info.m_InfoTooltipAtlas;
            this.m_tooltipSprite.backgroundSprite = buildManager.m_buildings.m_buffer[iMainGateID].Info.m_InfoTooltipThumbnail;
            // Shows the stored works count followed by the fixed text " / 48", e.g. 7 works
            // becomes the formatted text plus " / 48".
            string totalWorks = LocaleFormatter.FormatGeneric("CAMPUSPANEL_TOTALWORKS", new object[] { Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_academicWorksData.m_worksCount });
            totalWorks += " / 48";
            this.m_totalAcademicWorksLabel.text = totalWorks;
            RefreshAcademicWorksList(m_worksList, districtManager.m_parks.m_buffer[m_InstanceID.Park].m_academicWorksData, Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_parkType);
            this.RefreshResearchGrantPanel();
            // The slider range comes from the shared campus properties and is set before the
            // stored staff count is applied as the value.
            this.m_sliderAcademicStaff.minValue = districtManager.m_properties.m_parkProperties.m_campusProperties.m_academicStaffCountMin;
            this.m_sliderAcademicStaff.maxValue = districtManager.m_properties.m_parkProperties.m_campusProperties.m_academicStaffCountMax;

            this.m_sliderAcademicStaff.value = districtManager.m_parks.m_buffer[m_InstanceID.Park].m_academicStaffCount;
            // The label is formatted from the slider's value, which is what the user sees, rather
            // than from the park field directly.
            this.m_labelAcademicStaff.text = LocaleFormatter.FormatGeneric("CAMPUSPANEL_ACADEMICSTAFF_COUNT", new object[] { this.m_sliderAcademicStaff.value.ToString() });

            m_sliderVarsityCoaches.value = districtManager.m_parks.m_buffer[m_InstanceID.Park].m_coachCount;
            // The coach cost tooltip always formats the constant 1000, independent of the coach
            // count.
            m_labelVarsityCoachesCost.tooltip = LocaleFormatter.FormatGeneric("CAMPUSPANEL_VARSITYSPORTS_COACHCOSTTOOLTIP", new object[] { FormatMoney(1000) });
            // m_ticketPrice is stored at 100 times the slider scale, and integer division brings
            // it back, e.g. 2500 becomes 25 and 2550 also becomes 25. OnTicketPriceChanged
            // multiplies by 100 when writing.
            m_sliderVarsityTicketPrice.value = districtManager.m_parks.m_buffer[m_InstanceID.Park].m_ticketPrice / 100;
            m_sliderVarsityCheerleaders.value = districtManager.m_parks.m_buffer[m_InstanceID.Park].m_cheerleadingBudget;
            m_labelVarsityCheerleaders.tooltip = LocaleFormatter.FormatGeneric("CAMPUSPANEL_VARSITYSPORTS_CHEERLEADINGTOOLTIP", new object[] { FormatMoney(m_sliderVarsityCheerleaders.value) });
            // Converts the stored VARSITY_IDENTITIES index to its dropdown position. Example: with
            // m_identityOrder {2, 0, 1}, stored index 0 selects position 1.
            m_dropDownVarsityIdentity.selectedIndex = Array.IndexOf(m_identityOrder, districtManager.m_parks.m_buffer[m_InstanceID.Park].m_varsityIdentityIndex);
            m_colorFieldTeamColor.selectedColor = districtManager.m_parks.m_buffer[m_InstanceID.Park].m_varsityColor;
            UpdateVarsityName(districtManager.m_parks.m_buffer[m_InstanceID.Park].m_varsityIdentityIndex);
            // When the stored identity lands at position 0, SetVarsityIdentity is called
            // explicitly with m_identityOrder[0]. That redraws the logo sprites and colors and
            // queues the identity write for the campus.
            if (m_dropDownVarsityIdentity.selectedIndex == 0)
            {
                SetVarsityIdentity(m_identityOrder[0]); //Hack to restore main campus logo
            }

            // The varsity tab needs at least one arena. If it was the selected tab while disabled,
            // selection falls back to tab 0. Tabs are compared by zOrder, i.e. their position in
            // the tabstrip.
            m_tabVarsitySports.isEnabled = districtManager.m_parks.m_buffer[m_InstanceID.Park].GetArenasCount() != 0;
            if (!m_tabVarsitySports.isEnabled && this.m_tabstrip.selectedIndex == m_tabVarsitySports.zOrder)
            {
                this.m_tabstrip.selectedIndex = 0;
            }
            // Pushes current varsity values into the tab, then sets policy enabled state, colors
            // and tooltips for both lists.
            RefreshVarsityData();
            RefreshPolicyLists();
        }
    }

    /// <summary>
    /// Runs on each binding update and refreshes live figures, such as the year progress,
    /// attractiveness, requirements, chances, costs and incomes. Generic campuses skip all of it
    /// because their tabs are hidden.
    /// </summary>
    protected override void UpdateBindings()
    {
        base.UpdateBindings();
        if (Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_parkType != DistrictPark.ParkType.GenericCampus)
        {
            // A guide is activated once, the first time its tab is open while its display count is
            // still zero. Activation is queued to the simulation thread and checks that the guide
            // exists there.
            if (m_tabstrip.selectedIndex == m_tabVarsitySports.zOrder && Singleton<DistrictManager>.instance.m_varsityTabSelected.m_displayCount == 0)
            {
                Singleton<SimulationManager>.instance.AddAction(() =>
                {
                    GenericGuide genericGuide = Singleton<DistrictManager>.instance.m_varsityTabSelected;
                    if (genericGuide != null)
                    {
                        genericGuide.Activate(GuideManager.instance.m_properties.m_varsityTabSelected);
                    }
                });
            }

            if (m_tabstrip.selectedIndex == m_tabAcademicWorks.zOrder && Singleton<DistrictManager>.instance.m_academicWorksTabOpened.m_displayCount == 0)
            {
                Singleton<SimulationManager>.instance.AddAction(() =>
                {
                    GenericGuide genericGuide = Singleton<DistrictManager>.instance.m_academicWorksTabOpened;
                    if (genericGuide != null)
                    {
                        genericGuide.Activate(GuideManager.instance.m_properties.m_academicWorksTabOpened);
                    }
                });
            }

            var districtManager = Singleton<DistrictManager>.instance;
            ushort iMainGateID = districtManager.m_parks.m_buffer[m_InstanceID.Park].m_mainGate;
            // The academic year is found through the event index stored on the main gate building.
            ushort iEventID = Singleton<BuildingManager>.instance.m_buildings.m_buffer[iMainGateID].m_eventIndex;
            EventData eventData = Singleton<EventManager>.instance.m_events.m_buffer[iEventID];

            // The cast yields null when the event's AI is not AcademicYearAI, and then the year
            // progress and its tooltip keep their previous values.
            var academicYear = eventData.Info.m_eventAI as AcademicYearAI;
            if (academicYear != null)
            {
                float value = academicYear.GetYearProgress(iEventID, ref Singleton<EventManager>.instance.m_events.m_buffer[iEventID]);
                this.m_academicYearProgress.value = value;
                // Example: progress 0.75 gives 0.75 / 1.5 = 0.5, times 60 = 30 after rounding, and
                // 40 - 30 = 10 is formatted into the ends-in text.
                this.m_progressTooltipLabel.text = LocaleFormatter.FormatGeneric("CAMPUSPANEL_PROGRESS_ENDSIN", new object[] { 40f - Mathf.RoundToInt((value / 1.5f) * 60f) });
            }
            int iVarsityAttractiveness = districtManager.m_parks.m_buffer[m_InstanceID.Park].GetVarsityAttractiveness();


            //Campus Attractiveness
            this.m_labelAttractivenessBuildings.text = districtManager.m_parks.m_buffer[m_InstanceID.Park].GetBuildingsAttractiveness().ToString();
            this.m_labelAttractivenessVS.text = iVarsityAttractiveness.ToString();
            this.m_labelAttractivenessTotal.text = districtManager.m_parks.m_buffer[m_InstanceID.Park].GetCampusAttractiveness().ToString();

            this.m_studentCapacityLabel.text = StringUtils.SafeFormat(Locale.Get("CAMPUSPANEL_STUDENTCAPACITY"), new object[] { districtManager.m_parks.m_buffer[m_InstanceID.Park].m_studentCount, districtManager.m_parks.m_buffer[m_InstanceID.Park].m_studentCapacity });
            this.m_reputationLabel.text = LocaleFormatter.FormatGeneric("CAMPUSPANEL_REP", new object[] { Locale.Get("CAMPUSLEVEL", districtManager.m_parks.m_buffer[m_InstanceID.Park].m_parkLevel.ToString()) });

            // The enum level as a number, used both as the max-level test and as the index into
            // m_campusLevelInfo.
            int iCurrentCampusLevel = (byte) districtManager.m_parks.m_buffer[m_InstanceID.Park].m_parkLevel;

            // Below level 5 each bar runs from the current level's requirement to the next
            // level's. At level 5 there is no next entry, so 0 is passed as max and
            // UpdateLevelProgressBar treats that as top level.
            bool isNotMaxCampusLevel = iCurrentCampusLevel < 5;
            if (isNotMaxCampusLevel)
            {
                var campusLevelInfoCurrent = districtManager.m_properties.m_parkProperties.m_campusLevelInfo[iCurrentCampusLevel];
                var campusLevelInfoNext = districtManager.m_properties.m_parkProperties.m_campusLevelInfo[iCurrentCampusLevel + 1];
                // Example: current requirement 5, next 10 and 7 works gives a bar at (7 - 5) / (10
                // - 5) = 0.4.
                UpdateLevelProgressBar("CAMPUSPANEL_ACADEMICWORKS", this.m_progressLabelAcademicWorks, this.m_barAcademicWorks, districtManager.m_parks.m_buffer[m_InstanceID.Park].m_academicWorksData.m_worksCount, campusLevelInfoCurrent.m_academicWorksRequirement, campusLevelInfoNext.m_academicWorksRequirement, this.m_warningAcademicWorks);
                UpdateLevelProgressBar("CAMPUSPANEL_PROGRESSSTUDENTCOUNT", this.m_progressLabelStudentCount, this.m_barStudentCount, (int)districtManager.m_parks.m_buffer[m_InstanceID.Park].m_studentCount, campusLevelInfoCurrent.m_studentsRequirement, campusLevelInfoNext.m_studentsRequirement, this.m_warningStudentCount);
                UpdateLevelProgressBar("CAMPUSPANEL_CAMPUSATTRACTIVENESS", this.m_progressLabelCampusAttractiveness, this.m_barCampusAttractiveness, districtManager.m_parks.m_buffer[m_InstanceID.Park].GetCampusAttractiveness(), campusLevelInfoCurrent.m_attractivenessRequirement, campusLevelInfoNext.m_attractivenessRequirement, this.m_warningCampusAttractiveness);
            }
            else
            {
                var campusLevelInfo = districtManager.m_properties.m_parkProperties.m_campusLevelInfo[iCurrentCampusLevel];
                UpdateLevelProgressBar("CAMPUSPANEL_ACADEMICWORKS", this.m_progressLabelAcademicWorks, this.m_barAcademicWorks, districtManager.m_parks.m_buffer[m_InstanceID.Park].m_academicWorksData.m_worksCount, campusLevelInfo.m_academicWorksRequirement, 0, this.m_warningAcademicWorks);
                UpdateLevelProgressBar("CAMPUSPANEL_PROGRESSSTUDENTCOUNT", this.m_progressLabelStudentCount, this.m_barStudentCount, (int)districtManager.m_parks.m_buffer[m_InstanceID.Park].m_studentCount, campusLevelInfo.m_studentsRequirement, 0, this.m_warningStudentCount);
                UpdateLevelProgressBar("CAMPUSPANEL_CAMPUSATTRACTIVENESS", this.m_progressLabelCampusAttractiveness, this.m_barCampusAttractiveness, districtManager.m_parks.m_buffer[m_InstanceID.Park].GetCampusAttractiveness(), campusLevelInfo.m_attractivenessRequirement, 0, this.m_warningCampusAttractiveness);
            }

            // The next-level heading and its divider only make sense below the top level.
            this.m_lineUpper.isVisible = isNotMaxCampusLevel;
            this.m_labelNextLevel.isVisible = isNotMaxCampusLevel;

            // The wage sum is divided by 100 before formatting, the same scaling used for the
            // other campus costs here.
            int iWagesAcademicStaff = districtManager.m_parks.m_buffer[m_InstanceID.Park].CalculateAcademicStaffWages() / 100;
            string iWagesAcademicStaffString = FormatMoney(iWagesAcademicStaff);

            this.m_upkeepAcademicStaff.text = iWagesAcademicStaffString;
            this.m_upkeepAcademicStaff.tooltip = LocaleFormatter.FormatGeneric("CAMPUSPANEL_ACADEMICSTAFF_COST", new object[] { iWagesAcademicStaffString});

            // Each part is rounded separately and the total is rounded from their unrounded sum,
            // so the shown parts need not add up. Example: 1.4 + 1.4 + 1.4 shows 1% each and a
            // total of 4%.
            float baseAcademicWorkChance = Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_academicWorkBaseChance;
            float academicWorkStaffChance, academicWorkBuildingChance;
            districtManager.m_parks.m_buffer[m_InstanceID.Park].CalculateAcademicWorkChance(out academicWorkStaffChance, out academicWorkBuildingChance);

            this.m_worksBaseChance.text = Mathf.RoundToInt(baseAcademicWorkChance) + "%";
            this.m_worksAcademicStaff.text = Mathf.RoundToInt(academicWorkStaffChance) + "%";
            this.m_worksBuildings.text = Mathf.RoundToInt(academicWorkBuildingChance) + "%";
            this.m_chanceLabel.text = Mathf.RoundToInt(baseAcademicWorkChance + academicWorkStaffChance + academicWorkBuildingChance) + "%";

            // The research grant price is the campus property times 100. The buy button is enabled
            // only when PeekResource returns the full price, and otherwise it carries a
            // not-enough-money tooltip.
            int researchGrantPrice = Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_researchGrantPrice * 100;
            bool hasEnoughMoney = Singleton<EconomyManager>.instance.PeekResource(EconomyManager.Resource.Construction, researchGrantPrice) == researchGrantPrice;
            this.m_buttonBuyResearchGrant.isEnabled = hasEnoughMoney;
            this.m_buttonBuyResearchGrant.tooltip = hasEnoughMoney ? string.Empty : Locale.Get("CAMPUSPANEL_NOTENOUGHMONEY");

            uint finalTicketIncome = districtManager.m_parks.m_buffer[m_InstanceID.Park].m_finalTicketIncome;
            // Final ticket income is formatted as a whole money amount without further scaling.
            this.m_tuitionNumber.text = finalTicketIncome.ToString(Settings.moneyFormatNoCents, LocaleManager.cultureInfo);

            // Tuition counts as flowing only while the main gate has a production rate above zero
            // and is not collapsed. Otherwise the no-tuition warning appears.
            bool hasIncome = BuildingManager.instance.m_buildings.m_buffer[districtManager.m_parks.m_buffer[m_InstanceID.Park].m_mainGate].m_productionRate > 0 && (BuildingManager.instance.m_buildings.m_buffer[districtManager.m_parks.m_buffer[m_InstanceID.Park].m_mainGate].m_flags & Building.Flags.Collapsed) == Building.Flags.None;
            this.m_warningNoTuition.isVisible = !hasIncome;

            //Upkeep Costs
            float iExpensesBuildingUpkeep = districtManager.GetCampusExpenses(m_InstanceID.Park) * 0.0016f;
            // Building upkeep is the campus expenses times 0.0016, e.g. 100000 becomes 160, and is
            // kept as a float for the total below.
            this.m_expensesBuildingUpkeep.text = iExpensesBuildingUpkeep.ToString(Settings.moneyFormatNoCents, LocaleManager.cultureInfo);

            ulong expensesWinnings;
            int expensesCoaches, expensesCheerleaders, expensesVarsityPolicyLiabilities;
            ulong expensesTotalVarsity;
            // Only the total of the five outputs is used here. The varsity tab shows the breakdown
            // through RefreshVarsityExpensesInfo.
            districtManager.m_parks.m_buffer[m_InstanceID.Park].CalculateVarsityExpenses(out expensesWinnings, out expensesCoaches, out expensesCheerleaders, out expensesVarsityPolicyLiabilities, out expensesTotalVarsity);
            long expensesVarsityLiabilitiesTotal = (long)expensesTotalVarsity;
            this.m_expensesVS.text = expensesVarsityLiabilitiesTotal.ToString(Settings.moneyFormatNoCents, LocaleManager.cultureInfo);

            int iExpensesAcademicStaff = districtManager.m_parks.m_buffer[m_InstanceID.Park].CalculateAcademicStaffWages() / 100;            
            this.m_expensesAcademicStaff.text = iExpensesAcademicStaff.ToString(Settings.moneyFormatNoCents, LocaleManager.cultureInfo);
            
            int iExpensesPolicies = (int) districtManager.m_parks.m_buffer[m_InstanceID.Park].CalculatePolicyExpenses();
            this.m_expensesPolicies.text = iExpensesPolicies.ToString(Settings.moneyFormatNoCents, LocaleManager.cultureInfo);
            
            // The upkeep total adds building upkeep, the varsity total, academic staff wages and
            // policy costs as a float before formatting, e.g. 160 + 500 + 300 + 40 = 1000.
            this.m_upkeepNumber.text = (iExpensesBuildingUpkeep + expensesVarsityLiabilitiesTotal + iWagesAcademicStaff + iExpensesPolicies).ToString(Settings.moneyFormatNoCents, LocaleManager.cultureInfo);
            
            // Level bars and the varsity tab are refreshed last, after all other figures for this
            // update.
            this.m_progressBarUpdater.Update(m_InstanceID.Park);
            RefreshVarsityTab();            
        }
    }
    /// <summary>
    /// Sets one requirement row in three cases. With max 0 and value at least min (top level, met)
    /// it is green text showing value/min with an empty bar. With value at least min it shows
    /// value/max, normal color and the fraction of the way to max, or green with a full bar once
    /// max is reached. With value below min it is red, empty, shows the lose-level tooltip and the
    /// warning sprite.
    /// </summary>
    private void UpdateLevelProgressBar(string localeID, UILabel label, UIProgressBar progressBar, int value, int min, int max, UISprite warningSprite)
    {
        // A max of 0 only comes from the top-level branch of UpdateBindings. The progress color is
        // left as it was because the bar is empty.
        if (max == 0 && value >= min)
        {
            label.text = LocaleFormatter.FormatGeneric(localeID, new object[] { value, min });
            label.textColor = this.m_progressColorGood;
            progressBar.value = 0f;
            label.tooltipLocaleID = string.Empty;
            warningSprite.isVisible = false;
        }
        else if (value >= min)
        {
            if (value < max)
            {
                label.textColor = this.m_progressColorNormal;
                progressBar.progressColor = this.m_progressColorNormal;
                // Fraction of the way from this level's requirement to the next. Example: min 100,
                // max 300, value 250 gives 150 / 200 = 0.75.
                int progress = value - min;
                int range = max - min;
                progressBar.value = (float)progress / (float)range;
            }
            else
            {
                label.textColor = this.m_progressColorGood;
                progressBar.progressColor = this.m_progressColorGood;
                progressBar.value = 1f;
            }
            label.text = LocaleFormatter.FormatGeneric(localeID, new object[] { value, max });
            label.tooltipLocaleID = string.Empty;
            warningSprite.isVisible = false;
        }
        else
        {
            // Falling below the current level's own requirement is the case that warns of losing a
            // level, so the bar is shown empty.
            label.textColor = this.m_progressColorBad;
            label.text = LocaleFormatter.FormatGeneric(localeID, new object[] { value, min });
            progressBar.progressColor = this.m_progressColorBad;
            progressBar.value = 0f;
            label.tooltipLocaleID = "CAMPUSPANEL_LOSELEVELWARNING";
            warningSprite.isVisible = true;
        }
    }

    /// <summary>
    /// Returns an empty string unless the target is a park with a nonzero id.
    /// </summary>
    private string GetName()
    {
        if (this.m_InstanceID.Type == InstanceType.Park && this.m_InstanceID.Park != 0)
        {
            return Singleton<DistrictManager>.instance.GetParkName(this.m_InstanceID.Park);
        }
        return string.Empty;
    }

    /// <summary>
    /// Trade school, liberal arts and university campuses get their own sub-bar icons, and any
    /// other park type gets the generic education icon.
    /// </summary>
    private string GetCampusIconName()
    {
        switch (Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_parkType)
        {
            case DistrictPark.ParkType.TradeSchool:
                return "SubBarCampusAreaTradeSchool";
            case DistrictPark.ParkType.LiberalArts:
                return "SubBarCampusAreaLiberalArts";
            case DistrictPark.ParkType.University:
                return "SubBarCampusAreaUniversity";
            default:
                return "ToolbarIconEducation";
        }
    }

    /// <summary>
    /// Renaming runs as a coroutine so the panel can wait for the simulation thread to apply the
    /// new name.
    /// </summary>
    private void OnRename(UIComponent comp, string text)
    {
        StartCoroutine(this.SetName(text));
    }

    /// <summary>
    /// Waits on the queued SetParkName task, then reads the name back. The varsity label is rebuilt
    /// because non-university campuses include the campus name in it.
    /// </summary>
    private IEnumerator SetName(string newName)
    {
        if (Singleton<SimulationManager>.exists)
        {
            if (this.m_InstanceID.Type == InstanceType.Park && this.m_InstanceID.Park != 0)
            {
                AsyncTask<bool> task = Singleton<SimulationManager>.instance.AddAction<bool>(Singleton<DistrictManager>.instance.SetParkName(this.m_InstanceID.Park, newName));
                yield return task.WaitTaskCompleted(this);
            }
            m_campusName.text = GetName(); //update name in case of incorrect input (too long etc..)
            UpdateVarsityName(Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_varsityIdentityIndex);
        }
    }

    /// <summary>
    /// Public entry for other code to switch tabs, and it goes through the same selectedIndex path
    /// that raises OnTabIndexChanged.
    /// </summary>
    public void SetTabstripSelectedIndex(int index)
    {
        m_tabstrip.selectedIndex = index;
    }

    /// <summary>
    /// Only tab index 3 triggers a varsity refresh on selection. UpdateBindings keeps it current
    /// while it stays selected.
    /// </summary>
    private void OnTabIndexChanged(UIComponent component, int index)
    {
        if (index == 3)
        {
            RefreshVarsityData();
        }
    }

    /// <summary>
    /// Rebuilds every text that comes from the locale. GenerateIdentityList re-sorts the names, so
    /// the campus's identity is selected again at its new position, without being set again.
    /// </summary>
    private void OnLocaleChanged()
    {
        // Slider labels and the research grant panel hold locale text, so they are rebuilt first
        // with the same values.
        RefreshVarsitySliders();
        RefreshResearchGrantPanel();
        UpdateVarsityName(Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_varsityIdentityIndex);
        this.m_labelAcademicStaff.text = LocaleFormatter.FormatGeneric("CAMPUSPANEL_ACADEMICSTAFF_COUNT", new object[] { this.m_sliderAcademicStaff.value.ToString() });

        int iWagesAcademicStaff = Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].CalculateAcademicStaffWages() / 100;
        string iWagesAcademicStaffString = FormatMoney(iWagesAcademicStaff);
        this.m_upkeepAcademicStaff.tooltip = LocaleFormatter.FormatGeneric("CAMPUSPANEL_ACADEMICSTAFF_COST", new object[] { iWagesAcademicStaffString });
        // Tooltip offsets are recomputed from the new label and tooltip sizes, using the same
        // formulas as Start.
        this.m_academicworksTooltip.arbitraryPivotOffset = new Vector2(0, -m_academicworksTooltip.height - 25);
        this.m_progressTooltip.arbitraryPivotOffset = new Vector2(m_academicYearLabel.width + 10, 0);

        GenerateIdentityList();
        m_dropDownVarsityIdentity.eventSelectedIndexChanged -= OnVarsityIdentityChanged;
        m_dropDownVarsityIdentity.selectedIndex = Array.IndexOf(m_identityOrder, Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_varsityIdentityIndex);
        m_dropDownVarsityIdentity.eventSelectedIndexChanged += OnVarsityIdentityChanged;
        // Relabels existing policy rows. SetTemplateListValues skips rows that already have
        // handlers, so clicks are not doubled.
        InitPolicies();
        RefreshAllPolicyTooltips();
    }

    /// <summary>
    /// The new year can change works, grants and levels, so the whole target is reloaded.
    /// </summary>
    public void OnAcademicYearEnded()
    {
        OnSetTarget();
    }

    /// <summary>
    /// Collects every park index that has flags set, is a campus and has a main gate. The report
    /// panel opens with that list and the current park.
    /// </summary>
    public void OnOpenPastYearReports()
    {
        AcademicYearReportPanel reportPanel = UIView.library.Get<AcademicYearReportPanel>("AcademicYearReportPanel");
        List<byte> campusIDs = new List<byte>();
        // The loop counter is a byte, matching the List<byte> of park ids passed to the report
        // panel.
        for (byte index = 0; index < Singleton<DistrictManager>.instance.m_parks.m_buffer.Length; index++)
        {
            if (Singleton<DistrictManager>.instance.m_parks.m_buffer[index].m_flags != DistrictPark.Flags.None && Singleton<DistrictManager>.instance.m_parks.m_buffer[index].IsCampus && Singleton<DistrictManager>.instance.m_parks.m_buffer[index].m_mainGate != 0)
            {
                campusIDs.Add(index);
            }
        }
        reportPanel.PopupPanel(campusIDs, m_InstanceID.Park, true);
    }

    #region FomatMoney Methods
    /// <summary>
    /// All overloads cast to ulong and format without cents. A float is truncated toward zero, e.g.
    /// 12.9 shows as 12.
    /// </summary>
    private string FormatMoney(float money)
    {
        return FormatMoney((ulong)money);
    }

    private string FormatMoney(int money)
    {
        return FormatMoney((ulong)money);
    }

    private string FormatMoney(ulong money)
    {
        return money.ToString(Settings.moneyFormatNoCents, LocaleManager.cultureInfo);
    }
    #endregion

    #region UIPolicies methods
    /// <summary>
    /// Fills both policy lists. It runs in Start and again on each locale change to refresh the
    /// names.
    /// </summary>
    private void InitPolicies()
    {
        SetTemplateListValues(CAMPUS_AREA_POLICYID, m_PoliciesList);
        SetTemplateListValues(CAMPUS_AREA_VARSITY_POLICYID, m_PoliciesList2);
    }

    /// <summary>
    /// Sizes the list to the group's policy count and fills each row. Sprite names are built from
    /// the enum name, e.g. IconPolicyX plus Disabled, Hovered or Pressed, and both buttons carry
    /// the enum value in objectUserData for OnPolicyClicked. Example: 3 existing rows and 5
    /// policies gives handlers only to rows 3 and 4.
    /// </summary>
    private void SetTemplateListValues(string policyIndetifier, UITemplateList<UIPanel> templateList)
    {
        PositionData<DistrictPolicies.Policies>[] policies = Utils.GetOrderedEnumData<DistrictPolicies.Policies>(policyIndetifier);
        int rowsWithHandlers = templateList.items.Count;
        templateList.SetItemCount(policies.Length);
        for (int i = 0; i < templateList.items.Count; i++)
        {
            string enumName = policies[i].enumName;
            UILabel nameLabel = templateList.items[i].Find<UILabel>("PolicyName");
            UIButton spriteButton = templateList.items[i].Find<UIButton>("PolicySpriteButtonForeground");
            UIButton textButton = templateList.items[i].Find<UIButton>("PolicyButton");
            nameLabel.text = Locale.Get("POLICIES", enumName);
            spriteButton.normalFgSprite = "IconPolicy" + enumName;
            spriteButton.disabledFgSprite = "IconPolicy" + enumName + "Disabled";
            spriteButton.hoveredFgSprite = "IconPolicy" + enumName + "Hovered";
            spriteButton.pressedFgSprite = "IconPolicy" + enumName + "Pressed";
            spriteButton.objectUserData = policies[i].enumValue;
            textButton.objectUserData = policies[i].enumValue;
            // InitPolicies runs again on every locale change: only the rows added now get handlers.
            if (i < rowsWithHandlers)
            {
                continue;
            }
            // Both buttons of a row toggle the policy. The handler reads the policy from the
            // clicked button's objectUserData when it fires, so relabeling a row later changes
            // which policy it toggles.
            spriteButton.eventClick += delegate (UIComponent c, UIMouseEventParameter e)
            {
                OnPolicyClicked(c, policyIndetifier);
            };
            textButton.eventClick += delegate (UIComponent c, UIMouseEventParameter e)
            {
                OnPolicyClicked(c, policyIndetifier);
            };
        }
    }

    /// <summary>
    /// The set-or-unset decision is made on the simulation thread at the moment the action runs, so
    /// it always flips the current state. The list refresh is dispatched back to the main thread
    /// afterwards so the buttons show the new state.
    /// </summary>
    protected void TogglePolicy(DistrictPolicies.Policies policy)
    {
        Singleton<SimulationManager>.instance.AddAction(delegate
        {
            if (Singleton<DistrictManager>.instance.IsParkPolicySet(policy, m_InstanceID.Park))
            {
                Singleton<DistrictManager>.instance.UnsetParkPolicy(policy, m_InstanceID.Park);
            }
            else
            {
                Singleton<DistrictManager>.instance.SetParkPolicy(policy, m_InstanceID.Park);
            }
            ThreadHelper.dispatcher.Dispatch(delegate
            {
                RefreshPolicyLists();
            });
        });
    }
    /// <summary>
    /// Chooses the explanation shown for an unavailable policy. Campus policies use their milestone
    /// progress text, the two sports policies use the varsity-disabled text, and SponsorshipDeal
    /// uses the sponsor-locked text when the level rule applies and varsity-disabled otherwise. Any
    /// other policy gives an empty colored span.
    /// </summary>
    private string GetUnlockText(DistrictPolicies.Policies policy, bool isLockedSponsorPolicy)
    {
        string unlockText = string.Empty;
        switch (policy)
        {
            case DistrictPolicies.Policies.StudentHealthcare:
            case DistrictPolicies.Policies.FreeLunch:
            case DistrictPolicies.Policies.VisitingScholars:
            case DistrictPolicies.Policies.UniversalEducation:
                {
                    // The inner overload returns null when the policy is unlocked or UnlockManager
                    // is missing, and concatenating null yields an empty string.
                    unlockText = GetUnlockText(policy);
                    break;
                }
            case DistrictPolicies.Policies.FreeFanMerchandise:
            case DistrictPolicies.Policies.VarsitySportsAds:
                {
                    unlockText = Locale.Get("CAMPUSPANEL_VARSITYSPORTS_DISABLED");
                    break;
                }
            case DistrictPolicies.Policies.SponsorshipDeal:
                {
                    unlockText = isLockedSponsorPolicy ? Locale.Get("CAMPUSPANEL_VARSITYSPORTS_SPONSORLOCKED") : Locale.Get("CAMPUSPANEL_VARSITYSPORTS_DISABLED");
                    break;
                }
                default:
                break;
        }
        return "<color #f4a755>" + unlockText + "</color>";
    }

    /// <summary>
    /// Returns the milestone's localized progress description in the same highlight color while the
    /// milestone is locked, and null otherwise.
    /// </summary>
    private string GetUnlockText(DistrictPolicies.Policies policy)
    {
        if (Singleton<UnlockManager>.exists)
        {
            MilestoneInfo unlockMilestone = Singleton<UnlockManager>.instance.GetMilestone(policy);
            if (!ToolsModifierControl.IsUnlocked(unlockMilestone))
            {
                return "<color #f4a755>" + unlockMilestone.GetLocalizedProgress().m_description + "</color>";
            }
        }
        return null;
    }

    /// <summary>
    /// Sets the tooltip for each row. Locked or disabled policies get the plain default balloon
    /// reading name, a dash and the unlock reason; others get the policies tooltip box with a title
    /// and detail text. Nothing changes when UnlockManager does not exist.
    /// </summary>
    private void RefreshPolicyTooltips(string policyIndetifier, UITemplateList<UIPanel> templateList)
    {
        PositionData<DistrictPolicies.Policies>[] policies = Utils.GetOrderedEnumData<DistrictPolicies.Policies>(policyIndetifier);
        for (int i = 0; i < templateList.items.Count; i++)
        {
            UIButton textButton = templateList.items[i].Find<UIButton>("PolicyButton");
            UIButton spriteButton = templateList.items[i].Find<UIButton>("PolicySpriteButtonForeground");
            DistrictPolicies.Policies policy = policies[i].enumValue;
            if (Singleton<UnlockManager>.exists)
            {
                // Every varsity policy counts as disabled without arenas. SponsorshipDeal is also
                // disabled below campus level 4, in either list.
                bool disableVarsityPolicies = policyIndetifier == CAMPUS_AREA_VARSITY_POLICYID && Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].GetArenasCount() == 0;
                bool disableSponorshipPolicy = (policy == DistrictPolicies.Policies.SponsorshipDeal && (byte)Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_parkLevel < 4);
                bool showTooltipBalloon = disableVarsityPolicies || disableSponorshipPolicy || (((policy == DistrictPolicies.Policies.VisitingScholars) || (policy == DistrictPolicies.Policies.UniversalEducation)) && !ToolsModifierControl.IsUnlocked(policy));
                textButton.tooltipBox = spriteButton.tooltipBox = showTooltipBalloon ? defaultTooltip : policiesTooltip;
                textButton.tooltip = spriteButton.tooltip = showTooltipBalloon ? Locale.Get("POLICIES", policies[i].enumName) + " - " + GetUnlockText(policy, disableSponorshipPolicy) :  TooltipHelper.Format(new string[]
                                    {
                                    "title", Locale.Get("POLICIES", policies[i].enumName),
                                    "text", Locale.Get("POLICIES_DETAIL", policies[i].enumName)
                                    });
            }
        }
    }

    /// <summary>
    /// Refreshes enabled state, colors and tooltips for both groups, in the same order as
    /// InitPolicies.
    /// </summary>
    private void RefreshPolicyLists()
    {
        RefreshPolicies(CAMPUS_AREA_POLICYID, m_PoliciesList);
        RefreshPolicies(CAMPUS_AREA_VARSITY_POLICYID, m_PoliciesList2);
    }

    /// <summary>
    /// Row i is assumed to hold policies[i], so the list must have been sized by
    /// SetTemplateListValues for the same group key.
    /// </summary>
    private void RefreshPolicies(string policyIdentifier, UITemplateList<UIPanel> templateList)
    {
        bool hasSportsArenas = Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].GetArenasCount() != 0;
        PositionData<DistrictPolicies.Policies>[] policies = Utils.GetOrderedEnumData<DistrictPolicies.Policies>(policyIdentifier);
        for (int i = 0; i < templateList.items.Count; i++)
        {
            UIPanel panel = templateList.items[i];
            UIButton textButton = panel.Find<UIButton>("PolicyButton");
            UIButton normalSpriteButton = panel.Find<UIButton>("PolicySpriteButton");
            UIButton foregroundSpriteButton = panel.Find<UIButton>("PolicySpriteButtonForeground");
            DistrictPolicies.Policies policy = policies[i].enumValue;
            bool enabled;
            if (policyIdentifier == CAMPUS_AREA_VARSITY_POLICYID)
            {
                // Varsity rules: every policy needs arenas, and SponsorshipDeal also needs campus
                // level 4 or higher. Example: arenas at level 3 leaves SponsorshipDeal disabled
                // and the others enabled.
                enabled = (policy == DistrictPolicies.Policies.SponsorshipDeal) ? hasSportsArenas && (byte)Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_parkLevel >= 4 : hasSportsArenas;
                foregroundSpriteButton.isEnabled = enabled;
                normalSpriteButton.isEnabled = enabled;
                textButton.isEnabled = enabled;
                // With no arenas, each varsity policy is unset, on the simulation thread.
                if (!hasSportsArenas)
                {
                    // The park id is copied to a local before queuing, so the unset applies to the
                    // park shown now even if the panel targets another park before the action
                    // runs.
                    byte park = m_InstanceID.Park;
                    Singleton<SimulationManager>.instance.AddAction(delegate
                    {
                        Singleton<DistrictManager>.instance.UnsetParkPolicy(policy, park);
                    });
                }
            }

            if (policyIdentifier == CAMPUS_AREA_POLICYID)
            {
                // In the main campus group only VisitingScholars and UniversalEducation depend on
                // being unlocked; every other policy stays enabled.
                enabled = (policy == DistrictPolicies.Policies.VisitingScholars || (policy == DistrictPolicies.Policies.UniversalEducation)) ? ToolsModifierControl.IsUnlocked(policy) : true;
                foregroundSpriteButton.isEnabled = enabled;
                normalSpriteButton.isEnabled = enabled;
                textButton.isEnabled = enabled;
            }
            
            // The text button and the background sprite button show active or inactive color from
            // the policy's current set state. The foreground sprite keeps its own sprites.
            ColorPolicyButton(textButton, Singleton<DistrictManager>.instance.IsParkPolicySet(policy, m_InstanceID.Park) ? m_policyActiveColor : m_policyInactiveColor);
            ColorPolicyButton(normalSpriteButton, Singleton<DistrictManager>.instance.IsParkPolicySet(policy, m_InstanceID.Park) ? m_policyActiveColor : m_policyInactiveColor);
        }
        RefreshPolicyTooltips(policyIdentifier, templateList);
    }

    private void RefreshAllPolicyTooltips()
    {
        RefreshPolicyTooltips(CAMPUS_AREA_POLICYID, m_PoliciesList);
        RefreshPolicyTooltips(CAMPUS_AREA_VARSITY_POLICYID, m_PoliciesList2);
    }

    /// <summary>
    /// One color for the normal, focused, hovered and pressed states, so the button keeps its
    /// active or inactive color under the mouse.
    /// </summary>
    private void ColorPolicyButton(UIButton b, Color c)
    {
        b.color = c;
        b.focusedColor = c;
        b.hoveredColor = c;
        b.pressedColor = c;
        
    }

    /// <summary>
    /// The policy comes from the objectUserData set in SetTemplateListValues.
    /// </summary>
    private void OnPolicyClicked(UIComponent comp, string policyIndetifier)
    {
        DistrictPolicies.Policies policy = (DistrictPolicies.Policies)comp.objectUserData;
        TogglePolicy(policy);
    }
    #endregion

    #region Research Grant related methods
    /// <summary>
    /// Three outcomes. With works available and m_grantType 0, it fills the dropdown and price and
    /// shows the selection panel. With works available and a grant already chosen, it shows which
    /// grant was chosen. With no works left, it shows the all-achieved text. Dropdown and
    /// chosen-grant names use the locale key of park type name plus work type name.
    /// </summary>
    private void RefreshResearchGrantPanel()
    {
        AcademicWorksData.AreAcademicWorksAvailable(ref Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_academicWorksData, Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_parkType, this.m_availableWorkTypes);
        bool showGrantOptions = false;
        if (this.m_availableWorkTypes.Count > 0)
        {
            if (Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_grantType == 0)
            {
                var dropdownItems = new string[m_availableWorkTypes.Count];
                for (int i = 0; i < dropdownItems.Length; i++)
                {
                    dropdownItems[i] = Locale.Get("ACADEMICWORKTYPE", (Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_parkType.ToString() + this.m_availableWorkTypes[i].ToString()));
                }
                // Resetting the selection to 0 on each refresh keeps the dropdown index valid for
                // the rebuilt m_availableWorkTypes.
                this.m_dropdownWorkType.items = dropdownItems;
                this.m_dropdownWorkType.selectedIndex = 0;
                this.m_labelGrantPrice.text = LocaleFormatter.FormatCost(Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_researchGrantPrice * 100, false);
                showGrantOptions = true;
            }
            else
            {
                showGrantOptions = false;
                this.m_labelNoGrantSelection.text = LocaleFormatter.FormatGeneric("CAMPUSPANEL_GRANTCHOSEN", new object[] { Locale.Get("ACADEMICWORKTYPE", (Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_parkType.ToString() + ((AcademicWorkGenericType)Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_grantType).ToString())) });
            }
        }
        else
        {
            showGrantOptions = false;
            this.m_labelNoGrantSelection.text = Locale.Get("CAMPUSPANEL_ALLWORKSACHIEVED");
        }
        this.m_panelGrantSelection.isVisible = showGrantOptions;
        this.m_labelNoGrantSelection.isVisible = !showGrantOptions;
    }

    /// <summary>
    /// The three lists come back in parallel, so index i of each describes the same work. Sprites
    /// are named AWIcon plus the atlas entry, and the tooltip is the name, a blank line and the
    /// description.
    /// </summary>
    private void RefreshAcademicWorksList(UITemplateList<UIPanel> uiList, AcademicWorksData worksData, DistrictPark.ParkType parkType)
    {
        List<string> atlasList = new List<string>();
        List<string> listWorkNames = new List<string>();
        List<string> listWorkDesc = new List<string>();

        AcademicWorksData.GetAllAvailableAcademicWorks(ref worksData, parkType, atlasList, listWorkNames, listWorkDesc);

        int i = 0;

        foreach (UIPanel item in uiList.SetItemCount(listWorkNames.Count))
        {
            UISprite thumbnailSprite = item.Find<UISprite>("WorkThumbnail");
            UILabel thumbnailText = item.Find<UILabel>("WorkName");
            thumbnailSprite.spriteName = "AWIcon" + atlasList[i];
            thumbnailText.text = listWorkNames[i];
            string tooltipText = listWorkNames[i] + Environment.NewLine + Environment.NewLine + listWorkDesc[i];
            item.tooltip = tooltipText;
            thumbnailText.tooltip = tooltipText;
            thumbnailSprite.tooltip = tooltipText;
            i++;
        }
    }

    /// <summary>
    /// Stores the chosen type on the park immediately, so the refresh that follows shows the
    /// chosen-grant label. The payment of the grant price times 100 is queued as a fee payment
    /// charged against the main gate building's class.
    /// </summary>
    public void OnBuyResearchGrant()
    {
        ushort iMainGateBuildingID = Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_mainGate;

        // The dropdown's selected index picks the work type from the list built in
        // RefreshResearchGrantPanel.
        Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_grantType = (byte)m_availableWorkTypes[this.m_dropdownWorkType.selectedIndex];
        RefreshResearchGrantPanel();
        Singleton<SimulationManager>.instance.AddAction(delegate
        {
            Singleton<EconomyManager>.instance.FetchResource(EconomyManager.Resource.FeePayment, Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_researchGrantPrice * 100, Singleton<BuildingManager>.instance.m_buildings.m_buffer[iMainGateBuildingID].Info.m_class);
        });
    }

    /// <summary>
    /// Updates the count label and the wage text at once, then stores the new count, cast to byte,
    /// on the simulation thread.
    /// </summary>
    private void OnAcademicStaffValueChanged(UIComponent component, float value)
    {
        this.m_labelAcademicStaff.text = LocaleFormatter.FormatGeneric("CAMPUSPANEL_ACADEMICSTAFF_COUNT", new object[] { this.m_sliderAcademicStaff.value.ToString() });
        int iWagesAcademicStaff = Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].CalculateAcademicStaffWages() / 100;
        string iWagesAcademicStaffString = FormatMoney(iWagesAcademicStaff);
        this.m_upkeepAcademicStaff.text = iWagesAcademicStaffString;
        this.m_upkeepAcademicStaff.tooltip = LocaleFormatter.FormatGeneric("CAMPUSPANEL_ACADEMICSTAFF_COST", new object[] { iWagesAcademicStaffString });
        Singleton<SimulationManager>.instance.AddAction(delegate
        {
            Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_academicStaffCount = (byte)value;
        });
    }
    #endregion

    #region Varsity Methods
    /// <summary>
    /// The names are sorted after translation, so dropdown positions may not match
    /// VARSITY_IDENTITIES order; m_identityOrder maps each position back to its identity.
    /// </summary>
    private void GenerateIdentityList()
    {
        List<string> identites = new List<string>();
        for (int i = 0; i < DistrictPark.VARSITY_IDENTITIES.Length; i++)
        {
            string teamName;
            // Identities without a translated team suffix keep their raw key as the dropdown text.
            if (Locale.Exists("CAMPUSPANEL_VARSITYSPORTS_TEAMSUFFIX", DistrictPark.VARSITY_IDENTITIES[i]))
            {
                teamName = Locale.Get("CAMPUSPANEL_VARSITYSPORTS_TEAMSUFFIX", DistrictPark.VARSITY_IDENTITIES[i]);
            }
            else
            {
                teamName = DistrictPark.VARSITY_IDENTITIES[i];
            }
            identites.Add(teamName);
        }
        List<string> unsortedIdentities = new List<string>(identites);
        identites.Sort();
        m_identityOrder = new int[identites.Count];
        for (int i = 0; i < identites.Count; i++)
        {
            // Example: names B, A, C sort to A, B, C, giving m_identityOrder {1, 0, 2}. If two
            // names are equal, IndexOf returns the first match, so both positions map to the same
            // identity.
            m_identityOrder[i] = unsortedIdentities.IndexOf(identites[i]);
        }
        m_dropDownVarsityIdentity.items = identites.ToArray();
    }

    /// <summary>
    /// Shows the varsity bonus capped at the campus maximum and rounded. Example: cap 20 and value
    /// 25 shows +20 in orange with the max-reached button visible; value 0 shows 0 and a negative
    /// value keeps its minus sign without a plus.
    /// </summary>
    private void UpdateTotalVarsityAttractivenessLabel(int varsityAttractiveness)
    {
        float attractivenessCap = Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_maxVarsityAttractivenessBonus;
        int attractivenessCapped = Mathf.RoundToInt(Mathf.Min(attractivenessCap, varsityAttractiveness));
        m_totalAttractiveness.text = (attractivenessCapped <= 0 ? string.Empty : "+") + attractivenessCapped;
        m_totalAttractiveness.textColor = varsityAttractiveness >= attractivenessCap ? new Color32(255, 150, 90, 255) : new Color32(255, 255, 255, 255);
        m_maxAttractivenessReachedButton.isVisible = varsityAttractiveness >= attractivenessCap;
    }

    /// <summary>
    /// Applies the identity at once on the UI, with sprites named from the identity key and colored
    /// with the park's stored varsity color, then queues the stored identity change. The argument
    /// is a VARSITY_IDENTITIES index, not a dropdown position.
    /// </summary>
    private void SetVarsityIdentity(int identityIndex)
    {        
        m_panelVarsityLogoThumbnailBackground.backgroundSprite = "VarsityIdentityLogo" + DistrictPark.VARSITY_IDENTITIES[identityIndex];
        m_panelVarsityLogoThumbnailForeground.backgroundSprite = "VarsityIdentityColorOverlay" + DistrictPark.VARSITY_IDENTITIES[identityIndex];
        m_buttonVarsityIdentityIconForeground.normalFgSprite = "VarsityIdentitySmallLogo" + DistrictPark.VARSITY_IDENTITIES[identityIndex];
        var campusColor = Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_varsityColor;
        m_buttonVarsityIdentityIconForeground.color = m_panelVarsityLogoThumbnailForeground.color = m_buttonVarsityIdentityIconForeground.pressedColor = m_buttonVarsityIdentityIconForeground.hoveredColor = campusColor;
        UpdateVarsityName(identityIndex);
        Singleton<SimulationManager>.instance.AddAction(delegate
        {
            Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].SetVarsityIdentity(m_InstanceID.Park, identityIndex);
        });        
    }

    /// <summary>
    /// University campuses use the city name before the team suffix, and other campuses use their
    /// own park name. The label is then fitted to a width of 460.
    /// </summary>
    private void UpdateVarsityName(int identityIndex)
    {
        string campusName = string.Empty;
        string suffix = Locale.Get("CAMPUSPANEL_VARSITYSPORTS_TEAMSUFFIX", DistrictPark.VARSITY_IDENTITIES[identityIndex]);
        if (Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_parkType == DistrictPark.ParkType.University)
        {
            campusName = Singleton<SimulationManager>.instance.m_metaData.m_CityName;                
        }
        else
        {
            campusName = GetName();
        }

        m_labelVarsityName.text = campusName + " " + suffix;

        //Ensure that we get 3 dots when too long!
        HelperUtils.EnsureStringComponentWidth(m_labelVarsityName, 460, "...", true);
    }

    /// <summary>
    /// Runs on every binding update. The tab is disabled with an explanatory tooltip when there are
    /// no arenas; otherwise, only while the varsity tab is selected, each sport tab shows only if
    /// that sport has arenas and the data is refreshed.
    /// </summary>
    private void RefreshVarsityTab()
    {
        var districtManager = Singleton<DistrictManager>.instance;
        bool hasSportsArenas = districtManager.m_parks.m_buffer[m_InstanceID.Park].GetArenasCount() != 0; ;
        m_tabVarsitySports.isEnabled = hasSportsArenas;
        m_tabVarsitySports.tooltip = hasSportsArenas ? string.Empty : Locale.Get("CAMPUSPANEL_VARSITYSPORTS_TABDISABLED");
        if (!hasSportsArenas)
        {
            return;
        }
        if (m_tabstrip.selectedIndex == m_tabVarsitySports.zOrder)
        {
            //Set active/inactive sports tabs
            m_tabBaseball.isVisible = districtManager.m_parks.m_buffer[m_InstanceID.Park].GetArenas(DistrictPark.SportIndex.Baseball).m_size != 0;
            m_tabBasketball.isVisible = districtManager.m_parks.m_buffer[m_InstanceID.Park].GetArenas(DistrictPark.SportIndex.Basketball).m_size != 0;
            m_tabFootball.isVisible = districtManager.m_parks.m_buffer[m_InstanceID.Park].GetArenas(DistrictPark.SportIndex.Football).m_size != 0;
            m_tabSwimming.isVisible = districtManager.m_parks.m_buffer[m_InstanceID.Park].GetArenas(DistrictPark.SportIndex.Swimming).m_size != 0;
            m_tabTrackAndField.isVisible = districtManager.m_parks.m_buffer[m_InstanceID.Park].GetArenas(DistrictPark.SportIndex.TrackAndField).m_size != 0;
            // If the selected sport lost its arenas, selection moves to the first sport in
            // SportIndex order that still has any.
            if (!m_tabsVarsitySports[m_tabstripVarsityMatchStats.selectedIndex].isVisible)
            {
                for (int i = 0; i < 5; i++)
                {
                    if (Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].GetArenas((DistrictPark.SportIndex)i).m_size != 0)
                    {
                        m_tabstripVarsityMatchStats.selectedIndex = i;
                        break;
                    }
                }
            }
            RefreshVarsityData();
        }
    }

    /// <summary>
    /// Nothing is read until loading has completed. The order matters because
    /// RefreshCheerleadingLabel overwrites the cheerleading text that RefreshVarsitySliders sets.
    /// </summary>
    private void RefreshVarsityData()
    {
        if (!LoadingManager.instance.m_loadingComplete)
        {
            return;
        }
        RefreshVarsitySliders();
        RefreshCheerleadingLabel();
        RefreshMatchInfo();
        RefreshVarsityIncomeInfo();
        RefreshVarsityExpensesInfo();
        RefreshVarsityAttractivenessInfo();
        RefreshVarsityTrophiesInfo();
    }

    /// <summary>
    /// Coach count is shown with no decimals and money with FormatMoney. The cheerleading label
    /// gets the per-arena budget here, which RefreshCheerleadingLabel replaces with the total when
    /// run by RefreshVarsityData.
    /// </summary>
    private void RefreshVarsitySliders()
    {
        m_labelVarsityCoachesCost.text = m_sliderVarsityCoaches.value.ToString("F0");
        m_labelVarsityTicketPrice.text = FormatMoney(m_sliderVarsityTicketPrice.value);
        m_labelVarsityCheerleaders.text = FormatMoney(m_sliderVarsityCheerleaders.value);
        m_labelVarsityCoachesCost.tooltip = LocaleFormatter.FormatGeneric("CAMPUSPANEL_VARSITYSPORTS_COACHCOSTTOOLTIP", new object[] { FormatMoney(1000) });
        m_labelVarsityCheerleaders.tooltip = LocaleFormatter.FormatGeneric("CAMPUSPANEL_VARSITYSPORTS_CHEERLEADINGTOOLTIP", new object[] { FormatMoney(m_sliderVarsityCheerleaders.value) });
    }

    private void RefreshCheerleadingLabel()
    {
        // Total cheerleading cost is budget times active arenas, e.g. 500 with 3 active arenas
        // shows 1500.
        int activeArenaCount = Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].GetActiveArenasCount();
        int cheerleadingPrice = Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_cheerleadingBudget * activeArenaCount;
        m_labelVarsityCheerleaders.text = FormatMoney(cheerleadingPrice);
    }

    /// <summary>
    /// Reads current-year results for the sport of the selected match-stats tab. The byte counts
    /// are summed as int, so e.g. 200 + 100 + 0 gives a total of 300.
    /// </summary>
    private void RefreshMatchInfo()
    {
        byte won = 0;
        byte lost = 0;
        byte cancelled = 0;
        ulong income = 0 ;
        ulong expenses = 0;
        Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_ledger.ReadVarsitySportsData(DistrictPark.AcademicYear.Current, (DistrictPark.SportIndex)this.m_tabstripVarsityMatchStats.selectedIndex, ref won, ref lost, ref cancelled, ref income, ref expenses);
        int iTotalMatches = won + lost + cancelled;
        m_matchesWon.text = won.ToString();
        m_matchesLost.text = lost.ToString();
        m_matchesCancelled.text = cancelled.ToString();
        this.m_matchesTotal.text = iTotalMatches.ToString();
    }

    private void RefreshVarsityIncomeInfo()
    {
        ulong iWinningsIncome;
        ulong iTicketIncome;
        ulong iTotalIncome;
        Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].CalculateVarsityIncome(out iWinningsIncome, out iTicketIncome, out iTotalIncome);
        // Each income is divided by 100 before formatting, e.g. 123456 shows as 1234.
        m_winningsIncome.text = FormatMoney(iWinningsIncome / 100);
        m_ticketIncome.text = FormatMoney(iTicketIncome / 100);
        m_totalIncome.text = FormatMoney(iTotalIncome / 100);
    }

    private void RefreshVarsityExpensesInfo()
    {
        ulong iUpkeepExpenses;
        ulong iTotalExpenses;
        int iCoachingExpenses;
        int iCheerleadingExpenses;
        int iPolicyExpenses;
        // The upkeep output is formatted directly, and the other four go through FormatMoney with
        // the same format.
        Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].CalculateVarsityExpenses(out iUpkeepExpenses, out iCoachingExpenses, out iCheerleadingExpenses, out iPolicyExpenses, out iTotalExpenses);
        m_upkeepExpenses.text = iUpkeepExpenses.ToString(Settings.moneyFormatNoCents, LocaleManager.cultureInfo);
        m_coachingExpenses.text = FormatMoney(iCoachingExpenses);
        m_cheerleadingExpenses.text = FormatMoney(iCheerleadingExpenses);
        m_policyExpenses.text = FormatMoney(iPolicyExpenses);
        m_totalExpenses.text = FormatMoney(iTotalExpenses);
    }

    private void RefreshVarsityAttractivenessInfo()
    {
        int iWinningsFame;
        int iLossesFame;
        int iCheerleadingFame;
        int iTrophiesFame;
        int iSportTypesFame;
        int iTotalVarsityAttractiveness;
        Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].CalculateVarsityAttractiveness(out iWinningsFame, out iLossesFame, out iCheerleadingFame, out iTrophiesFame, out iSportTypesFame, out iTotalVarsityAttractiveness);
        // Zero shows with no sign, losses are prefixed with a minus and every other component with
        // a plus.
        m_wonMatchesAttractiveness.text = (iWinningsFame == 0 ? string.Empty : "+") + iWinningsFame;
        m_lostMatchesAttractiveness.text = (iLossesFame == 0 ? string.Empty : "-") + iLossesFame;
        m_cheerleadingAttractiveness.text = (iCheerleadingFame == 0 ? string.Empty : "+") + iCheerleadingFame;
        m_trophiesAttractiveness.text = (iTrophiesFame == 0 ? string.Empty : "+") + iTrophiesFame;
        m_sportTypesAttractiveness.text = (iSportTypesFame == 0 ? string.Empty : "+") + iSportTypesFame;
        UpdateTotalVarsityAttractivenessLabel(iTotalVarsityAttractiveness);
    }

    private void RefreshVarsityTrophiesInfo()
    {
        int activeTrophies = Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_ledger.ReadActiveTrophyCount();
        int lifetimeTrophies = Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_lifetimeTrophies;
        this.m_activeTrophies.text = activeTrophies.ToString();
        this.m_lifetimeTrophies.text = lifetimeTrophies.ToString();
    }

    /// <summary>
    /// The identity icon and text buttons take input again once the dropdown list closes;
    /// OnIdentityDropDownOpen turns it off while the list is open.
    /// </summary>
    private void OnIdentityDropDownClose(UIDropDown dropdown, UIListBox popup, ref bool overridden)
    {
        this.m_buttonVarsityIdentityIconForeground.isInteractive = true;
        this.m_buttonVarsityIdentityText.isInteractive = true;
    }

    private void OnIdentityDropDownOpen(UIDropDown dropdown, UIListBox popup, ref bool overridden)
    {
        this.m_buttonVarsityIdentityIconForeground.isInteractive = false;
        this.m_buttonVarsityIdentityText.isInteractive = false;
    }

    /// <summary>
    /// Switching sport tabs only changes the match counts. Income, expenses and attractiveness are
    /// park-wide.
    /// </summary>
    private void OnMatchStatsTabClicked(UIComponent component, int value)
    {
        RefreshMatchInfo();
    }

    /// <summary>
    /// The varsity color icon and text buttons stop taking input while the color picker is open and
    /// take it again in OnColorPickerClose.
    /// </summary>
    private void OnColorPickerOpen(UIColorField dropdown, UIColorPicker popup, ref bool overridden)
    {
        this.m_buttonVarsityColorIconForeground.isInteractive = false;
        this.m_buttonVarsityColorText.isInteractive = false;
    }

    private void OnColorPickerClose(UIColorField dropdown, UIColorPicker popup, ref bool overridden)
    {
        this.m_buttonVarsityColorIconForeground.isInteractive = true;
        this.m_buttonVarsityColorText.isInteractive = true;
    }

    /// <summary>
    /// Keeps one hire time per coach slot in an array of 25 created on first use. Example: going
    /// from 2 to 4 coaches stamps slots 2 and 3 with the current game time; going from 4 to 1
    /// resets slots 1 to 3 to DateTime.MinValue. The hire times are written here on the UI side,
    /// and the count is written on the simulation thread.
    /// </summary>
    private void OnCoachesCountChanged(UIComponent component, float value)
    {
        if (Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_coachHireTimes == null)
        {
            Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_coachHireTimes = new DateTime[25];
        }
        int newCoachCount = (int)value;
        int iCurrentCoachCount = Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_coachCount;
        DateTime[] coachHireTimes = Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_coachHireTimes;
        if (newCoachCount > iCurrentCoachCount)
        {
            for (int i = iCurrentCoachCount; i < newCoachCount; i++)
            {
                coachHireTimes[i] = Singleton<SimulationManager>.instance.m_currentGameTime;
            }
        }
        else if (newCoachCount < iCurrentCoachCount)
        {
            for (int j = newCoachCount; j < iCurrentCoachCount; j++)
            {
                coachHireTimes[j] = DateTime.MinValue;
            }
        }
        Singleton<SimulationManager>.instance.AddAction(delegate
        {
            Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_coachCount = (byte)newCoachCount;
        });
        this.m_labelVarsityCoachesCost.text = newCoachCount.ToString("F0");
        this.m_labelVarsityCoachesCost.tooltip = LocaleFormatter.FormatGeneric("CAMPUSPANEL_VARSITYSPORTS_COACHCOSTTOOLTIP", new object[] { FormatMoney(1000) });
        RefreshVarsityExpensesInfo();
    }

    /// <summary>
    /// The cheerleading change needs two ordered simulation steps, so it runs as a coroutine.
    /// </summary>
    private void OnCheerleadingBudgetChanged(UIComponent component, float value)
    {
        StartCoroutine(SetCheerleadingBonus(value));
    }

    /// <summary>
    /// Applies a budget change in order. It updates the labels, measures the bonus at the old
    /// budget, waits for the new budget to be stored, measures again and waits while the difference
    /// is added to static attractiveness. Example: old bonus 4 and new bonus 7 adds 3; a lower
    /// budget adds a negative difference.
    /// </summary>
    private IEnumerator SetCheerleadingBonus(float amount)
    {
        DistrictManager districtManager = Singleton<DistrictManager>.instance;
        int arenaCount = Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].GetActiveArenasCount();
        int totalCost = (int)amount * arenaCount;
        string totalCostString = FormatMoney(totalCost);
        string singleCostString = FormatMoney(amount);
        this.m_labelVarsityCheerleaders.text = totalCostString;
        this.m_labelVarsityCheerleaders.tooltip = LocaleFormatter.FormatGeneric("CAMPUSPANEL_VARSITYSPORTS_CHEERLEADINGTOOLTIP", new object[] { singleCostString });
        int oldBonus = districtManager.m_parks.m_buffer[m_InstanceID.Park].CalculateCheerleadingAttractivenessBonus();
        AsyncAction action = Singleton<SimulationManager>.instance.AddAction(delegate
        {
            districtManager.m_parks.m_buffer[m_InstanceID.Park].m_cheerleadingBudget = (int)amount;
        });
        yield return action.WaitTaskCompleted(this);
        // Measured only after the first action completes, so it reflects the new budget.
        int newBonus = districtManager.m_parks.m_buffer[m_InstanceID.Park].CalculateCheerleadingAttractivenessBonus();
        int bonus = newBonus - oldBonus;
        action = Singleton<SimulationManager>.instance.AddAction(delegate
        {
            districtManager.m_parks.m_buffer[m_InstanceID.Park].ModifyStaticAttractiveness(bonus);
        });
        yield return action.WaitTaskCompleted(this);
        this.m_cheerleadingAttractiveness.text = (newBonus == 0 ? string.Empty : "+") + newBonus;
        this.m_cheerleadingExpenses.text = totalCostString;
        // The total label then goes through UpdateTotalVarsityAttractivenessLabel, which applies
        // the cap and sets the final text and color.
        int varsityAttractiveness = districtManager.m_parks.m_buffer[m_InstanceID.Park].GetVarsityAttractiveness();
        this.m_totalAttractiveness.text = (varsityAttractiveness == 0 ? string.Empty : (varsityAttractiveness < 0 ? "-" : "+")) + varsityAttractiveness;
        UpdateTotalVarsityAttractivenessLabel(varsityAttractiveness);
        RefreshVarsityExpensesInfo();
    }

    /// <summary>
    /// The label updates at once. The stored price is the slider value times 100 cast to ushort,
    /// e.g. 25 is stored as 2500.
    /// </summary>
    private void OnTicketPriceChanged(UIComponent component, float value)
    {
        m_labelVarsityTicketPrice.text = FormatMoney(value);
        Singleton<SimulationManager>.instance.AddAction(delegate
        {
            Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_ticketPrice = (ushort)(value * 100);
        });
    }

    /// <summary>
    /// Converts the dropdown position back to a VARSITY_IDENTITIES index through m_identityOrder
    /// before applying it.
    /// </summary>
    private void OnVarsityIdentityChanged(UIComponent component, int value)
    {
        this.SetVarsityIdentity(m_identityOrder[value]);
    }

    /// <summary>
    /// The new color is applied at once to the logo overlay and to both icon buttons in all their
    /// states, then stored for the park on the simulation thread.
    /// </summary>
    private void OnVarsityColorChanged(UIComponent component, Color value)
    {
        Color32 newColor = value;
        m_panelVarsityLogoThumbnailForeground.color = m_buttonVarsityColorIconForeground.pressedColor = m_buttonVarsityColorIconForeground.hoveredColor = m_buttonVarsityColorIconForeground.color = newColor;
        m_buttonVarsityIdentityIconForeground.pressedColor = m_buttonVarsityIdentityIconForeground.hoveredColor = m_buttonVarsityIdentityIconForeground.color = newColor;
        Singleton<SimulationManager>.instance.AddAction(delegate
        {
            Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].SetVarsityColor(m_InstanceID.Park, value);
        });
    }
    #endregion
}
