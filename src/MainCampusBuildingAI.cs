using ColossalFramework;

/// <summary>
/// The administration building of a campus area; it claims the area and sets its campus type.
/// As the area's main building it holds the campus's academic year (an event it supports): the
/// next year is made once the current one has ended.
/// </summary>
public class MainCampusBuildingAI : PlayerBuildingAI
{
	public DistrictPark.ParkType m_campusType;

	public override void CreateBuilding(ushort buildingID, ref Building data)
	{
		base.CreateBuilding(buildingID, ref data);
		Singleton<SimulationManager>.instance.AddAction(Singleton<DistrictManager>.instance.CheckParkGates);
	}

	public override void SimulationStep(ushort buildingID, ref Building data)
	{
		base.SimulationStep(buildingID, ref data);
		EventManager eventManager = Singleton<EventManager>.instance;
		DistrictManager districtManager = Singleton<DistrictManager>.instance;
		byte park = districtManager.GetPark(data.m_position);
		ushort eventIndex = data.m_eventIndex;
		bool yearOver = eventIndex == 0 || ((eventManager.m_events.m_buffer[eventIndex].m_flags & EventData.Flags.Completed) != EventData.Flags.None && eventManager.m_events.m_buffer[eventIndex].m_nextBuildingEvent == 0);
		// Another campus's year is copied from the main campus's, so it waits until that one has
		// moved on to its next year.
		ushort mainBuilding;
		if (districtManager.MainCampusExists(out mainBuilding) && mainBuilding != buildingID)
		{
			ushort mainEvent = Singleton<BuildingManager>.instance.m_buildings.m_buffer[mainBuilding].m_eventIndex;
			yearOver &= (eventManager.m_events.m_buffer[mainEvent].m_flags & EventData.Flags.Completed) == EventData.Flags.None;
		}
		if (park == 0 || districtManager.m_parks.m_buffer[park].m_mainGate != buildingID || !yearOver)
		{
			return;
		}
		for (uint i = 0u; i < PrefabCollection<EventInfo>.LoadedCount(); i++)
		{
			EventInfo info = PrefabCollection<EventInfo>.GetLoaded(i);
			if (info != null && this.SupportEvents(info.m_type, info.m_group))
			{
				eventManager.CreateEvent(out eventIndex, buildingID, info);
				return;
			}
		}
	}

	public override void ReleaseBuilding(ushort buildingID, ref Building data)
	{
		base.ReleaseBuilding(buildingID, ref data);
		Singleton<SimulationManager>.instance.AddAction(Singleton<DistrictManager>.instance.CheckParkGates);
	}
}
