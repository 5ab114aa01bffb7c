/*
 * Builds a gameplay options panel that ties saved settings to the checkboxes, sliders, dropdowns
 * and text fields on this control, and passes changes on to the running game managers. Awake finds
 * the named child controls and hides rows whose DLC is not owned. It then wires each control by
 * copying the saved value into it and only afterwards subscribing its change event to a property
 * setter. Each setter stores the new value and, when the matching Singleton manager exists, copies
 * it into that manager, so a change reaches a running session at once. The disaster settings share
 * state: the manager sees the stored probability only while random disasters are enabled, and zero
 * otherwise.
 */
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.UI;
using System.Collections;
using UnityEngine;

/// <summary>
/// A UICustomControl, so the Find calls in Awake look up child components of the UI element this
/// script is attached to.
/// </summary>
public class OptionsGameplayPanel : UICustomControl
{
    /// <summary>
    /// Found by name in Awake and enabled or disabled as a whole in OnVisibilityChanged, together
    /// with the random disasters checkbox.
    /// </summary>
    private UIPanel m_randomDisastersProbabilityPanel;
    /// <summary>
    /// Every saved setting below is built the same way: a key from Settings, the file
    /// Settings.gameSettingsFile, a fallback from DefaultSettings and a trailing true flag.
    /// </summary>
    private SavedBool m_EdgeScrolling = new SavedBool(Settings.edgeScrolling, Settings.gameSettingsFile, DefaultSettings.edgeScrolling, true);
    private SavedBool m_InvertYMouse = new SavedBool(Settings.invertYMouse, Settings.gameSettingsFile, DefaultSettings.invertYMouse, true);
    private SavedFloat m_EdgeScrollSensitivity = new SavedFloat(Settings.edgeScrollSensitivity, Settings.gameSettingsFile, DefaultSettings.edgeScrollSensitivity, true);
    private SavedFloat m_MouseSensitivity = new SavedFloat(Settings.mouseSensitivity, Settings.gameSettingsFile, DefaultSettings.mouseSensitivity, true);
    private SavedFloat m_MouseLightIntensity = new SavedFloat(Settings.mouseLightIntensity, Settings.gameSettingsFile, DefaultSettings.mouseLightIntensity, true);
    private SavedString m_LocaleID = new SavedString(Settings.localeID, Settings.gameSettingsFile, DefaultSettings.localeID, true);
    private SavedBool m_TutorialMessages = new SavedBool(Settings.tutorialMessages, Settings.gameSettingsFile, DefaultSettings.tutorialMessages, true);
    private SavedBool m_AutoExpandChirper = new SavedBool(Settings.autoExpandChirper, Settings.gameSettingsFile, DefaultSettings.autoExpandChirper, true);
    private SavedBool m_EnableDayNight = new SavedBool(Settings.enableDayNight, Settings.gameSettingsFile, DefaultSettings.enableDayNight, true);
    private SavedBool m_EnableWeather = new SavedBool(Settings.enableWeather, Settings.gameSettingsFile, DefaultSettings.enableWeather, true);
    private SavedBool m_RandomDisastersEnabled = new SavedBool(Settings.randomDisastersEnabled, Settings.gameSettingsFile, DefaultSettings.randomDisastersEnabled, true);
    /// <summary>
    /// Stored separately from the enabled flag, so turning disasters off and on again restores the
    /// same probability instead of zero.
    /// </summary>
    private SavedFloat m_RandomDisastersProbability = new SavedFloat(Settings.randomDisastersProbability, Settings.gameSettingsFile, DefaultSettings.randomDisastersProbability, true);
    private SavedBool m_DisableFireSpread = new SavedBool(Settings.disableFireSpread, Settings.gameSettingsFile, DefaultSettings.disableFireSpread, true);
    private SavedBool m_RoadNamesVisible = new SavedBool(Settings.roadNamesVisible, Settings.gameSettingsFile, DefaultSettings.roadNamesVisible, true);
    private SavedBool m_FadeAwayNotifications = new SavedBool(Settings.fadeAwayNotifications, Settings.gameSettingsFile, DefaultSettings.fadeAwayNotifications, true);
    private SavedBool m_HideParkLevelUpNotifications = new SavedBool(Settings.hideParkLevelUpNotifications, Settings.gameSettingsFile, DefaultSettings.hideParkLevelUpNotifications, true);
    private SavedBool m_HideIndustryLevelUpNotifications = new SavedBool(Settings.hideIndustryLevelUpNotifications, Settings.gameSettingsFile, DefaultSettings.hideIndustryLevelUpNotifications, true);
    private SavedBool m_HideCampusLevelUpNotifications = new SavedBool(Settings.hideCampusLevelUpNotifications, Settings.gameSettingsFile, DefaultSettings.hideCampusLevelUpNotifications, true);

    /// <summary>
    /// Holds the index chosen in the temperature dropdown: 0 for the first localized item and 1 for
    /// the second.
    /// </summary>
    private SavedInt m_Temperature = new SavedInt(Settings.temperatureUnit, Settings.gameSettingsFile, DefaultSettings.temperatureUnit, true);

    private SavedBool m_AutoSave = new SavedBool(Settings.autoSave, Settings.gameSettingsFile, DefaultSettings.autoSave, true);
    /// <summary>
    /// Kept as an integer that OnApplyAutoSaveInterval clamps to at least 1, so it is never zero or
    /// negative after an edit through the text field.
    /// </summary>
    private SavedInt m_AutoSaveInterval = new SavedInt(Settings.autoSaveInterval, Settings.gameSettingsFile, DefaultSettings.autoSaveInterval, true);

    private SavedBool m_EditorAutoSave = new SavedBool(Settings.editorAutoSave, Settings.gameSettingsFile, DefaultSettings.editorAutoSave, true);
    private SavedInt m_EditorAutoSaveInterval = new SavedInt(Settings.editorAutoSaveInterval, Settings.gameSettingsFile, DefaultSettings.editorAutoSaveInterval, true);

    /// <summary>
    /// Filled by a name lookup in Awake and used only to set visibility there. It is separate from
    /// the serialized m_RandomDisastersEnabledCheckBox, which carries the event wiring.
    /// </summary>
    private UICheckBox m_randomDisastersEnabled;
    private UIDropDown m_LanguagesDropdown;
    private UIDropDown m_TemperaturesDropdown;
    private UITextField m_AutoSaveIntervalTextField;
    private UITextField m_EditorAutoSaveIntervalTextField;

    /// <summary>
    /// The getters in this group return the saved objects directly, which relies on their implicit
    /// conversion to bool or float. The plain setters only write the stored value and notify no
    /// manager.
    /// </summary>
    public bool edgeScrolling
    {
        get
        {
            return m_EdgeScrolling;
        }
        set
        {
            m_EdgeScrolling.value = value;
        }
    }

    public bool invertYMouse
    {
        get
        {
            return m_InvertYMouse;
        }
        set
        {
            m_InvertYMouse.value = value;
        }
    }

    public float mouseSensitivity
    {
        get
        {
            return m_MouseSensitivity;
        }
        set
        {
            m_MouseSensitivity.value = value;
        }
    }

    public float mouseLightIntensity
    {
        get
        {
            return m_MouseLightIntensity;
        }
        set
        {
            m_MouseLightIntensity.value = value;
        }
    }

    public float edgeScrollSensitivity
    {
        get
        {
            return m_EdgeScrollSensitivity;
        }
        set
        {
            m_EdgeScrollSensitivity.value = value;
        }
    }

    public bool tutorialMessages
    {
        get
        {
            return m_TutorialMessages;
        }
        set
        {
            m_TutorialMessages.value = value;
        }
    }

    public bool autoExpandChirper
    {
        get
        {
            return m_AutoExpandChirper;
        }
        set
        {
            m_AutoExpandChirper.value = value;
        }
    }

    public bool enableDayNight
    {
        get
        {
            return m_EnableDayNight;
        }
        set
        {
            m_EnableDayNight.value = value;
            // The manager is updated only if it has been created, so changing the option from the
            // main menu stores the value without touching the simulation.
            if (Singleton<SimulationManager>.exists)
            {
                Singleton<SimulationManager>.instance.m_enableDayNight = value;
            }
            // Called after the simulation flag is written, so the PopsManager callback runs with
            // the new state in place.
            if (Singleton<PopsManager>.exists)
            {
                Singleton<PopsManager>.instance.DayNightCycleManaged();
            }
        }
    }

    public bool enableWeather
    {
        get
        {
            return m_EnableWeather;
        }
        set
        {
            m_EnableWeather.value = value;
            if (Singleton<WeatherManager>.exists)
            {
                Singleton<WeatherManager>.instance.m_enableWeather = value;
            }
        }
    }

    public bool randomDisastersEnabled
    {
        get
        {
            return m_RandomDisastersEnabled;
        }
        set
        {
            // Writes the stored flag first, so later reads of m_RandomDisastersEnabled see the new
            // value.
            m_RandomDisastersEnabled.value = value;
            // Fire spread can be edited only while random disasters are off. Turning disasters on
            // greys out that checkbox, and turning them off makes it editable again.
            m_DisableFireSpreadCheckBox.isEnabled = !value;
            if (Singleton<DisasterManager>.exists)
            {
                // Example: stored probability 0.4, checkbox turned on gives the manager 0.4,
                // turned off gives 0f. The stored 0.4 is kept either way.
                Singleton<DisasterManager>.instance.m_randomDisastersProbability = value ? m_RandomDisastersProbability.value : 0f;
            }
            if (Singleton<PopsManager>.exists)
            {
                // Passes true when the enabled toggle changed. The probability setter passes false
                // instead.
                Singleton<PopsManager>.instance.DisasterProbabilityManaged(true);
            }
        }
    }

    public float randomDisastersProbability
    {
        get
        {
            return m_RandomDisastersProbability;
        }
        set
        {
            m_RandomDisastersProbability.value = value;
            if (Singleton<DisasterManager>.exists)
            {
                // The mirror rule used in randomDisastersEnabled, applied from the other side.
                // Moving the slider to 0.7 while disasters are off stores 0.7 but leaves the
                // manager at 0f.
                Singleton<DisasterManager>.instance.m_randomDisastersProbability = m_RandomDisastersEnabled.value ? value : 0f;
            }
            if (Singleton<PopsManager>.exists)
            {
                Singleton<PopsManager>.instance.DisasterProbabilityManaged(false);
            }
        }
    }

    public bool disableFireSpread
    {
        get
        {
            return m_DisableFireSpread;
        }
        set
        {
            m_DisableFireSpread.value = value;
            if (Singleton<DisasterManager>.exists)
            {
                Singleton<DisasterManager>.instance.m_disableFireSpread = value;
            }
        }
    }

    public bool roadNamesVisible
    {
        get
        {
            return m_RoadNamesVisible;
        }
        set
        {
            m_RoadNamesVisible.value = value;
            if (Singleton<NetManager>.exists)
            {
                Singleton<NetManager>.instance.m_roadNamesVisibleSetting = value;
            }
        }
    }

    public bool fadeAwayNotifications
    {
        get
        {
            return m_FadeAwayNotifications;
        }
        set
        {
            m_FadeAwayNotifications.value = value;
            if (Singleton<NotificationManager>.exists)
            {
                Singleton<NotificationManager>.instance.FadeAwayNotifications = value;
            }
        }
    }

    /// <summary>
    /// The three hide properties only write their saved values. InitializeIngameSettings and
    /// OnVisibilityChanged bypass them and read or write the saved fields directly.
    /// </summary>
    public bool hideParkAreaUnlockingNotifications
    {
        get
        {
            return m_HideParkLevelUpNotifications;
        }
        set
        {
            m_HideParkLevelUpNotifications.value = value;
        }
    }

    public bool hideIndustryAreaUnlockingNotifications
    {
        get
        {
            return m_HideIndustryLevelUpNotifications;
        }
        set
        {
            m_HideIndustryLevelUpNotifications.value = value;
        }
    }

    public bool hideCampusAreaYearReport
    {
        get
        {
            return m_HideCampusLevelUpNotifications;
        }
        set
        {
            m_HideCampusLevelUpNotifications.value = value;
        }
    }

    /// <summary>
    /// The game autosave timer is started or stopped only when a tool mode is loaded and equals
    /// Game. In the menu or an editor the flag is just stored.
    /// </summary>
    public bool autoSave
    {
        get
        {
            return m_AutoSave;
        }
        set
        {
            m_AutoSave.value = value;
            // The null check on m_properties guards the m_mode read, since the tool properties may
            // not be set up yet.
            if (Singleton<LoadingManager>.exists && Singleton<ToolManager>.instance.m_properties != null &&
                Singleton<ToolManager>.instance.m_properties.m_mode == ItemClass.Availability.Game)
            {
                if (value)
                {
                    Singleton<LoadingManager>.instance.autoSaveTimer.Start();
                }
                else
                {
                    Singleton<LoadingManager>.instance.autoSaveTimer.Stop();
                }
            }
        }
    }

    /// <summary>
    /// Handles a finished edit of the game autosave interval text. The field is always rewritten
    /// from the stored value, so it ends showing the number actually kept.
    /// </summary>
    public void OnApplyAutoSaveInterval(UIComponent comp, string text)
    {
        int interval;
        // TryParse rejects non-numeric text and values beyond int range, for example "abc" or
        // "99999999999", and those take the else branch.
        if (int.TryParse(text, out interval))
        {
            // Zero and negative entries clamp to 1. Example: "0" or "-5" stores 1 and the field
            // shows "1", while "7" stores 7.
            if (interval <= 0)
            {
                interval = 1;
            }
            m_AutoSaveInterval.value = interval;
            m_AutoSaveIntervalTextField.text = m_AutoSaveInterval.value.ToString();
            // In game mode the timer is started again after the new interval is stored. This
            // branch does not check the autoSave flag.
            if (Singleton<LoadingManager>.exists && Singleton<ToolManager>.instance.m_properties != null &&
                Singleton<ToolManager>.instance.m_properties.m_mode == ItemClass.Availability.Game)
            {
                Singleton<LoadingManager>.instance.autoSaveTimer.Start();
            }
        }
        else
        {
            // Invalid text is discarded by restoring the last stored interval into the field.
            m_AutoSaveIntervalTextField.text = m_AutoSaveInterval.value.ToString();
        }
    }

    public bool editorAutoSave
    {
        get
        {
            return m_EditorAutoSave;
        }
        set
        {
            m_EditorAutoSave.value = value;
            // Unlike the game autosave check, this one tests for any Editors bit in the mode
            // flags. Any editor mode qualifies, and the game mode only if it shares such a bit.
            if (Singleton<LoadingManager>.exists && Singleton<ToolManager>.instance.m_properties != null &&
                (Singleton<ToolManager>.instance.m_properties.m_mode & ItemClass.Availability.Editors) != ItemClass.Availability.None)
            {
                if (value)
                {
                    Singleton<LoadingManager>.instance.autoSaveTimer.Start();
                }
                else
                {
                    Singleton<LoadingManager>.instance.autoSaveTimer.Stop();
                }
            }
        }
    }

    /// <summary>
    /// The editor counterpart of OnApplyAutoSaveInterval, with the same parsing, clamping to 1 and
    /// restore on failure. It restarts the timer only in modes that have an Editors bit.
    /// </summary>
    public void OnApplyEditorAutoSaveInterval(UIComponent comp, string text)
    {
        int interval;
        if (int.TryParse(text, out interval))
        {
            if (interval <= 0)
            {
                interval = 1;
            }
            m_EditorAutoSaveInterval.value = interval;
            m_EditorAutoSaveIntervalTextField.text = m_EditorAutoSaveInterval.value.ToString();
            if (Singleton<LoadingManager>.exists && Singleton<ToolManager>.instance.m_properties != null &&
                (Singleton<ToolManager>.instance.m_properties.m_mode & ItemClass.Availability.Editors) != ItemClass.Availability.None)
            {
                Singleton<LoadingManager>.instance.autoSaveTimer.Start();
            }
        }
        else
        {
            m_EditorAutoSaveIntervalTextField.text = m_EditorAutoSaveInterval.value.ToString();
        }
    }

    /// <summary>
    /// Controls assigned through Unity serialization. Each may be left unassigned, which is why the
    /// Initialize methods check each one before use.
    /// </summary>
    [SerializeField]
    private UICheckBox m_EdgeScrollCheckBox = null;
    [SerializeField]
    private UISlider m_EdgeScrollSlider = null;
    [SerializeField]
    private UISlider m_MouseSensitivitySlider = null;
    [SerializeField]
    private UICheckBox m_InvertYCheckBox = null;
    [SerializeField]
    private UICheckBox m_TutorialMessageCheckBox = null;
    [SerializeField]
    private UICheckBox m_AutoExpandChirperCheckBox = null;
    [SerializeField]
    private UICheckBox m_EnableDayNightCheckBox = null;
    [SerializeField]
    private UISlider m_MouseLightIntensitySlider = null;
    [SerializeField]
    private UICheckBox m_AutoSaveCheckBox = null;
    [SerializeField]
    private UICheckBox m_EditorAutoSaveCheckBox = null;
    [SerializeField]
    private UICheckBox m_EnableWeatherCheckBox = null;
    [SerializeField]
    private UISlider m_RandomDisastersProbabilitySlider = null;
    [SerializeField]
    private UICheckBox m_RandomDisastersEnabledCheckBox = null;
    [SerializeField]
    private UICheckBox m_DisableFireSpreadCheckBox = null;
    [SerializeField]
    private UICheckBox m_RoadNamesVisibleCheckBox = null;
    [SerializeField]
    private UICheckBox m_FadeAwayNotificationsCheckBox = null;
    [SerializeField]
    private UICheckBox m_HideParkLevelUpNotificationsCheckBox = null;
    [SerializeField]
    private UICheckBox m_HideIndustryLevelUpNotificationsCheckBox = null;
    [SerializeField]
    private UICheckBox m_HideYearReportCheckbox = null;

    /// <summary>
    /// Runs the setup once when the component wakes. Name lookups and DLC visibility come first,
    /// then the two Initialize methods push saved values into the controls and attach handlers.
    /// </summary>
    private void Awake()
    {
        m_LanguagesDropdown = Find<UIDropDown>("Languages");
        // The items are assigned before selectedIndex, so the index read from the locale manager
        // refers to the same list.
        m_LanguagesDropdown.items = SingletonLite<LocaleManager>.instance.supportedLocales;
        m_LanguagesDropdown.selectedIndex = SingletonLite<LocaleManager>.instance.GetLocaleIndex(m_LocaleID);
        // The handler is attached after the initial selection is set, so loading the panel does
        // not start a language change.
        m_LanguagesDropdown.eventSelectedIndexChanged += OnChangedLanguage;
        m_AutoSaveIntervalTextField = Find<UITextField>("AutoSaveInterval");
        m_AutoSaveIntervalTextField.text = m_AutoSaveInterval.value.ToString();
        m_EditorAutoSaveIntervalTextField = Find<UITextField>("EditorAutoSaveInterval");
        m_EditorAutoSaveIntervalTextField.text = m_EditorAutoSaveInterval.value.ToString();

        // Each DLC ownership check below only shows or hides a row. The stored settings keep their
        // values whether or not the row is visible.
        bool snowFallDLCAvailable = SteamHelper.IsDLCOwned(SteamHelper.DLC.SnowFallDLC);
        Find("UnitsSettings").isVisible = snowFallDLCAvailable;
        m_TemperaturesDropdown = Find<UIDropDown>("Temperatures");
        m_TemperaturesDropdown.localizedItems = new string[]
        {
            "OPTIONS_TEMP_C",
            "OPTIONS_TEMP_F"
        };
        // This handler is attached before selectedIndex is assigned, so the initial assignment may
        // run it, which writes the stored index back unchanged.
        m_TemperaturesDropdown.eventSelectedIndexChanged += delegate (UIComponent c, int i)
        {
            m_Temperature.value = i;
        };
        m_TemperaturesDropdown.selectedIndex = m_Temperature;

        bool naturalDisastersDLCAvailable = SteamHelper.IsDLCOwned(SteamHelper.DLC.NaturalDisastersDLC);
        m_randomDisastersProbabilityPanel = Find<UIPanel>("RandomDisastersProbability");
        m_randomDisastersEnabled = Find<UICheckBox>("RandomDisastersEnabled");
        // Chained assignment: the probability panel and the enabled checkbox both take the DLC
        // ownership result.
        m_randomDisastersProbabilityPanel.isVisible = m_randomDisastersEnabled.isVisible = naturalDisastersDLCAvailable;

        bool parksDLC = SteamHelper.IsDLCOwned(SteamHelper.DLC.ParksDLC);
        Find("HideParkLevelUpNotifications").isVisible = parksDLC;

        bool industryDLC = SteamHelper.IsDLCOwned(SteamHelper.DLC.IndustryDLC);
        Find("HideIndustryLevelUpNotifications").isVisible = industryDLC;

        bool campusDLC = SteamHelper.IsDLCOwned(SteamHelper.DLC.CampusDLC);
        Find("HideYearReports").isVisible = campusDLC;

        InitializeControlSettings();
        InitializeIngameSettings();
    }

    /// <summary>
    /// Mouse and scrolling controls use explicit != null checks. The in-game controls use Unity's
    /// object-to-bool test, which also treats destroyed objects as absent.
    /// </summary>
    private void InitializeControlSettings()
    {
        if (m_EdgeScrollCheckBox != null)
        {
            // The value is set before subscribing, so the initial sync does not call back into the
            // setter.
            m_EdgeScrollCheckBox.isChecked = edgeScrolling;
            m_EdgeScrollCheckBox.eventCheckChanged += (c, v) =>
            {
                edgeScrolling = v;
            };
        }

        if (m_EdgeScrollSlider != null)
        {
            m_EdgeScrollSlider.value = edgeScrollSensitivity;
            m_EdgeScrollSlider.eventValueChanged += (c, v) =>
            {
                edgeScrollSensitivity = v;
            };
        }

        if (m_MouseSensitivitySlider != null)
        {
            m_MouseSensitivitySlider.value = mouseSensitivity;
            m_MouseSensitivitySlider.eventValueChanged += (c, v) =>
            {
                mouseSensitivity = v;
            };
        }

        if (m_InvertYCheckBox != null)
        {
            m_InvertYCheckBox.isChecked = invertYMouse;
            m_InvertYCheckBox.eventCheckChanged += (c, v) =>
            {
                invertYMouse = v;
            };
        }
    }
    /// <summary>
    /// Same pattern as InitializeControlSettings for the gameplay options. Because each control is
    /// set before its handler is attached, startup does not call the manager-facing setters.
    /// </summary>
    private void InitializeIngameSettings()
    {
        if (m_TutorialMessageCheckBox)
        {
            m_TutorialMessageCheckBox.isChecked = tutorialMessages;
            m_TutorialMessageCheckBox.eventCheckChanged += (c, v) =>
            {
                tutorialMessages = v;
            };
        }
        if (m_AutoExpandChirperCheckBox)
        {
            m_AutoExpandChirperCheckBox.isChecked = autoExpandChirper;
            m_AutoExpandChirperCheckBox.eventCheckChanged += (c, v) =>
            {
                autoExpandChirper = v;
            };
        }
        if (m_EnableDayNightCheckBox)
        {
            m_EnableDayNightCheckBox.isChecked = enableDayNight;
            m_EnableDayNightCheckBox.eventCheckChanged += (c, v) =>
            {
                enableDayNight = v;
            };
        }
        if (m_MouseLightIntensitySlider)
        {
            m_MouseLightIntensitySlider.value = mouseLightIntensity;
            m_MouseLightIntensitySlider.eventValueChanged += (c, v) =>
            {
                mouseLightIntensity = v;
            };
        }
        if (m_AutoSaveCheckBox)
        {
            m_AutoSaveCheckBox.isChecked = autoSave;
            m_AutoSaveCheckBox.eventCheckChanged += (c, v) =>
            {
                autoSave = v;
            };
        }
        if (m_EditorAutoSaveCheckBox)
        {
            m_EditorAutoSaveCheckBox.isChecked = editorAutoSave;
            m_EditorAutoSaveCheckBox.eventCheckChanged += (c, v) =>
            {
                editorAutoSave = v;
            };
        }
        if (m_EnableWeatherCheckBox)
        {
            m_EnableWeatherCheckBox.isChecked = enableWeather;
            m_EnableWeatherCheckBox.eventCheckChanged += (c, v) =>
            {
                enableWeather = v;
            };
        }
        if (m_RandomDisastersProbabilitySlider)
        {
            m_RandomDisastersProbabilitySlider.value = randomDisastersProbability;
            m_RandomDisastersProbabilitySlider.eventValueChanged += (c, v) =>
            {
                randomDisastersProbability = v;
            };
        }
        // The enabled checkbox's handler goes through the randomDisastersEnabled setter, which
        // also changes whether m_DisableFireSpreadCheckBox can be edited.
        if (m_RandomDisastersEnabledCheckBox)
        {
            m_RandomDisastersEnabledCheckBox.isChecked = randomDisastersEnabled;
            m_RandomDisastersEnabledCheckBox.eventCheckChanged += (c, v) =>
            {
                randomDisastersEnabled = v;
            };
        }
        if (m_DisableFireSpreadCheckBox)
        {
            m_DisableFireSpreadCheckBox.isChecked = disableFireSpread;
            m_DisableFireSpreadCheckBox.eventCheckChanged += (c, v) =>
            {
                disableFireSpread = v;
            };
        }
        if (m_RoadNamesVisibleCheckBox)
        {
            m_RoadNamesVisibleCheckBox.isChecked = roadNamesVisible;
            m_RoadNamesVisibleCheckBox.eventCheckChanged += (c, v) =>
            {
                roadNamesVisible = v;
            };
        }
        if (m_FadeAwayNotificationsCheckBox)
        {
            m_FadeAwayNotificationsCheckBox.isChecked = fadeAwayNotifications;
            m_FadeAwayNotificationsCheckBox.eventCheckChanged += (c, v) =>
            {
                fadeAwayNotifications = v;
            };
        }
        
        // The three hide-notification checkboxes read and write their saved fields directly rather
        // than through the matching properties. The result is the same, since those setters only
        // assign the value.
        if (m_HideParkLevelUpNotificationsCheckBox)
        {
            m_HideParkLevelUpNotificationsCheckBox.isChecked = m_HideParkLevelUpNotifications;
            m_HideParkLevelUpNotificationsCheckBox.eventCheckChanged += (c, v) =>
            {
                 m_HideParkLevelUpNotifications.value = v;
            };
        }
        if (m_HideIndustryLevelUpNotificationsCheckBox)
        {
            m_HideIndustryLevelUpNotificationsCheckBox.isChecked = m_HideIndustryLevelUpNotifications;
            m_HideIndustryLevelUpNotificationsCheckBox.eventCheckChanged += (c, v) =>
            {
                m_HideIndustryLevelUpNotifications.value = v;
            };
        }
        if (m_HideYearReportCheckbox)
        {
            m_HideYearReportCheckbox.isChecked = m_HideCampusLevelUpNotifications;
            m_HideYearReportCheckbox.eventCheckChanged += (c, v) =>
            {
                m_HideCampusLevelUpNotifications.value = v;
            };
        }
    }

    /// <summary>
    /// When the panel becomes visible, it recomputes which disaster controls can be edited and
    /// refreshes the hide checkboxes from their saved values. Nothing is done when it is hidden.
    /// </summary>
    private void OnVisibilityChanged(UIComponent comp, bool visible)
    {
        if (visible)
        {
            // The flag is true only when loading has finished and the simulation metadata names a
            // non-empty scenario asset. In that case the disaster probability and enabled controls
            // are locked.
            bool flag = LoadingManager.instance.m_loadingComplete && !string.IsNullOrEmpty(Singleton<SimulationManager>.instance.m_metaData.m_ScenarioAsset);
            m_randomDisastersProbabilityPanel.isEnabled = !flag;
            m_RandomDisastersEnabledCheckBox.isEnabled = !flag;
            // Examples: if the disasters DLC is not owned, the checkbox stays enabled. If it is
            // owned and a scenario is loaded, it is disabled. If it is owned with no scenario and
            // disasters enabled, it is also disabled.
            m_DisableFireSpreadCheckBox.isEnabled = (!flag && !m_RandomDisastersEnabled) || !SteamHelper.IsDLCOwned(SteamHelper.DLC.NaturalDisastersDLC);
            // Resynced on every show, so a value changed elsewhere while the panel was hidden
            // appears correctly.
            m_HideParkLevelUpNotificationsCheckBox.isChecked = m_HideParkLevelUpNotifications.value;
            m_HideIndustryLevelUpNotificationsCheckBox.isChecked = m_HideIndustryLevelUpNotifications.value;
            m_HideYearReportCheckbox.isChecked = m_HideCampusLevelUpNotifications.value;
        }
    }

    /// <summary>
    /// Runs the language change as a coroutine on this component rather than inside the dropdown
    /// event.
    /// </summary>
    private void OnChangedLanguage(UIComponent comp, int sel)
    {
        StartCoroutine(ChangeLanguage(sel));
    }

    /// <summary>
    /// Takes the dropdown index and uses it both to load the locale and to look up its ID. This
    /// assumes supportedLocales and supportedLocaleIDs list the same locales in the same order.
    /// </summary>
    private IEnumerator ChangeLanguage(int id)
    {
        WaitPanel.ShowModal("PLEASEWAIT_DIALOG");

        // Yields for half a second, so frames run while the wait dialog is shown and before the
        // locale load starts.
        yield return new WaitForSeconds(.5f);

        SingletonLite<LocaleManager>.instance.LoadLocaleByIndex(id);
        // The ID is saved only after LoadLocaleByIndex returns, so the stored setting follows the
        // locale actually requested.
        m_LocaleID.value = SingletonLite<LocaleManager>.instance.supportedLocaleIDs[id];

        // Hides the modal shown at the start. If the locale load throws, this line is not reached.
        WaitPanel.Hide();
    }
}
