using ColossalFramework;
using ColossalFramework.Threading;
using UnityEngine;

/// <summary>
/// Holds the disasters and steps each one through its AI every simulation frame; a finished
/// disaster is released. Random disasters are not started by the manager.
/// </summary>
public class DisasterManager : SimulationManagerBase<DisasterManager, DisasterProperties>, ISimulationManager
{
	public const int MAX_DISASTER_COUNT = 256;

	/// <summary>
	/// How near its target a disaster is found by FindDisaster.
	/// </summary>
	public const float FIND_RADIUS = 500f;

	public Array16<DisasterData> m_disasters;

	public float m_randomDisastersProbability;

	public bool m_disableFireSpread;

	public MaterialPropertyBlock m_materialBlock;

	public int ID_Color;

	protected override void Awake()
	{
		base.Awake();
		m_disasters = new Array16<DisasterData>(MAX_DISASTER_COUNT);
		m_disasters.CreateItem(out ushort _);
		m_materialBlock = new MaterialPropertyBlock();
		ID_Color = Shader.PropertyToID("_Color");
	}

	/// <summary>
	/// Takes the saved gameplay options: the random disasters' probability while they are on (zero
	/// while off), and fire spread.
	/// </summary>
	public override void UpdateData(SimulationManager.UpdateMode mode)
	{
		base.UpdateData(mode);
		m_randomDisastersProbability = new SavedBool(Settings.randomDisastersEnabled, Settings.gameSettingsFile, DefaultSettings.randomDisastersEnabled) ? new SavedFloat(Settings.randomDisastersProbability, Settings.gameSettingsFile, DefaultSettings.randomDisastersProbability) : 0f;
		m_disableFireSpread = new SavedBool(Settings.disableFireSpread, Settings.gameSettingsFile, DefaultSettings.disableFireSpread);
	}

	/// <summary>
	/// Whether another disaster can be created.
	/// </summary>
	public bool CheckLimits()
	{
		return m_disasters.ItemCount() < MAX_DISASTER_COUNT;
	}

	public bool CreateDisaster(out ushort disaster, DisasterInfo info)
	{
		if (info == null || !m_disasters.CreateItem(out disaster))
		{
			disaster = 0;
			return false;
		}
		m_disasters.m_buffer[disaster] = default(DisasterData);
		m_disasters.m_buffer[disaster].m_flags = DisasterData.Flags.Created;
		m_disasters.m_buffer[disaster].Info = info;
		info.m_disasterAI.CreateDisaster(disaster, ref m_disasters.m_buffer[disaster]);
		return true;
	}

	public void ReleaseDisaster(ushort disaster)
	{
		if ((m_disasters.m_buffer[disaster].m_flags & DisasterData.Flags.Created) != DisasterData.Flags.None)
		{
			m_disasters.m_buffer[disaster] = default(DisasterData);
			m_disasters.ReleaseItem(disaster);
		}
	}

	/// <summary>
	/// The unfinished disaster of AI T whose target is nearest to position, within FIND_RADIUS
	/// on the ground; 0 when there is none.
	/// </summary>
	public ushort FindDisaster<T>(Vector3 position) where T : DisasterAI
	{
		ushort result = 0;
		float minDistanceSqr = FIND_RADIUS * FIND_RADIUS;
		for (int i = 1; i < MAX_DISASTER_COUNT; i++)
		{
			DisasterData.Flags flags = m_disasters.m_buffer[i].m_flags;
			if ((flags & (DisasterData.Flags.Created | DisasterData.Flags.Finished)) == DisasterData.Flags.Created)
			{
				DisasterInfo info = m_disasters.m_buffer[i].Info;
				if (info != null && info.m_disasterAI is T)
				{
					Vector3 offset = m_disasters.m_buffer[i].m_targetPosition - position;
					float distanceSqr = offset.x * offset.x + offset.z * offset.z;
					if (distanceSqr < minDistanceSqr)
					{
						minDistanceSqr = distanceSqr;
						result = (ushort)i;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// The first loaded disaster prefab whose AI is a T.
	/// </summary>
	public static DisasterInfo FindDisasterInfo<T>() where T : DisasterAI
	{
		int count = PrefabCollection<DisasterInfo>.LoadedCount();
		for (int i = 0; i < count; i++)
		{
			DisasterInfo info = PrefabCollection<DisasterInfo>.GetLoaded((uint)i);
			if (info != null && info.m_disasterAI is T)
			{
				return info;
			}
		}
		return null;
	}

	/// <summary>
	/// Marks the disaster detected, and located when its place is known.
	/// </summary>
	public void DetectDisaster(ushort disaster, bool located)
	{
		m_disasters.m_buffer[disaster].m_flags |= DisasterData.Flags.Detected;
		if (located)
		{
			m_disasters.m_buffer[disaster].m_flags |= DisasterData.Flags.Located;
		}
	}

	/// <summary>
	/// Points the camera at the disaster's target, on the main thread.
	/// </summary>
	public void FollowDisaster(ushort disaster)
	{
		InstanceID id = default(InstanceID);
		id.Disaster = disaster;
		Vector3 position = m_disasters.m_buffer[disaster].m_targetPosition;
		ThreadHelper.dispatcher.Dispatch(() =>
		{
			ToolsModifierControl.cameraController.SetTarget(id, position, false);
		});
	}

	protected override void SimulationStepImpl(int subStep)
	{
		if (subStep == 0)
		{
			return;
		}
		for (int i = 1; i < MAX_DISASTER_COUNT; i++)
		{
			if ((m_disasters.m_buffer[i].m_flags & DisasterData.Flags.Created) != DisasterData.Flags.None)
			{
				DisasterInfo info = m_disasters.m_buffer[i].Info;
				if (info != null)
				{
					info.m_disasterAI.SimulationStep((ushort)i, ref m_disasters.m_buffer[i]);
				}
				if (info == null || (m_disasters.m_buffer[i].m_flags & DisasterData.Flags.Finished) != DisasterData.Flags.None)
				{
					ReleaseDisaster((ushort)i);
				}
			}
		}
	}

	string ISimulationManager.GetName()
	{
		return base.GetName();
	}

	ThreadProfiler ISimulationManager.GetSimulationProfiler()
	{
		return base.GetSimulationProfiler();
	}

	void ISimulationManager.SimulationStep(int subStep)
	{
		base.SimulationStep(subStep);
	}
}
