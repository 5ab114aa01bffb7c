using System;
using System.Collections.Generic;
using ColossalFramework;
using UnityEngine;

/// <summary>
/// Holds the events (academic years, matches...) of the buildings. A building's events are
/// chained through m_nextBuildingEvent from the building's m_eventIndex, each one starting after
/// the one before it; every simulation frame each event's AI moves it through its phases.
/// </summary>
public class EventManager : SimulationManagerBase<EventManager, EventProperties>, ISimulationManager
{
	[Flags]
	public enum EventType
	{
		None = 0,
		Football = 1,
		VarsitySports = 2,
		AcademicYear = 4,
		SecondaryLocation = 8
	}

	[Flags]
	public enum EventGroup
	{
		None = 0,
		Sports = 1,
		Campus = 2
	}

	public const int MAX_EVENT_COUNT = 256;

	public Array16<EventData> m_events;

	public int m_eventCount;

	/// <summary>
	/// Set when an event changes what the city shows of events; the next step brings the event
	/// buildings' colours up to date.
	/// </summary>
	[NonSerialized]
	public bool m_globalEventDataDirty;

	/// <summary>
	/// The other buildings where an event takes place, by event.
	/// </summary>
	public Dictionary<ushort, List<ushort>> m_eventLocations = new Dictionary<ushort, List<ushort>>();

	public int m_finalBandPopularityBonus;

	protected override void Awake()
	{
		base.Awake();
		this.m_events = new Array16<EventData>(MAX_EVENT_COUNT);
		ushort item;
		this.m_events.CreateItem(out item);
	}

	/// <summary>
	/// A new event of the info at the building (0 for none), after the events already there.
	/// </summary>
	public bool CreateEvent(out ushort eventIndex, ushort building, EventInfo info)
	{
		if (!this.m_events.CreateItem(out eventIndex))
		{
			eventIndex = 0;
			return false;
		}
		BuildingManager buildingManager = Singleton<BuildingManager>.instance;
		uint prevExpireFrame = 0u;
		ushort last = 0;
		if (building != 0)
		{
			ushort next = buildingManager.m_buildings.m_buffer[building].m_eventIndex;
			int count = 0;
			while (next != 0 && ++count <= MAX_EVENT_COUNT)
			{
				last = next;
				next = this.m_events.m_buffer[next].m_nextBuildingEvent;
			}
			if (last != 0)
			{
				prevExpireFrame = this.m_events.m_buffer[last].m_expireFrame;
				this.m_events.m_buffer[last].m_nextBuildingEvent = eventIndex;
			}
			else
			{
				buildingManager.m_buildings.m_buffer[building].m_eventIndex = eventIndex;
			}
		}
		EventData data = default(EventData);
		data.m_flags = EventData.Flags.Created;
		data.Info = info;
		data.m_building = building;
		data.m_color = info.m_eventAI.GetBuildingColor(eventIndex, ref data);
		data.m_createdFrame = Singleton<SimulationManager>.instance.m_currentFrameIndex;
		data.m_startFrame = info.m_eventAI.CalculateStartFrame(prevExpireFrame, true);
		data.m_expireFrame = data.m_startFrame + (uint)Mathf.RoundToInt(info.m_eventAI.m_eventDuration * SimulationManager.DAYTIME_HOUR_TO_FRAME);
		this.m_events.m_buffer[eventIndex] = data;
		info.m_eventAI.CreateEvent(eventIndex, ref this.m_events.m_buffer[eventIndex]);
		this.m_eventCount = (int)this.m_events.ItemCount() - 1;
		this.m_globalEventDataDirty = true;
		return true;
	}

	/// <summary>
	/// Releases the event; its building goes on with the event after it.
	/// </summary>
	public void ReleaseEvent(ushort eventIndex)
	{
		ref EventData data = ref this.m_events.m_buffer[eventIndex];
		if ((data.m_flags & (EventData.Flags.Created | EventData.Flags.Deleted)) != EventData.Flags.Created)
		{
			return;
		}
		data.m_flags |= EventData.Flags.Deleted;
		EventInfo info = data.Info;
		if (info != null && info.m_eventAI != null)
		{
			info.m_eventAI.ReleaseEvent(eventIndex, ref data);
		}
		if (data.m_building != 0)
		{
			ref Building building = ref Singleton<BuildingManager>.instance.m_buildings.m_buffer[data.m_building];
			if ((data.m_flags & EventData.Flags.Active) != EventData.Flags.None)
			{
				building.m_flags &= ~Building.Flags.EventActive;
			}
			if (building.m_eventIndex == eventIndex)
			{
				building.m_eventIndex = data.m_nextBuildingEvent;
			}
			else
			{
				ushort prev = building.m_eventIndex;
				int count = 0;
				while (prev != 0 && ++count <= MAX_EVENT_COUNT)
				{
					if (this.m_events.m_buffer[prev].m_nextBuildingEvent == eventIndex)
					{
						this.m_events.m_buffer[prev].m_nextBuildingEvent = data.m_nextBuildingEvent;
						break;
					}
					prev = this.m_events.m_buffer[prev].m_nextBuildingEvent;
				}
			}
		}
		this.m_eventLocations.Remove(eventIndex);
		InstanceID id = default(InstanceID);
		id.Event = eventIndex;
		Singleton<InstanceManager>.instance.ReleaseInstance(id);
		data = default(EventData);
		this.m_events.ReleaseItem(eventIndex);
		this.m_eventCount = (int)this.m_events.ItemCount() - 1;
		this.m_globalEventDataDirty = true;
	}

	/// <summary>
	/// The colour of a citizen coming out of a building with the event; alpha 0 when the event
	/// gives none.
	/// </summary>
	public Color32 GetEventCitizenColor(ushort eventIndex, uint citizen)
	{
		if (eventIndex == 0)
		{
			return new Color32(0, 0, 0, 0);
		}
		EventInfo info = this.m_events.m_buffer[eventIndex].Info;
		return info.m_eventAI.GetCitizenColor(eventIndex, ref this.m_events.m_buffer[eventIndex], citizen);
	}

	protected override void SimulationStepImpl(int subStep)
	{
		if (subStep == 0)
		{
			return;
		}
		EventData[] buffer = this.m_events.m_buffer;
		for (int i = 1; i < buffer.Length; i++)
		{
			if ((buffer[i].m_flags & (EventData.Flags.Created | EventData.Flags.Deleted)) == EventData.Flags.Created)
			{
				EventInfo info = buffer[i].Info;
				if (info != null && info.m_eventAI != null)
				{
					info.m_eventAI.SimulationStep((ushort)i, ref buffer[i]);
				}
			}
		}
		if (this.m_globalEventDataDirty)
		{
			this.m_globalEventDataDirty = false;
			BuildingManager buildingManager = Singleton<BuildingManager>.instance;
			for (int j = 1; j < buffer.Length; j++)
			{
				if ((buffer[j].m_flags & EventData.Flags.Created) != EventData.Flags.None && buffer[j].m_building != 0)
				{
					buildingManager.UpdateBuildingColors(buffer[j].m_building);
				}
			}
		}
	}

	string ISimulationManager.GetName()
	{
		return this.GetName();
	}

	ThreadProfiler ISimulationManager.GetSimulationProfiler()
	{
		return this.GetSimulationProfiler();
	}

	void ISimulationManager.SimulationStep(int subStep)
	{
		this.SimulationStep(subStep);
	}
}
