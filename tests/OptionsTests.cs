/*
 * Exercises the gameplay page of the options panel. Each setting is changed through its control
 * and read back from the settings file on disk. Where the setting drives a manager, it is also
 * read from that manager's field. Saved scans the file line by line for a name=value entry. One
 * test writes saved values directly and then loads a new game from a map, to check that the
 * managers take the values on load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.UI;
using UnityEngine;
using Xunit;

/// <summary>
/// The gameplay options page of the options window, on the started city.
/// </summary>
public class OptionsTests
{
	/// <summary>
	/// Returns the text after the first line starting with name plus "=", or null if there is none.
	/// Because "=" is part of the prefix, a key that is a prefix of another key never matches the
	/// longer one.
	/// </summary>
	private static string Saved(string name)
	{
		foreach (string line in File.ReadAllLines(SettingsFile.Get(Settings.gameSettingsFile).pathName))
		{
			if (line.StartsWith(name + "="))
			{
				return line.Substring(name.Length + 1);
			}
		}
		return null;
	}

	private static OptionsGameplayPanel Open()
	{
		City.Load();
		return UIView.library.Show<OptionsMainPanel>("OptionsPanel").GetComponentInChildren<OptionsGameplayPanel>();
	}

	[Fact]
	public void EachOptionIsSavedAndPushedIntoItsManager()
	{
		OptionsGameplayPanel options = Open();
		// Each entry holds a checkbox name, its settings key, and a getter for the manager's live
		// value. The getter is null where no manager is checked.
		var toggles = new (string checkBox, string setting, Func<bool> manager)[]
		{
			("EnableDayNightCheckBox", Settings.enableDayNight, () => Singleton<SimulationManager>.instance.m_enableDayNight),
			("EnableWeatherCheckBox", Settings.enableWeather, () => Singleton<WeatherManager>.instance.m_enableWeather),
			("RandomDisastersEnabledCheckBox", Settings.randomDisastersEnabled, () => Singleton<DisasterManager>.instance.m_randomDisastersProbability != 0f),
			("DisableFireSpreadCheckBox", Settings.disableFireSpread, () => Singleton<DisasterManager>.instance.m_disableFireSpread),
			("RoadNamesVisibleCheckBox", Settings.roadNamesVisible, () => Singleton<NetManager>.instance.m_roadNamesVisibleSetting),
			("FadeAwayNotificationsCheckBox", Settings.fadeAwayNotifications, () => Singleton<NotificationManager>.instance.FadeAwayNotifications),
			("AutoSaveCheckBox", Settings.autoSave, () => Singleton<LoadingManager>.instance.autoSaveTimer.isRunning),
			("EdgeScrollCheckBox", Settings.edgeScrolling, null),
			("InvertYCheckBox", Settings.invertYMouse, null),
			("TutorialMessageCheckBox", Settings.tutorialMessages, null),
			("AutoExpandChirperCheckBox", Settings.autoExpandChirper, null),
			("EditorAutoSaveCheckBox", Settings.editorAutoSave, null),
			("HideParkLevelUpNotificationsCheckBox", Settings.hideParkLevelUpNotifications, null),
			("HideIndustryLevelUpNotificationsCheckBox", Settings.hideIndustryLevelUpNotifications, null),
			("HideYearReportCheckbox", Settings.hideCampusLevelUpNotifications, null)
		};
		foreach (var toggle in toggles)
		{
			UICheckBox checkBox = options.Find<UICheckBox>(toggle.checkBox);
			bool before = checkBox.isChecked;
			// Two clicks flip the box and flip it back. After each click, the file and the manager
			// must agree with the box, and the box must end as it began.
			for (int i = 0; i < 2; i++)
			{
				checkBox.SimulateClick();
				Assert.Equal(checkBox.isChecked.ToString(), Saved(toggle.setting));
				Assert.True(toggle.manager == null || toggle.manager() == checkBox.isChecked, toggle.checkBox);
			}
			Assert.Equal(before, checkBox.isChecked);
		}

		// Fire spread is locked while random disasters are on.
		UICheckBox disasters = options.Find<UICheckBox>("RandomDisastersEnabledCheckBox");
		// Sets the state directly rather than by a click, and unsets it afterwards.
		disasters.isChecked = true;
		Assert.False(options.Find<UICheckBox>("DisableFireSpreadCheckBox").isEnabled);
		disasters.isChecked = false;

		UIDropDown temperatures = options.Find<UIDropDown>("Temperatures");
		int unit = temperatures.selectedIndex;
		// 1 - unit swaps index 0 and 1. The saved value is the index written as text.
		temperatures.selectedIndex = 1 - unit;
		Assert.Equal((1 - unit).ToString(), Saved(Settings.temperatureUnit));
		temperatures.selectedIndex = unit;
		UIView.library.Hide("OptionsPanel");
	}

	[Fact]
	public void SavedOptionsAreTakenWhenACityLoads()
	{
		City.Load();
		LoadingManager loading = Singleton<LoadingManager>.instance;
		SavedBool dayNight = new SavedBool(Settings.enableDayNight, Settings.gameSettingsFile, DefaultSettings.enableDayNight, true);
		SavedBool weather = new SavedBool(Settings.enableWeather, Settings.gameSettingsFile, DefaultSettings.enableWeather, true);
		SavedBool autoSave = new SavedBool(Settings.autoSave, Settings.gameSettingsFile, DefaultSettings.autoSave, true);
		SavedInt interval = new SavedInt(Settings.autoSaveInterval, Settings.gameSettingsFile, DefaultSettings.autoSaveInterval, true);
		dayNight.value = false;
		weather.value = false;
		autoSave.value = true;
		interval.value = 7;
		// Loading a level applies the saved values to the managers.
		loading.LoadLevel(SimulationManager.UpdateMode.NewGameFromMap);
		Assert.False(Singleton<SimulationManager>.instance.m_enableDayNight);
		Assert.False(Singleton<WeatherManager>.instance.m_enableWeather);
		Assert.True(loading.autoSaveTimer.isRunning);
		Assert.Equal(7, loading.autoSaveTimer.interval);

		dayNight.value = weather.value = true;
		autoSave.value = false;
		interval.value = DefaultSettings.autoSaveInterval;
		loading.LoadLevel(SimulationManager.UpdateMode.NewGameFromMap);
		Assert.True(Singleton<SimulationManager>.instance.m_enableDayNight);
		Assert.False(loading.autoSaveTimer.isRunning);
	}

	[Fact]
	public void AutosaveIntervalIsAppliedOrRefused()
	{
		OptionsGameplayPanel options = Open();
		UITextField field = options.Find<UITextField>("AutoSaveInterval");
		// Falls back to the default when the file has no entry. The loop's last case then writes
		// the original back.
		string interval = Saved(Settings.autoSaveInterval) ?? DefaultSettings.autoSaveInterval.ToString();
		// Stopping the timer first means the later isRunning check shows that applying an interval
		// restarted it.
		Singleton<LoadingManager>.instance.autoSaveTimer.Stop();
		// "12" is applied as is. "ten" is not a number, so 12 stays in both the file and the
		// field. "-3" becomes 1. The original value is applied last.
		foreach (var typed in new (string text, string applied)[] { ("12", "12"), ("ten", "12"), ("-3", "1"), (interval, interval) })
		{
			field.text = typed.text;
			field.OnKeyDown(new UIKeyEventParameter(field, KeyCode.Return, false, false, false));
			Assert.Equal(typed.applied, Saved(Settings.autoSaveInterval));
			Assert.Equal(typed.applied, field.text);
		}
		Assert.True(Singleton<LoadingManager>.instance.autoSaveTimer.isRunning);
		// Leaves the timer stopped again if autosave is off in the settings.
		if (!new SavedBool(Settings.autoSave, Settings.gameSettingsFile, DefaultSettings.autoSave).value)
		{
			Singleton<LoadingManager>.instance.autoSaveTimer.Stop();
		}
		UIView.library.Hide("OptionsPanel");
	}

	[Fact]
	public void ChoosingALanguageLoadsItsLocale()
	{
		OptionsGameplayPanel options = Open();
		LocaleManager locales = SingletonLite<LocaleManager>.instance;
		UIDropDown languages = options.Find<UIDropDown>("Languages");
		Assert.Equal(locales.supportedLocales, languages.items);
		int english = locales.GetLocaleIndex("en");
		// Picks index 0 unless English is there, in which case it picks 1, so the chosen locale
		// always differs from English.
		int other = english == 0 ? 1 : 0;
		string wait = Locale.Get("PLEASEWAIT_DIALOG");
		languages.selectedIndex = other;
		// The wait panel shows during the switch and is gone two frames later.
		Assert.True(UIView.library.Get<WaitPanel>("WaitPanel").component.isVisible);
		City.Run(2);
		Assert.False(UIView.library.Get<WaitPanel>("WaitPanel").component.isVisible);
		Assert.Equal(locales.supportedLocaleIDs[other], locales.language);
		Assert.Equal(locales.supportedLocaleIDs[other], Saved(Settings.localeID));
		// The same key now reads differently, which shows the strings were reloaded.
		Assert.NotEqual(wait, Locale.Get("PLEASEWAIT_DIALOG"));
		languages.selectedIndex = english;
		City.Run(2);
		Assert.Equal("en", Saved(Settings.localeID));
		Assert.Equal(wait, Locale.Get("PLEASEWAIT_DIALOG"));
		UIView.library.Hide("OptionsPanel");
	}
}
