/*
 * Moves one event through its phases by changing flags on the EventData that EventManager owns and
 * steps each frame. SimulationStep compares the current simulation frame with m_startFrame and
 * m_expireFrame, which EventManager sets from CalculateStartFrame and m_eventDuration, and calls
 * the overridable hooks BeginPreparing, BeginEvent, EndEvent and EndDisorganizing. The building's
 * EventActive flag is set in BeginEvent and cleared in EndEvent or Cancel. Releasing the event is
 * left to EventManager.ReleaseEvent. Most other virtual members return neutral defaults for
 * subclasses to replace.
 */
using ColossalFramework;
using UnityEngine;

/// <summary>
/// Behaviour of an event prefab. An event goes through its phases by the frames set when it is
/// created: preparing (m_prepareDuration hours before the start), active (m_eventDuration hours
/// from the start frame to the expire frame), disorganizing (m_prepareDuration hours after it),
/// then it is released. A cancelled event, or one whose building is gone, is released at once.
/// </summary>
public class EventAI : PrefabAI
{
	/// <summary>
	/// Not serialized with the prefab. GetEventName, GetDefaultName and GetTicketPrice all
	/// dereference it, so it must be set before any of them is called.
	/// </summary>
	[System.NonSerialized]
	public EventInfo m_info;

	public float m_eventDuration = 2f;

	/// <summary>
	/// Used on both sides of the event: as the lead time before m_startFrame in which the event
	/// prepares, and as the span after m_expireFrame in which it disorganizes.
	/// </summary>
	public float m_prepareDuration = 2f;

	public int m_ticketPrice;

	public int m_securityBudget = 100;

	protected static uint HoursToFrames(float hours)
	{
		// Rounds to the nearest whole frame before the cast to uint.
		return (uint)Mathf.RoundToInt(hours * SimulationManager.DAYTIME_HOUR_TO_FRAME);
	}

	public virtual string GetDebugString(ushort eventID, ref EventData data)
	{
		return data.m_flags.ToString();
	}

	/// <summary>
	/// The name given by the player, or the prefab's title.
	/// </summary>
	protected virtual string GetEventName(ushort eventID, ref EventData data)
	{
		if ((data.m_flags & EventData.Flags.CustomName) != EventData.Flags.None)
		{
			InstanceID id = default(InstanceID);
			id.Event = eventID;
			string name = Singleton<InstanceManager>.instance.GetName(id);
			// A CustomName flag with no stored name still falls back to the localized title.
			if (name != null)
			{
				return name;
			}
		}
		return this.m_info.GetLocalizedTitle();
	}

	public virtual string GetDefaultName(ushort eventID, ref EventData data)
	{
		return this.m_info.GetLocalizedTitle();
	}

	public virtual void GetAnimationState(ushort eventID, ref EventData data, ref float active, ref int state, ref bool playActiveState, ref Color color1, ref Color color2)
	{
	}

	public virtual bool GetAudioState(ushort eventID, ref EventData data, ref float volume, ref float maxDistance, ref AudioInfo clip)
	{
		return false;
	}

	public virtual void CreateEvent(ushort eventID, ref EventData data)
	{
		// Both values are stored as ushort, so they are clamped first. A ticket price of -5 is
		// stored as 0, and 70000 is stored as 65535.
		data.m_securityBudget = (ushort)Mathf.Clamp(this.m_securityBudget, 0, 65535);
		data.m_ticketPrice = (ushort)Mathf.Clamp(this.GetTicketPrice(eventID, ref data), 0, 65535);
	}

	public virtual void ReleaseEvent(ushort eventID, ref EventData data)
	{
	}

	public virtual void BuildingRelocated(ushort eventID, ref EventData data)
	{
	}

	/// <summary>
	/// Moves the event on to its next phase once the current frame reaches it.
	/// </summary>
	public virtual void SimulationStep(ushort eventID, ref EventData data)
	{
		EventManager instance = Singleton<EventManager>.instance;
		if (data.m_building != 0)
		{
			Building.Flags flags = Singleton<BuildingManager>.instance.m_buildings.m_buffer[data.m_building].m_flags;
			// Masking Created and Deleted together and comparing the result with Created catches
			// both a building that was never created and one that was deleted.
			if ((flags & (Building.Flags.Created | Building.Flags.Deleted)) != Building.Flags.Created && (data.m_flags & EventData.Flags.Completed) != EventData.Flags.None)
			{
				// Its building gone, a completed event is only cleared up: it goes without being called off.
				instance.ReleaseEvent(eventID);
				return;
			}
			// An event that has not completed is cancelled instead. The Cancelled check below then
			// releases it in this same step.
			if ((flags & (Building.Flags.Created | Building.Flags.Deleted)) != Building.Flags.Created && (data.m_flags & EventData.Flags.Cancelled) == EventData.Flags.None)
			{
				this.Cancel(eventID, ref data);
			}
		}
		if ((data.m_flags & (EventData.Flags.Created | EventData.Flags.Deleted)) != EventData.Flags.Created)
		{
			return;
		}
		// This also releases an event that was cancelled a few lines above, so a cancel takes
		// effect in the step where it happens.
		if ((data.m_flags & EventData.Flags.Cancelled) != EventData.Flags.None)
		{
			instance.ReleaseEvent(eventID);
			return;
		}
		uint currentFrame = Singleton<SimulationManager>.instance.m_currentFrameIndex;
		uint prepareFrames = HoursToFrames(this.m_prepareDuration);
		// The branches run from the last phase to the first, and only one of them fires, so there
		// is at most one transition per step. If an event's start frame has already passed when it
		// is created, it becomes Preparing on one step and Active on the next.
		if ((data.m_flags & EventData.Flags.Disorganizing) != EventData.Flags.None)
		{
			// With an expire frame of 1000 and a prepareFrames value of 50, the event is released
			// at frame 1050.
			if (currentFrame >= data.m_expireFrame + prepareFrames)
			{
				this.EndDisorganizing(eventID, ref data);
				instance.ReleaseEvent(eventID);
			}
		}
		else if ((data.m_flags & EventData.Flags.Active) != EventData.Flags.None)
		{
			if (currentFrame >= data.m_expireFrame)
			{
				this.EndEvent(eventID, ref data);
			}
		}
		else if ((data.m_flags & EventData.Flags.Preparing) != EventData.Flags.None)
		{
			if (currentFrame >= data.m_startFrame)
			{
				this.BeginEvent(eventID, ref data);
			}
		}
		else if ((data.m_flags & (EventData.Flags.Completed | EventData.Flags.Expired)) == EventData.Flags.None && currentFrame + prepareFrames >= data.m_startFrame)
		{
			this.BeginPreparing(eventID, ref data);
		}
	}

	protected virtual void BeginPreparing(ushort eventID, ref EventData data)
	{
		data.m_flags |= EventData.Flags.Preparing;
	}

	protected virtual void BeginEvent(ushort eventID, ref EventData data)
	{
		// Swaps Preparing for Active in a single assignment.
		data.m_flags = (data.m_flags & ~EventData.Flags.Preparing) | EventData.Flags.Active;
		if (data.m_building != 0)
		{
			Singleton<BuildingManager>.instance.m_buildings.m_buffer[data.m_building].m_flags |= Building.Flags.EventActive;
		}
	}

	/// <summary>
	/// Ends the event: the ticket money taken goes to the city's income.
	/// </summary>
	protected virtual void EndEvent(ushort eventID, ref EventData data)
	{
		// Setting Completed and Disorganizing together sends later steps into the Disorganizing
		// branch. Completed also means that if the building disappears, the event is released
		// rather than cancelled.
		data.m_flags = (data.m_flags & ~EventData.Flags.Active) | EventData.Flags.Completed | EventData.Flags.Disorganizing;
		if (data.m_building != 0)
		{
			Singleton<BuildingManager>.instance.m_buildings.m_buffer[data.m_building].m_flags &= ~Building.Flags.EventActive;
			// Ticket money is booked to public income only when there is a building, because the
			// income is recorded under the building's class. m_totalTicket accumulates the money
			// either way.
			if (data.m_ticketMoney != 0uL)
			{
				BuildingInfo info = Singleton<BuildingManager>.instance.m_buildings.m_buffer[data.m_building].Info;
				Singleton<EconomyManager>.instance.AddResource(EconomyManager.Resource.PublicIncome, (int)data.m_ticketMoney, info.m_class);
			}
		}
		data.m_totalTicket += data.m_ticketMoney;
	}

	protected virtual void EndDisorganizing(ushort eventID, ref EventData data)
	{
		// Expired replaces Disorganizing. SimulationStep releases the event right after this call.
		data.m_flags = (data.m_flags & ~EventData.Flags.Disorganizing) | EventData.Flags.Expired;
	}

	protected virtual void Cancel(ushort eventID, ref EventData data)
	{
		// All three phase flags are cleared, but Completed is kept.
		data.m_flags = (data.m_flags & ~(EventData.Flags.Preparing | EventData.Flags.Active | EventData.Flags.Disorganizing)) | EventData.Flags.Cancelled;
		if (data.m_building != 0)
		{
			Singleton<BuildingManager>.instance.m_buildings.m_buffer[data.m_building].m_flags &= ~Building.Flags.EventActive;
		}
	}

	public virtual void SetColor(ushort eventID, ref EventData data, Color32 newColor)
	{
		data.m_color = newColor;
	}

	public virtual void SetTicketPrice(ushort eventID, ref EventData data, int newPrice)
	{
	}

	/// <summary>
	/// The event starts after its preparation, counted from now or from the end of the event
	/// before it, whichever is later.
	/// </summary>
	public virtual uint CalculateStartFrame(uint prevExpireFrame, bool checkCurrentFrame)
	{
		// With prevExpireFrame 500, current frame 800 and a prepareFrames value of 120, the result
		// is 920. With checkCurrentFrame false it is 620.
		uint from = checkCurrentFrame ? System.Math.Max(prevExpireFrame, Singleton<SimulationManager>.instance.m_currentFrameIndex) : prevExpireFrame;
		return from + HoursToFrames(this.m_prepareDuration);
	}

	public virtual int GetEventPriority(int freeSpace, int maxSpace)
	{
		return 0;
	}

	public virtual Color32 GetCitizenColor(ushort eventID, ref EventData data, uint citizen)
	{
		return new Color32(0, 0, 0, 0);
	}

	public virtual Color32 GetBuildingColor(ushort eventID, ref EventData data)
	{
		return Color.white;
	}

	public virtual bool IsBuildingActive(ushort eventID, ref EventData data)
	{
		// True only during the Active phase. It is false while preparing, while disorganizing and
		// after a cancel.
		return (data.m_flags & EventData.Flags.Active) != EventData.Flags.None;
	}

	public virtual DistrictPolicies.Event GetEventPolicyMask(ushort eventID, ref EventData data)
	{
		return DistrictPolicies.Event.None;
	}

	public virtual int GetBudget(ushort eventID, ref EventData data)
	{
		return 100;
	}

	public virtual int GetTicketPrice(ushort eventID, ref EventData data)
	{
		// The prefab's base price plus the info's offset. CreateEvent clamps the sum into the
		// ushort range.
		return this.m_ticketPrice + this.m_info.m_ticketPriceOffset;
	}

	public virtual int GetCapacity(ushort eventID, ref EventData data, int orig, int max)
	{
		return orig;
	}

	public virtual void ModifyNoise(ushort eventID, ref EventData data, ref int accumulation, ref float range)
	{
	}

	public virtual int GetCrimeAccumulation(ushort eventID, ref EventData data, int orig)
	{
		return orig;
	}

	public virtual void VisitorEnter(ushort eventID, ref EventData data, ushort buildingID, uint citizenID)
	{
	}
}
