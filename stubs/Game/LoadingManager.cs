// Stand-in for the game's loading screen and level loader: runs the queued loading actions on its next frame and loads a saved city from a stream; no scenes, no assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ColossalFramework;
using ICities;

public class LoadingManager : Singleton<LoadingManager>
{
	public bool m_loadingComplete;

	public string m_brokenAssets = string.Empty;

	public LoadingProfiler m_loadingProfilerMain = new LoadingProfiler();

	public LoadingProfiler m_loadingProfilerSimulation = new LoadingProfiler();

	public AutoSaveTimer autoSaveTimer = new AutoSaveTimer();

	public event Action<SimulationManager.UpdateMode> m_levelLoaded;

	private readonly Queue<IEnumerator> m_loadingActions = new Queue<IEnumerator>();

	public void QueueLoadingAction(IEnumerator action)
	{
		this.m_loadingActions.Enqueue(action);
	}

	/// <summary>
	/// Runs every queued loading action to its end, in the order queued, as the loading screen does.
	/// </summary>
	private void Update()
	{
		while (this.m_loadingActions.Count != 0)
		{
			IEnumerator action = this.m_loadingActions.Dequeue();
			while (action.MoveNext())
			{
			}
		}
	}

	/// <summary>
	/// Loads a level: the prefabs' references are checked and the render data made (queued), the
	/// queued loading actions run, the saved city's data is read when one is given, then the
	/// simulation's data for the mode
	/// (a new city from a map, a saved city...); then the level counts as loaded.
	/// </summary>
	public void LoadLevel(SimulationManager.UpdateMode mode, Stream savedCity = null)
	{
		foreach (ISimulationManager manager in SimulationManager.GetManagers())
		{
			IRenderableManager renderable = manager as IRenderableManager;
			if (renderable != null)
			{
				renderable.CheckReferences();
				renderable.InitRenderData();
			}
		}
		Singleton<PropManager>.instance.CheckReferences();
		this.Update();
		if (savedCity != null)
		{
			Singleton<SimulationManager>.instance.LoadData(savedCity);
		}
		Singleton<SimulationManager>.instance.UpdateData(mode);
		// The saved gameplay options, for the managers that have no load pass of their own; the
		// autosave timer runs in a game only.
		Singleton<WeatherManager>.instance.m_enableWeather = new SavedBool(Settings.enableWeather, Settings.gameSettingsFile, DefaultSettings.enableWeather);
		Singleton<NetManager>.instance.m_roadNamesVisibleSetting = new SavedBool(Settings.roadNamesVisible, Settings.gameSettingsFile, DefaultSettings.roadNamesVisible);
		Singleton<NotificationManager>.instance.FadeAwayNotifications = new SavedBool(Settings.fadeAwayNotifications, Settings.gameSettingsFile, DefaultSettings.fadeAwayNotifications);
		if (new SavedBool(Settings.autoSave, Settings.gameSettingsFile, DefaultSettings.autoSave) && Singleton<ToolManager>.instance.m_properties.m_mode == ItemClass.Availability.Game)
		{
			this.autoSaveTimer.Start();
		}
		else
		{
			this.autoSaveTimer.Stop();
		}
		this.m_loadingComplete = true;
		if (this.m_levelLoaded != null)
		{
			this.m_levelLoaded(mode);
		}
	}

	public void WaitUntilEssentialScenesLoaded()
	{
	}

	/// <summary>
	/// An expansion's content is there only when its pack is owned.
	/// </summary>
	public bool SupportsExpansion(Expansion expansion)
	{
		switch (expansion)
		{
		case Expansion.NaturalDisasters:
			return SteamHelper.IsDLCOwned(SteamHelper.DLC.NaturalDisastersDLC);
		case Expansion.Parks:
			return SteamHelper.IsDLCOwned(SteamHelper.DLC.ParksDLC);
		case Expansion.Industry:
			return SteamHelper.IsDLCOwned(SteamHelper.DLC.IndustryDLC);
		case Expansion.Campuses:
			return SteamHelper.IsDLCOwned(SteamHelper.DLC.CampusDLC);
		default:
			return false;
		}
	}
}
