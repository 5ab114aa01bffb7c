/*
 * Keeps two tables keyed by InstanceID, player-given names and group membership, plus a static
 * lookup of a building's placement. Only the names are saved: GetData hands out a Data container
 * whose Serialize writes the name count and then each packed id with its string, and whose
 * Deserialize clears the table and refills it through SetName. Groups live only in memory.
 * ReleaseInstance and ResetData remove entries from both tables, and SimulationStep does nothing
 * beyond profiling.
 */
using System.Collections.Generic;
using ColossalFramework;
using ColossalFramework.IO;
using UnityEngine;

/// <summary>
/// What is known about an object by its InstanceID alone: the name the player gave it, and the
/// group (e.g. a disaster) that it belongs to. The names are saved with the city.
/// </summary>
public class InstanceManager : Singleton<InstanceManager>, ISimulationManager
{
	public class Group
	{
		public InstanceID m_ownerInstance;
	}

	public class Data : IDataContainer
	{
		public void Serialize(DataSerializer s)
		{
			Dictionary<InstanceID, string> names = Singleton<InstanceManager>.instance.m_names;
			// The count goes first so Deserialize knows how many id and name pairs to read back.
			s.WriteUInt32((uint)names.Count);
			foreach (KeyValuePair<InstanceID, string> name in names)
			{
				s.WriteUInt32(name.Key.RawData);
				s.WriteUniqueString(name.Value);
			}
		}

		public void Deserialize(DataSerializer s)
		{
			InstanceManager instance = Singleton<InstanceManager>.instance;
			// Clearing first makes the loaded names replace the current ones instead of merging
			// with them.
			instance.m_names.Clear();
			uint count = s.ReadUInt32();
			for (uint i = 0u; i < count; i++)
			{
				InstanceID id = default(InstanceID);
				id.RawData = s.ReadUInt32();
				// Going through SetName means a stored empty name adds no entry.
				instance.SetName(id, s.ReadUniqueString());
			}
		}

		public void AfterDeserialize(DataSerializer s)
		{
		}
	}

	private readonly ThreadProfiler m_simulationProfiler = new ThreadProfiler();

	private readonly Dictionary<InstanceID, string> m_names = new Dictionary<InstanceID, string>();

	private readonly Dictionary<InstanceID, Group> m_groups = new Dictionary<InstanceID, Group>();

	private void Awake()
	{
		SimulationManager.RegisterManager(this);
	}

	public string GetName()
	{
		return base.gameObject.name;
	}

	public ThreadProfiler GetSimulationProfiler()
	{
		return this.m_simulationProfiler;
	}

	public void SimulationStep(int subStep)
	{
		this.m_simulationProfiler.BeginStep();
		this.m_simulationProfiler.EndStep();
	}

	public void EarlyUpdateData()
	{
	}

	public void UpdateData(SimulationManager.UpdateMode mode)
	{
	}

	public void LateUpdateData(SimulationManager.UpdateMode mode)
	{
	}

	public void GetData(FastList<IDataContainer> data)
	{
		// Only this container is saved, and it covers just the names; groups are not written.
		data.Add(new Data());
	}

	public void ResetData()
	{
		this.m_names.Clear();
		this.m_groups.Clear();
	}

	public void SetName(InstanceID id, string name)
	{
		// A null or empty name removes the entry, so GetName then returns null.
		if (string.IsNullOrEmpty(name))
		{
			this.m_names.Remove(id);
		}
		else
		{
			this.m_names[id] = name;
		}
	}

	public string GetName(InstanceID id)
	{
		string name;
		return this.m_names.TryGetValue(id, out name) ? name : null;
	}

	public void ReleaseInstance(InstanceID id)
	{
		this.m_names.Remove(id);
		// Drops both the name and the group, so a later lookup with this id finds neither.
		this.m_groups.Remove(id);
	}

	public Group GetGroup(InstanceID id)
	{
		Group group;
		return this.m_groups.TryGetValue(id, out group) ? group : null;
	}

	public void SetGroup(InstanceID id, Group group)
	{
		if (group == null)
		{
			this.m_groups.Remove(id);
		}
		else
		{
			// The Group is stored by reference, so several ids can share one Group object.
			this.m_groups[id] = group;
		}
	}

	public void CopyGroup(InstanceID source, InstanceID target)
	{
		// If the source has no group, GetGroup gives null and the target's group is removed.
		this.SetGroup(target, this.GetGroup(source));
	}

	/// <summary>
	/// Where a building stands, how it is turned and how large it is.
	/// </summary>
	public static bool GetPosition(InstanceID id, out Vector3 position, out Quaternion rotation, out Vector3 size)
	{
		// Only buildings have a position here; any other type, or building 0, returns false.
		if (id.Type == InstanceType.Building && id.Building != 0)
		{
			Building building = Singleton<BuildingManager>.instance.m_buildings.m_buffer[id.Building];
			BuildingInfo info = building.Info;
			if ((building.m_flags & Building.Flags.Created) != Building.Flags.None && info != null)
			{
				position = building.m_position;
				// The angle is stored in radians and turned into degrees about the downward axis,
				// e.g. π/2 becomes 90°.
				rotation = Quaternion.AngleAxis(building.m_angle * Mathf.Rad2Deg, Vector3.down);
				size = info.m_size;
				return true;
			}
		}
		// A missing or uncreated building gets zeroed outputs and false, because out parameters
		// must always be set.
		position = Vector3.zero;
		rotation = Quaternion.identity;
		size = Vector3.zero;
		return false;
	}
}
