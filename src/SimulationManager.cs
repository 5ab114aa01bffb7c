/*
 * Drives the simulation from the engine's per-frame Update: each call runs one sub step per
 * selected speed, or one paused sub step. Every sub step first drains the actions that other code
 * queued with AddAction, then calls SimulationStep on every manager in registration order, then
 * advances the frame counter and derives the game time and night from it. The same static manager
 * list, in the same order, feeds saving and loading through the nested Data container and the
 * three-pass UpdateData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ColossalFramework;
using ColossalFramework.IO;
using ColossalFramework.Math;
using ColossalFramework.Threading;
using UnityEngine;

/// <summary>
/// Runs the simulation: the actions queued by the UI, then one step of every registered manager a
/// frame, and the game clock. The engine's frame loop drives it through Update.
/// </summary>
public class SimulationManager : Singleton<SimulationManager>
{
	public enum UpdateMode
	{
		Undefined,
		NewMap,
		LoadMap,
		NewGameFromMap,
		LoadGame,
		NewAsset,
		LoadAsset,
		NewScenarioFromGame,
		NewScenarioFromMap,
		LoadScenario,
		NewGameFromScenario,
		UpdateScenarioFromGame,
		UpdateScenarioFromMap
	}

	public const uint DAYTIME_FRAMES = 4096u;

	/// <summary>
	/// 4096 / 24 ≈ 170.67 frames per game hour.
	/// </summary>
	public const float DAYTIME_HOUR_TO_FRAME = (float)DAYTIME_FRAMES / 24f;

	public const int SYNCHRONIZE_TIMEOUT = 10000;

	public uint m_currentFrameIndex;

	public uint m_referenceFrameIndex;

	public uint m_currentTickIndex;

	public uint m_currentBuildIndex;

	public DateTime m_currentGameTime;

	public bool m_isNightTime;

	public bool m_enableDayNight;

	public Randomizer m_randomizer;

	public SimulationMetaData m_metaData;

	/// <summary>
	/// Static and kept in registration order; that order fixes both the step order and the save
	/// layout.
	/// </summary>
	private static readonly List<ISimulationManager> m_managers = new List<ISimulationManager>();

	/// <summary>
	/// Locked on every enqueue and dequeue, so actions may be added from other threads.
	/// </summary>
	private readonly Queue<AsyncTaskBase> m_actions = new Queue<AsyncTaskBase>();

	private DateTime m_timeOffset;

	private bool m_simulationPaused;

	private int m_selectedSimulationSpeed = 1;

	public bool SimulationPaused
	{
		get
		{
			return this.m_simulationPaused;
		}
		set
		{
			this.m_simulationPaused = value;
		}
	}

	public int SelectedSimulationSpeed
	{
		get
		{
			return this.m_selectedSimulationSpeed;
		}
		set
		{
			// Values outside 1 to 3 are clamped, so setting 5 runs three sub steps a frame.
			this.m_selectedSimulationSpeed = Mathf.Clamp(value, 1, 3);
		}
	}

	private void Awake()
	{
		this.m_randomizer = new Randomizer((ulong)DateTime.Now.Ticks);
		this.m_metaData = new SimulationMetaData();
		// Game time starts at midnight of the current real date.
		this.m_timeOffset = DateTime.Now.Date;
		this.m_currentGameTime = this.m_timeOffset;
	}

	public static void RegisterManager(object manager)
	{
		ISimulationManager simulationManager = manager as ISimulationManager;
		// Objects that are not ISimulationManager, and repeats, are ignored.
		if (simulationManager != null && !m_managers.Contains(simulationManager))
		{
			m_managers.Add(simulationManager);
		}
	}

	public static ISimulationManager[] GetManagers()
	{
		return m_managers.ToArray();
	}

	public DateTime FrameToTime(uint frame)
	{
		// Each frame is TicksPerDay / 4096 = 210,937,500 ticks, about 21 seconds; frame 2048 is
		// noon of the start date and frame 4096 the next midnight.
		return this.m_timeOffset.AddTicks((long)frame * (TimeSpan.TicksPerDay / DAYTIME_FRAMES));
	}

	public AsyncAction AddAction(Action action)
	{
		AsyncAction task = new AsyncAction(action);
		lock (this.m_actions)
		{
			this.m_actions.Enqueue(task);
		}
		return task;
	}

	public AsyncTask AddAction(IEnumerator action)
	{
		AsyncTask task = new AsyncTask(action);
		lock (this.m_actions)
		{
			this.m_actions.Enqueue(task);
		}
		return task;
	}

	public AsyncTask<T> AddAction<T>(IEnumerator<T> action)
	{
		AsyncTask<T> task = new AsyncTask<T>(action);
		lock (this.m_actions)
		{
			this.m_actions.Enqueue(task);
		}
		return task;
	}

	/// <summary>
	/// The registered managers' save data, in the managers' order: what GetData hands over is
	/// written and read back one container after another.
	/// </summary>
	public class Data : IDataContainer
	{
		private readonly FastList<IDataContainer> m_containers = new FastList<IDataContainer>();

		public Data()
		{
			ISimulationManager[] managers = GetManagers();
			for (int i = 0; i < managers.Length; i++)
			{
				managers[i].GetData(this.m_containers);
			}
		}

		public void Serialize(DataSerializer s)
		{
			for (int i = 0; i < this.m_containers.m_size; i++)
			{
				this.m_containers.m_buffer[i].Serialize(s);
			}
		}

		public void Deserialize(DataSerializer s)
		{
			// The stream's version is stored before any container reads, so the containers can
			// check it.
			Singleton<SimulationManager>.instance.m_metaData.m_dataFormatVersion = s.version;
			for (int i = 0; i < this.m_containers.m_size; i++)
			{
				this.m_containers.m_buffer[i].Deserialize(s);
			}
		}

		public void AfterDeserialize(DataSerializer s)
		{
			for (int i = 0; i < this.m_containers.m_size; i++)
			{
				this.m_containers.m_buffer[i].AfterDeserialize(s);
			}
		}
	}

	public void SaveData(Stream stream)
	{
		DataSerializer.Serialize(stream, DataSerializer.Mode.Memory, SimulationMetaData.DataFormatVersion, new Data());
	}

	public void LoadData(Stream stream)
	{
		// The Data built here gathers containers from the managers registered now; reading matches
		// the save only if the same managers are present in the same order.
		DataSerializer.Deserialize<Data>(stream, DataSerializer.Mode.Memory);
	}

	/// <summary>
	/// Brings every registered manager to a new city (or a loaded one), in the managers' three passes.
	/// </summary>
	public void UpdateData(UpdateMode mode)
	{
		// Reread from the settings on every UpdateData.
		this.m_enableDayNight = new SavedBool(Settings.enableDayNight, Settings.gameSettingsFile, DefaultSettings.enableDayNight);
		ISimulationManager[] managers = GetManagers();
		for (int i = 0; i < managers.Length; i++)
		{
			managers[i].EarlyUpdateData();
		}
		for (int j = 0; j < managers.Length; j++)
		{
			managers[j].UpdateData(mode);
		}
		for (int k = 0; k < managers.Length; k++)
		{
			managers[k].LateUpdateData(mode);
		}
	}

	private void Update()
	{
		if (this.m_simulationPaused)
		{
			// A paused frame still drains queued actions and steps the managers, with sub step 0.
			this.SimulationStep(0);
			return;
		}
		for (int i = 1; i <= this.m_selectedSimulationSpeed; i++)
		{
			this.SimulationStep(i);
		}
	}

	/// <summary>
	/// One tick: the queued actions run first, then every manager steps. Sub step 0 is a paused
	/// tick that advances no frame.
	/// </summary>
	public void SimulationStep(int subStep)
	{
		while (true)
		{
			AsyncTaskBase task;
			// Only the dequeue is locked: the task runs outside the lock, and anything it enqueues
			// is run by this same loop.
			lock (this.m_actions)
			{
				if (this.m_actions.Count == 0)
				{
					break;
				}
				task = this.m_actions.Dequeue();
			}
			task.Execute();
		}
		// Counts once per engine frame, at sub step 0 or 1.
		if (subStep <= 1)
		{
			this.m_currentTickIndex++;
		}
		ISimulationManager[] managers = GetManagers();
		for (int i = 0; i < managers.Length; i++)
		{
			managers[i].SimulationStep(subStep);
		}
		if (subStep != 0)
		{
			this.m_currentFrameIndex++;
			this.m_referenceFrameIndex = this.m_currentFrameIndex;
			this.m_currentGameTime = this.FrameToTime(this.m_currentFrameIndex);
			int hour = this.m_currentGameTime.Hour;
			// Night runs from 20:00 to 05:59: frame 3413 is about 19.998 hours and still day,
			// while frame 3414 is about 20.004 hours and night.
			this.m_isNightTime = this.m_enableDayNight && (hour < 6 || hour >= 20);
		}
	}
}
