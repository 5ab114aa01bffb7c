/*
 * Runs a campus academic-year event and keeps each campus building's year timed to the main
 * campus. CreateEvent either copies the main campus event's frames or marks its own park as the
 * main campus, and it picks up to two toga-party times. SimulationStep turns the elapsed frames
 * into a year fraction through GetYearProgress. It uses that fraction to start the parties and to
 * show the midterm guide once the year is about half over. EndEvent and Cancel read and change the
 * park's m_isMainCampus flag, which is shared through the DistrictManager park buffer, and several
 * lifecycle steps mark the global event data dirty.
 */
using System;
using ColossalFramework;
using ColossalFramework.Globalization;
using UnityEngine;

public class AcademicYearAI : EventAI
{
	/// <summary>
	/// Returns the share of the span from m_createdFrame to m_startFrame plus the event duration
	/// that has passed. A current frame before creation counts as 0, but the result is not capped
	/// at 1. Example: created 1000, start 3000, duration 4000 frames gives a total of 6000; at
	/// frame 4000, 3000 frames have passed, so the result is 0.5.
	/// </summary>
	public float GetYearProgress(ushort eventID, ref EventData data)
	{
		uint currentFrameIndex = Singleton<SimulationManager>.instance.m_currentFrameIndex;
		uint durationFrames = (uint)Mathf.RoundToInt(m_eventDuration * SimulationManager.DAYTIME_HOUR_TO_FRAME);
		uint totalFrames = data.m_startFrame - data.m_createdFrame + durationFrames;
		uint clampedFrame = Math.Max(data.m_createdFrame, currentFrameIndex);
		uint elapsedFrames = clampedFrame - data.m_createdFrame;
		float yearProgress = ((float)elapsedFrames / (float)totalFrames);
		return yearProgress;
	}

	public override void InitializeAI()
	{
		base.InitializeAI();
	}

	public override void ReleaseAI()
	{
		base.ReleaseAI();
	}

	public override string GetDebugString(ushort eventID, ref EventData data)
	{
		string str = base.GetDebugString(eventID, ref data);
		return str;
	}

	protected override string GetEventName(ushort eventID, ref EventData data)
	{
		string eventName = base.GetEventName(eventID, ref data);
		string bandName = GetBandName(eventID, ref data);
		return StringUtils.SafeFormat("{0}\n{1}", eventName, bandName);
	}

	/// <summary>
	/// Uses the event colour for both colours only when no info view is open. The event is drawn as
	/// idle when it lacks the Active flag or when active is below 0.1.
	/// </summary>
	public override void GetAnimationState(ushort eventID, ref EventData data, ref float active, ref int state, ref bool playActiveState, ref Color color1, ref Color color2)
	{
		if (Singleton<InfoManager>.instance.CurrentMode == InfoManager.InfoMode.None)
		{
			color1 = data.m_color;
			color2 = color1;
		}
		if ((active < 0.1f) || ((data.m_flags & EventData.Flags.Active) == EventData.Flags.None))
		{
			active = 0f;
			state = 0;
			playActiveState = false;
		}
		else
		{
			state = 1;
		}
	}

	public override void CreateEvent(ushort eventID, ref EventData data)
	{
		// When a main campus exists and it is a different building, this event copies the start,
		// created and expire frames of the main campus building's event, so every campus year runs
		// in step. If that building has no event, the error is logged and the event keeps its own
		// frames. With no main campus, the park holding this building becomes the main campus.
		base.CreateEvent(eventID, ref data);

		DistrictManager districtManager = Singleton<DistrictManager>.instance;
		ushort mainCampusBuildingID = 0;
		if (districtManager.MainCampusExists(out mainCampusBuildingID))
		{
			if (mainCampusBuildingID != data.m_building)
			{
				BuildingManager buildingManager = Singleton<BuildingManager>.instance;
				EventManager eventManager = Singleton<EventManager>.instance;
				ushort eventIndex = buildingManager.m_buildings.m_buffer[mainCampusBuildingID].m_eventIndex;
				if (eventIndex != 0)
				{
					data.m_startFrame = eventManager.m_events.m_buffer[eventIndex].m_startFrame;
					data.m_createdFrame = eventManager.m_events.m_buffer[eventIndex].m_createdFrame;
					data.m_expireFrame = eventManager.m_events.m_buffer[eventIndex].m_expireFrame;
				}
				else
				{
					Debug.LogError("Could not get event from main campus");
				}
			}
		}
		else
		{
			BuildingManager buildingManager = Singleton<BuildingManager>.instance;

			byte park = districtManager.GetPark(buildingManager.m_buildings.m_buffer[data.m_building].m_position);
			districtManager.m_parks.m_buffer[park].m_isMainCampus = true;
		}

		// Each party time is a fraction of the year, compared later against GetYearProgress. The
		// first falls between 0.01 and 0.5, the second between 0.51 and 0.99, and each is set only
		// when its roll is below 80. A value of 0 means no party, because SimulationStep only acts
		// on positive times.
		int roll = Singleton<SimulationManager>.instance.m_randomizer.Int32(0, 100);
		if (roll < 80)
			data.m_togaPartyStartTime1 = (float)Singleton<SimulationManager>.instance.m_randomizer.Int32(10, 500) / 1000f;
		else
			data.m_togaPartyStartTime1 = 0f;

		roll = Singleton<SimulationManager>.instance.m_randomizer.Int32(0, 100);
		if (roll < 80)
			data.m_togaPartyStartTime2 = (float)Singleton<SimulationManager>.instance.m_randomizer.Int32(510, 990) / 1000f;
		else
			data.m_togaPartyStartTime2 = 0f;
	}

	/// <summary>
	/// Scans the other buildings of the same service whose AI supports this event type and returns
	/// the event that has the latest start frame. Because the test is &gt;=, a tie goes to the
	/// building later in the list. Returns 0 when there is no building or no match.
	/// </summary>
	protected virtual ushort GetSimilarEvent(ushort eventID, ref EventData data)
	{
		ushort result = 0;
		if (data.m_building != 0)
		{
			BuildingManager buildingManager = Singleton<BuildingManager>.instance;
			EventManager eventManager = Singleton<EventManager>.instance;
			BuildingInfo info = buildingManager.m_buildings.m_buffer[data.m_building].Info;
			FastList<ushort> serviceBuildings = buildingManager.GetServiceBuildings(info.m_class.m_service);
			uint latestStartFrame = 0u;
			for (int i = 0; i < serviceBuildings.m_size; i++)
			{
				ushort buildingID = serviceBuildings.m_buffer[i];
				if (buildingID == data.m_building)
				{
					continue;
				}
				BuildingInfo info2 = buildingManager.m_buildings.m_buffer[buildingID].Info;
				if (!info2.m_buildingAI.SupportEvents(m_info.m_type, (EventManager.EventGroup)(-1)))
				{
					continue;
				}
				ushort eventIndex = buildingManager.m_buildings.m_buffer[buildingID].m_eventIndex;
				if (eventIndex != 0 && eventManager.m_events.m_buffer[eventIndex].m_startFrame >= latestStartFrame)
				{
					result = eventIndex;
					latestStartFrame = eventManager.m_events.m_buffer[eventIndex].m_startFrame;
				}
			}
		}
		return result;
	}

	public override void ReleaseEvent(ushort eventID, ref EventData data)
	{
		// Marks the global event data dirty only when the released event was preparing or active.
		if ((data.m_flags & (EventData.Flags.Preparing | EventData.Flags.Active)) != 0)
		{
			Singleton<EventManager>.instance.m_globalEventDataDirty = true;
		}
		base.ReleaseEvent(eventID, ref data);
	}

	public override void SimulationStep(ushort eventID, ref EventData data)
	{
		base.SimulationStep(eventID, ref data);

		DistrictManager districtManager = Singleton<DistrictManager>.instance;
		BuildingManager buildingManager = Singleton<BuildingManager>.instance;
		Vector3 pos = buildingManager.m_buildings.m_buffer[data.m_building].m_position;
		byte park = districtManager.GetPark(pos);
		// The midterm guide needs the building to be in the main campus park and that park to have
		// a main gate. It becomes eligible on every step once the year passes 0.495.
		if(park != 0)
		{
			ushort mainGate = districtManager.m_parks.m_buffer[park].m_mainGate;
			bool isMainCampus = districtManager.m_parks.m_buffer[park].m_isMainCampus;
			if (isMainCampus && mainGate != 0)
			{
				float yearProgress = GetYearProgress(eventID, ref data);
				if (yearProgress > 0.495f)
				{
					GuideController properties = Singleton<GuideManager>.instance.m_properties;
					if ((object)properties != null)
					{
						districtManager.m_academicYearMidterm.Activate(properties.m_academicYearMidterm, mainGate);
					}
				}
			}
		}

		if (data.m_togaPartyStartTime1 > 0f || data.m_togaPartyStartTime2 > 0f)
		{
			float yearProgress = GetYearProgress(eventID, ref data);

			// Each time is reset to 0 after its party starts, so each party fires at most once.
			// Both parties can start in the same step if progress has passed both times.
			if (data.m_togaPartyStartTime1 > 0f && data.m_togaPartyStartTime1 <= yearProgress)
			{
				StartTogaParty(eventID, ref data, DistrictPark.TogaParty.First);
				data.m_togaPartyStartTime1 = 0f;
			}

			if (data.m_togaPartyStartTime2 > 0f && data.m_togaPartyStartTime2 <= yearProgress)
			{
				StartTogaParty(eventID, ref data, DistrictPark.TogaParty.Second);
				data.m_togaPartyStartTime2 = 0f;
			}
		}
	}

	/// <summary>
	/// Starts the party only when the building sits in a campus park, then posts a generic chirp
	/// from a random resident.
	/// </summary>
	private void StartTogaParty(ushort eventID, ref EventData data, DistrictPark.TogaParty party)
	{
		DistrictManager districtManager = Singleton<DistrictManager>.instance;
		BuildingManager buildingManager = Singleton<BuildingManager>.instance;
		Vector3 pos = buildingManager.m_buildings.m_buffer[data.m_building].m_position;

		byte park = districtManager.GetPark(pos);
		if ((park != 0) && districtManager.m_parks.m_buffer[park].IsCampus)
		{
			districtManager.m_parks.m_buffer[park].StartTogaParty(park, party);
			Singleton<MessageManager>.instance.TryCreateMessage("TOGAPARTYCHIRP_GENERIC", null, Singleton<MessageManager>.instance.GetRandomResidentID());
		}
	}

	protected override void BeginPreparing(ushort eventID, ref EventData data)
	{
		base.BeginPreparing(eventID, ref data);
		Singleton<EventManager>.instance.m_globalEventDataDirty = true;
	}

	protected override void EndEvent(ushort eventID, ref EventData data)
	{
		base.EndEvent(eventID, ref data);
		Singleton<EventManager>.instance.m_globalEventDataDirty = true;

		// Only the main campus's event reports the end of the year to the DistrictManager.
		byte park = Singleton<DistrictManager>.instance.GetPark(Singleton<BuildingManager>.instance.m_buildings.m_buffer[data.m_building].m_position);
		if (park != 0 && Singleton<DistrictManager>.instance.m_parks.m_buffer[park].m_isMainCampus)
		{
			Singleton<DistrictManager>.instance.OnAcademicYearEnded();
		}
	}

	protected override void EndDisorganizing(ushort eventID, ref EventData data)
	{
		base.EndDisorganizing(eventID, ref data);
		Singleton<EventManager>.instance.m_globalEventDataDirty = true;
	}

	protected override void Cancel(ushort eventID, ref EventData data)
	{
		base.Cancel(eventID, ref data);

		// Cancelling the main campus event clears its flag and asks the DistrictManager for a new
		// main campus. Campus events created afterwards then copy their timing from the new main
		// campus instead.
		byte park = Singleton<DistrictManager>.instance.GetPark(Singleton<BuildingManager>.instance.m_buildings.m_buffer[data.m_building].m_position);
		if (park != 0 && Singleton<DistrictManager>.instance.m_parks.m_buffer[park].m_isMainCampus)
		{
			Singleton<DistrictManager>.instance.m_parks.m_buffer[park].m_isMainCampus = false;
			Singleton<DistrictManager>.instance.AssignNewMainCampus();
		}
	}

	public override void SetColor(ushort eventID, ref EventData data, Color32 newColor)
	{
		// Only the RGB channels are compared, so a change to alpha alone does nothing. The new
		// colour is also written to the next event on the building, and the building and every
		// building listed as a location of this event are recoloured and redrawn.
		if (newColor.r != data.m_color.r || newColor.g != data.m_color.g || newColor.b != data.m_color.b)
		{
			base.SetColor(eventID, ref data, newColor);

			if(data.m_nextBuildingEvent != 0)
				Singleton<EventManager>.instance.m_events.m_buffer[data.m_nextBuildingEvent].m_color = newColor;

			Singleton<EventManager>.instance.m_globalEventDataDirty = true;

			if (data.m_building != 0)
			{
				Singleton<BuildingManager>.instance.UpdateBuildingColors(data.m_building);
				Singleton<BuildingManager>.instance.UpdateBuildingRenderer(data.m_building, false);
			}
			if (Singleton<EventManager>.instance.m_eventLocations.TryGetValue(eventID, out var value))
			{
				foreach (ushort item in value)
				{
					Singleton<BuildingManager>.instance.UpdateBuildingColors(item);
					Singleton<BuildingManager>.instance.UpdateBuildingRenderer(item, false);
				}
			}
			Singleton<GuideManager>.instance.m_festivalColorNotUsed.Disable();
		}
	}

	public override void SetTicketPrice(ushort eventID, ref EventData data, int newPrice)
	{
		// The offset is stored on the shared m_info, so it applies to every event that uses this
		// info, and GetTicketPrice adds it back. Example: m_ticketPrice 20 and newPrice 25 give an
		// offset of 5. The guide hint is disabled only when the offset actually changes.
		int priceOffset = newPrice - m_ticketPrice;
		if (priceOffset != m_info.m_ticketPriceOffset)
		{
			m_info.m_ticketPriceOffset = priceOffset;
			Singleton<GuideManager>.instance.m_ticketPricesNotUsed.Disable();
		}
	}

	public override uint CalculateStartFrame(uint prevExpireFrame, bool checkCurrentFrame)
	{
		SimulationManager simulationManager = Singleton<SimulationManager>.instance;
		// The start is set one preparation period after either the current frame or
		// prevExpireFrame. It is pushed later if the previous event would still be running when
		// preparation begins. Example: prepareFrames 100, current frame 1000 and prevExpireFrame
		// 1050 give a start of 1100 at first, but 1050 is later than 1000, so the start becomes
		// 1150.
		uint prepareFrames = (uint)Mathf.RoundToInt(m_prepareDuration * SimulationManager.DAYTIME_HOUR_TO_FRAME);
		uint startFrame;
		if (checkCurrentFrame)
		{
			uint currentFrameIndex = simulationManager.m_currentFrameIndex;
			startFrame = currentFrameIndex + prepareFrames;
		}
		else
		{
			startFrame = prevExpireFrame + prepareFrames;
		}
		if (prevExpireFrame > startFrame - prepareFrames)
		{
			startFrame = prevExpireFrame + prepareFrames;
		}
		return startFrame;
	}

	public override int GetEventPriority(int freeSpace, int maxSpace)
	{
		return 8;
	}

	public override Color32 GetCitizenColor(ushort eventID, ref EventData data, uint citizen)
	{
		return new Color32(0, 0, 0, 0);
	}

	public override Color32 GetBuildingColor(ushort eventID, ref EventData data)
	{
		return Color.white;
	}

	/// <summary>
	/// Only the Active flag counts, so a preparing event does not show the building as active.
	/// </summary>
	public override bool IsBuildingActive(ushort eventID, ref EventData data)
	{
		return (data.m_flags & EventData.Flags.Active) != EventData.Flags.None;
	}

	public override DistrictPolicies.Event GetEventPolicyMask(ushort eventID, ref EventData data)
	{
		return DistrictPolicies.Event.BandAdvertisement | DistrictPolicies.Event.PremiumStudio;
	}

	public override int GetBudget(ushort eventID, ref EventData data)
	{
		return 100;
	}

	public override int GetTicketPrice(ushort eventID, ref EventData data)
	{
		return m_ticketPrice + m_info.m_ticketPriceOffset;
	}

	public override int GetCapacity(ushort eventID, ref EventData data, int orig, int max)
	{
		return 500;
	}

	public override void ModifyNoise(ushort eventID, ref EventData data, ref int accumulation, ref float range)
	{
		// Idle events make a quarter of the noise. A preparing event stays at a quarter until it
		// is within prepareFrames of its start, then rises toward full. Active events leave the
		// noise unchanged.
		if ((data.m_flags & (EventData.Flags.Preparing | EventData.Flags.Active)) == EventData.Flags.None)
		{
			accumulation >>= 2;
			range *= 0.25f;
		}
		else if ((data.m_flags & EventData.Flags.Active) == EventData.Flags.None)
		{
			uint prepareFrames = (uint)Mathf.RoundToInt(m_prepareDuration * SimulationManager.DAYTIME_HOUR_TO_FRAME);
			uint startFrame = data.m_startFrame;
			uint currentFrameIndex = Singleton<SimulationManager>.instance.m_currentFrameIndex;
			if (currentFrameIndex + prepareFrames <= startFrame)
			{
				accumulation >>= 2;
				range *= 0.25f;
			}
			else if (currentFrameIndex < startFrame)
			{
				// Scales the noise linearly from 64/256 at the start of preparation to 256/256 at
				// the start frame. Example: prepareFrames = 1000, 500 frames left gives 256 -
				// 500*192/1000 = 256 - 96 = 160, or 62.5%.
				int noiseScale = 256 - (int)((startFrame - currentFrameIndex) * 192 / prepareFrames);
				accumulation = accumulation * noiseScale >> 8;
				range = range * (float)noiseScale / 256f;
			}
		}
	}

	public override int GetCrimeAccumulation(ushort eventID, ref EventData data, int orig)
	{
		int crime = orig;
		// While the event is preparing or active, crime rises by about 5%, rounded up. Example:
		// 100 becomes 100 + 119/20 = 105.
		if ((data.m_flags & (EventData.Flags.Preparing | EventData.Flags.Active)) != 0)
		{
			return crime + ((crime + 19) / 20);
		}
		// Otherwise crime is scaled down by the event's security budget relative to
		// m_securityBudget, and the Max guards against dividing by zero. Example: equal budgets
		// give a factor of 60, so 100 crime becomes (6000 + 50)/100 = 60. A budget of 0 leaves
		// crime unchanged.
		int securityFactor = Mathf.Clamp(100 - data.m_securityBudget * 40 / Mathf.Max(1, m_securityBudget), 0, 100);
		crime = (crime * securityFactor + 50) / 100;
		return crime;
	}

	public override string GetDefaultName(ushort eventID, ref EventData data)
	{
		return GetBandName(eventID, ref data);
	}

	/// <summary>
	/// Returns the localized academic-year title when the info has a prefab data index, otherwise
	/// null. GetEventName puts this under the base name on a new line.
	/// </summary>
	public string GetBandName(ushort eventID, ref EventData data)
	{
		if(m_info.m_prefabDataIndex != -1)
			return Locale.Get("CAMPUSPANEL_TAB_ACADEMICYEAR");

		return null;
	}

	public MessageInfo m_onPrepareMessage;
	public ManualMilestone m_completePassMilestone;
	public Color m_defaultBandColor = Color.white;
	public Color m_defaultThemeColor = Color.white;
	public BuildingInfo[] m_customSubBuildings;

	/// <summary>
	/// Computes 50 plus the info's offset plus the band bonus, scaled by the monument factor, and
	/// clamps the sum to 0 to 100. Example: a bonus of 2048, a factor of 0 and an offset of 0 give
	/// 2048*100/102400 = 2, so the popularity is 52.
	/// </summary>
	public static int GetPopularity(EventInfo bandInfo)
	{
		int monumentBoost = Singleton<BuildingManager>.instance.m_finalMonumentEffect[1].m_factor;
		int musicBoost = Singleton<EventManager>.instance.m_finalBandPopularityBonus * (100 + monumentBoost) / 102400;
		return Mathf.Clamp(50 + bandInfo.m_popularityOffset + musicBoost, 0, 100);
	}
}
