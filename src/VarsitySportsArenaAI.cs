/*
 * Registers a varsity sports arena with the campus area it stands in, and keeps that campus's
 * arena lists, sport flags, attractiveness and policies in step with the building's life. A campus
 * counts only when its park index is nonzero, it is a campus, and it is not a GenericCampus; every
 * hook repeats this test. Create, load, relocation and area changes call AddArenaToArea and
 * RemoveArenaFromArea. Activation, collapse and deactivation call ActivateArenaInArea and
 * DeactivateArenaInArea. Add comes before activate and deactivate before remove. Each simulation
 * step also spawns mascots up to a per-building target and starts a match event of the arena's
 * sport when none is running.
 */
using System;

using ColossalFramework.Globalization;
using ColossalFramework.Math;
using ColossalFramework.Plugins;
using ColossalFramework;
using UnityEngine;

public class VarsitySportsArenaAI : MonumentAI
{
	/// <summary>
	/// Sport flags this arena serves; each set flag gets its own registration in the campus, one
	/// per entry of m_sportTypes.
	/// </summary>
	[BitMask]
	public DistrictPark.Sports m_sports = DistrictPark.Sports.None;
	/// <summary>
	/// Static attractiveness a campus gains when its first active arena of a sport appears, and
	/// loses when its last one goes.
	/// </summary>
	private const int CAMPUS_ATTRACTIVENESS = 80;
	/// <summary>
	/// Holds one value for the AI rather than one per building, so each BeginRelocating must be
	/// followed by its EndRelocating before another building relocates.
	/// </summary>
	private byte m_previousArea;
	/// <summary>
	/// The five sports checked against m_sports; each helper loops over this array and skips sports
	/// whose flag is not set.
	/// </summary>
	private DistrictPark.Sports[] m_sportTypes = new DistrictPark.Sports[5]
	{
		DistrictPark.Sports.Baseball,
		DistrictPark.Sports.Basketball,
		DistrictPark.Sports.Football,
		DistrictPark.Sports.Swimming,
		DistrictPark.Sports.TrackAndField
	};

	public static int CampusAttractiveness
	{
		get
		{
			return CAMPUS_ATTRACTIVENESS;
		}
	}

	/// <summary>
	/// Computes the accumulation once before the switch, though only the Tours and Tourism branches
	/// use it.
	/// </summary>
	public override Color GetColor(ushort buildingID, ref Building data, InfoManager.InfoMode infoMode)
	{
		int attractivenessAccumulation = GetAttractivenessAccumulation();
		switch (infoMode)
		{
			// In the Entertainment view only the LibraryEducation sub-mode shows active or
			// inactive colouring; any other sub-mode gets the neutral colour.
			case InfoManager.InfoMode.Entertainment:
				if (Singleton<InfoManager>.instance.CurrentSubMode == InfoManager.SubInfoMode.LibraryEducation)
				{
					if ((data.m_flags & Building.Flags.Active) != Building.Flags.None)
					{
						return Singleton<InfoManager>.instance.m_properties.m_modeProperties[(int)infoMode].m_activeColor;
					}
					return Singleton<InfoManager>.instance.m_properties.m_modeProperties[(int)infoMode].m_inactiveColor;
				}
				return Singleton<InfoManager>.instance.m_properties.m_neutralColor;
			case InfoManager.InfoMode.NoisePollution:
				return CommonBuildingAI.GetNoisePollutionColor(m_noiseAccumulation);
			// Scales the accumulation by 15, so an accumulation of 4 is coloured as 60.
			case InfoManager.InfoMode.Tours:
				return CommonBuildingAI.GetAttractivenessColor(attractivenessAccumulation * 15);
			case InfoManager.InfoMode.Tourism:
				{
					InfoManager.SubInfoMode currentSubMode = Singleton<InfoManager>.instance.CurrentSubMode;
					if (currentSubMode == InfoManager.SubInfoMode.Default)
					{
						// Uses the larger of the two export counters, so a temp export of 3 and a
						// final export of 7 colour as 7; the colour is neutral only when both are
						// zero.
						if (data.m_tempExport != 0 || (int)data.m_finalExport != 0)
						{
							return CommonBuildingAI.GetTourismColor(Mathf.Max((int)data.m_tempExport, (int)data.m_finalExport));
						}
						return Singleton<InfoManager>.instance.m_properties.m_neutralColor;
					}
					// This sub-mode scales by 100 instead of 15, so the same accumulation of 4 is
					// coloured as 300.
					if (currentSubMode == InfoManager.SubInfoMode.WaterPower)
					{
						if (attractivenessAccumulation != 0)
						{
							return CommonBuildingAI.GetAttractivenessColor(attractivenessAccumulation * 100);
						}
						return Singleton<InfoManager>.instance.m_properties.m_neutralColor;
					}
					return Singleton<InfoManager>.instance.m_properties.m_neutralColor;
				}
			default:
				return base.GetColor(buildingID, ref data, infoMode);
		}
	}

	public override void GetPlacementInfoMode(out InfoManager.InfoMode mode, out InfoManager.SubInfoMode subMode, float elevation)
	{
		mode = InfoManager.InfoMode.Entertainment;
		subMode = InfoManager.SubInfoMode.LibraryEducation;
	}

	/// <summary>
	/// Registers the arena with its campus before the base creation runs, but does not activate it;
	/// activation comes later through ManualActivation, BuildingLoaded, ParkAreaChanged or
	/// AreaUpdated.
	/// </summary>
	public override void CreateBuilding(ushort buildingID, ref Building data)
	{
		DistrictManager instance = Singleton<DistrictManager>.instance;
		byte park = instance.GetPark(data.m_position);
		if (park != 0 && instance.m_parks.m_buffer[park].IsCampus && instance.m_parks.m_buffer[park].m_parkType != DistrictPark.ParkType.GenericCampus)
		{
			AddArenaToArea(park, buildingID);
			instance.AddParkBuilding(park, m_info, instance.m_parks.m_buffer[park].m_parkType);
		}
		base.CreateBuilding(buildingID, ref data);
	}

	/// <summary>
	/// Mascots are released first, while data.m_sourceCitizens still lists them. The campus
	/// registration is dropped after the base release.
	/// </summary>
	public override void ReleaseBuilding(ushort buildingID, ref Building data)
	{
		ReleaseMascots(buildingID, ref data);
		base.ReleaseBuilding(buildingID, ref data);
		DistrictManager instance = Singleton<DistrictManager>.instance;
		byte park = instance.GetPark(data.m_position);
		if (park != 0 && instance.m_parks.m_buffer[park].IsCampus && instance.m_parks.m_buffer[park].m_parkType != DistrictPark.ParkType.GenericCampus)
		{
			RemoveArenaFromArea(park, buildingID);
			instance.RemoveParkBuilding(park, m_info, instance.m_parks.m_buffer[park].m_parkType);
		}
	}

	/// <summary>
	/// Rebuilds the campus state for a loaded arena: it adds the registration, activates it, then
	/// reports the park building to the district manager.
	/// </summary>
	public override void BuildingLoaded(ushort buildingID, ref Building data, uint version)
	{
		base.BuildingLoaded(buildingID, ref data, version);
		DistrictManager instance = Singleton<DistrictManager>.instance;
		byte park = instance.GetPark(data.m_position);
		if (park != 0 && instance.m_parks.m_buffer[park].IsCampus && instance.m_parks.m_buffer[park].m_parkType != DistrictPark.ParkType.GenericCampus)
		{
			AddArenaToArea(park, buildingID);
			ActivateArenaInArea(park, buildingID);
			instance.AddParkBuilding(park, m_info, instance.m_parks.m_buffer[park].m_parkType);
		}
	}

	public override bool CollapseBuilding(ushort buildingID, ref Building data, InstanceManager.Group group, bool testOnly, bool demolish, int burnAmount)
	{
		// A test-only collapse must leave the campus untouched, so only a real collapse
		// deactivates the arena. The arena stays registered with its campus.
		if (!testOnly)
		{
			DistrictManager instance = Singleton<DistrictManager>.instance;
			byte park = instance.GetPark(data.m_position);
			if (park != 0 && instance.m_parks.m_buffer[park].IsCampus && instance.m_parks.m_buffer[park].m_parkType != DistrictPark.ParkType.GenericCampus)
			{
				DeactivateArenaInArea(park, buildingID);
			}
		}
		return base.CollapseBuilding(buildingID, ref data, group, testOnly, demolish, burnAmount);
	}

	protected override void ManualActivation(ushort buildingID, ref Building buildingData)
	{
		base.ManualActivation(buildingID, ref buildingData);
		DistrictManager instance = Singleton<DistrictManager>.instance;
		byte park = instance.GetPark(buildingData.m_position);
		if (park != 0 && instance.m_parks.m_buffer[park].IsCampus && instance.m_parks.m_buffer[park].m_parkType != DistrictPark.ParkType.GenericCampus)
		{
			ActivateArenaInArea(park, buildingID);
		}
	}

	protected override void ManualDeactivation(ushort buildingID, ref Building data)
	{
		base.ManualDeactivation(buildingID, ref data);
		// A collapsed arena was already deactivated by CollapseBuilding. Deactivating again would
		// clear flags and subtract the 80 attractiveness a second time.
		if ((data.m_flags & Building.Flags.Collapsed) == Building.Flags.None)
		{
			DistrictManager instance = Singleton<DistrictManager>.instance;
			byte park = instance.GetPark(data.m_position);
			if (park != 0 && instance.m_parks.m_buffer[park].IsCampus && instance.m_parks.m_buffer[park].m_parkType != DistrictPark.ParkType.GenericCampus)
			{
				DeactivateArenaInArea(park, buildingID);
			}
		}
	}

	/// <summary>
	/// Records the campus before the base relocation moves the building, so EndRelocating can
	/// compare it with the new position.
	/// </summary>
	public override void BeginRelocating(ushort buildingID, ref Building data)
	{
		DistrictManager instance = Singleton<DistrictManager>.instance;
		byte park = instance.GetPark(data.m_position);
		// m_previousArea is the campus that the arena leaves, 0 outside a qualifying campus.
		m_previousArea = 0;
		if (park != 0 && instance.m_parks.m_buffer[park].IsCampus && instance.m_parks.m_buffer[park].m_parkType != DistrictPark.ParkType.GenericCampus)
		{
			m_previousArea = park;
		}
		base.BeginRelocating(buildingID, ref data);
	}

	public override void EndRelocating(ushort buildingID, ref Building data)
	{
		DistrictManager instance = Singleton<DistrictManager>.instance;
		byte park = instance.GetPark(data.m_position);
		// The new area is compared raw, not filtered to campuses. A move between two non-campus
		// spots, or from one into a campus, still reaches the removals below, which find nothing
		// in area 0. Only a move into a qualifying campus re-adds the arena.
		if (park != m_previousArea)
		{
			// The previous area's district registration is dropped before the arena lists are. A
			// qualifying new campus then gets the arena added, but not activated, here.
			instance.RemoveParkBuilding(m_previousArea, m_info, instance.m_parks.m_buffer[m_previousArea].m_parkType);
			RemoveArenaFromArea(m_previousArea, buildingID);
			if (park != 0 && instance.m_parks.m_buffer[park].IsCampus && instance.m_parks.m_buffer[park].m_parkType != DistrictPark.ParkType.GenericCampus)
			{
				AddArenaToArea(park, buildingID);
				instance.AddParkBuilding(park, m_info, instance.m_parks.m_buffer[park].m_parkType);
			}
		}
		base.EndRelocating(buildingID, ref data);
	}

	/// <summary>
	/// Both areas are first reduced to 0 unless they are qualifying campuses, so the removal and
	/// addition blocks below skip plain parks and generic campuses.
	/// </summary>
	public override void ParkAreaChanged(ushort buildingID, ref Building data, byte oldArea, byte newArea)
	{
		DistrictManager instance = Singleton<DistrictManager>.instance;
		if (oldArea != 0)
		{
			if (!instance.m_parks.m_buffer[oldArea].IsCampus || instance.m_parks.m_buffer[oldArea].m_parkType == DistrictPark.ParkType.GenericCampus)
			{
				oldArea = 0;
			}
		}
		if (newArea != 0)
		{
			if (!instance.m_parks.m_buffer[newArea].IsCampus || instance.m_parks.m_buffer[newArea].m_parkType == DistrictPark.ParkType.GenericCampus)
			{
				newArea = 0;
			}
		}
		// A running event at a building without secondary-location support is told that its host
		// moved. This happens before the campus lists change.
		if (data.m_eventIndex != 0 && (m_supportEvents & EventManager.EventType.SecondaryLocation) == EventManager.EventType.None)
		{
			EventManager instance2 = Singleton<EventManager>.instance;
			EventInfo info = instance2.m_events.m_buffer[data.m_eventIndex].Info;
			if (info != null)
			{
				info.m_eventAI.BuildingRelocated(data.m_eventIndex, ref instance2.m_events.m_buffer[data.m_eventIndex]);
			}
		}
		// Deactivates before removing, so the attractiveness and sport flag come off while the
		// arena is still listed. The new area mirrors this by adding before activating.
		if (oldArea != 0)
		{
			DeactivateArenaInArea(oldArea, buildingID);
			RemoveArenaFromArea(oldArea, buildingID);
		}
		if (newArea != 0)
		{
			AddArenaToArea(newArea, buildingID);
			ActivateArenaInArea(newArea, buildingID);
		}
	}

	/// <summary>
	/// Adds the building under each sport index it serves. For example, m_sports = Basketball |
	/// Football gives two AddArena calls. A non-qualifying area is ignored.
	/// </summary>
	private void AddArenaToArea(byte area, ushort buildingID)
	{
		DistrictManager instance = Singleton<DistrictManager>.instance;
		if (instance.m_parks.m_buffer[area].IsCampus && instance.m_parks.m_buffer[area].m_parkType != DistrictPark.ParkType.GenericCampus)
		{
			for (int i = 0; i < m_sportTypes.Length; i++)
			{
				DistrictPark.Sports sports = m_sportTypes[i];
				DistrictPark.SportIndex index = DistrictPark.SportsToSportsIndex(sports);
				if ((m_sports & sports) != 0)
				{
					instance.m_parks.m_buffer[area].AddArena(index, buildingID);
				}
			}
		}
	}

	private void ActivateArenaInArea(byte area, ushort buildingID)
	{
		DistrictManager instance = Singleton<DistrictManager>.instance;
		if (instance.m_parks.m_buffer[area].IsCampus && instance.m_parks.m_buffer[area].m_parkType != DistrictPark.ParkType.GenericCampus)
		{
			for (int i = 0; i < m_sportTypes.Length; i++)
			{
				DistrictPark.Sports sports = m_sportTypes[i];
				DistrictPark.SportIndex index = DistrictPark.SportsToSportsIndex(sports);
				if ((m_sports & sports) != 0)
				{
					// Only the first active arena of a sport in a campus adds the 80
					// attractiveness and sets the sport flag. A second basketball arena leaves
					// both unchanged.
					if ((instance.m_parks.m_buffer[area].m_sports & sports) == DistrictPark.Sports.None)
					{
						instance.m_parks.m_buffer[area].ModifyStaticAttractiveness(CampusAttractiveness);
						instance.m_parks.m_buffer[area].m_sports |= sports;
					}
					// Checked before ActivateArena, so a count of 0 means the campus had no active
					// arena. The cheerleading bonus that DeactivateArenaInArea took away is then
					// restored.
					if (instance.m_parks.m_buffer[area].GetActiveArenasCount() == 0 && instance.m_parks.m_buffer[area].m_hadCheerleadingBudget)
					{
						int attractivenessBonus = instance.m_parks.m_buffer[area].CalculateCheerleadingAttractivenessBonus();
						instance.m_parks.m_buffer[area].ModifyStaticAttractiveness(attractivenessBonus);
					}
					instance.m_parks.m_buffer[area].ActivateArena(index, buildingID);
				}
			}
		}
	}

	/// <summary>
	/// Has no campus check of its own; callers test the area, or pass an area where nothing is
	/// registered.
	/// </summary>
	private void RemoveArenaFromArea(byte area, ushort buildingID)
	{
		DistrictManager instance = Singleton<DistrictManager>.instance;
		for (int i = 0; i < m_sportTypes.Length; i++)
		{
			DistrictPark.Sports sports = m_sportTypes[i];
			DistrictPark.SportIndex index = DistrictPark.SportsToSportsIndex(sports);
			if ((m_sports & sports) != 0)
			{
				instance.m_parks.m_buffer[area].ReleaseArena(index, buildingID);
				// Once the campus has no active arenas, the SponsorshipDeal and VarsitySportsAds
				// policies are switched off.
				if (instance.m_parks.m_buffer[area].GetActiveArenasCount() == 0)
				{
					instance.m_parks.m_buffer[area].m_parkPolicies &= ~DistrictPolicies.Park.SponsorshipDeal;
					instance.m_parks.m_buffer[area].m_parkPolicies &= ~DistrictPolicies.Park.VarsitySportsAds;
				}
			}
		}
	}

	/// <summary>
	/// Mirrors ActivateArenaInArea. With one active basketball arena, activation gives +80 and this
	/// removes that 80 and the Basketball flag.
	/// </summary>
	private void DeactivateArenaInArea(byte area, ushort buildingID)
	{
		DistrictManager instance = Singleton<DistrictManager>.instance;
		for (int i = 0; i < m_sportTypes.Length; i++)
		{
			DistrictPark.Sports sports = m_sportTypes[i];
			DistrictPark.SportIndex index = DistrictPark.SportsToSportsIndex(sports);
			if ((m_sports & sports) != 0)
			{
				instance.m_parks.m_buffer[area].DeactivateArena(index, buildingID);
				if (instance.m_parks.m_buffer[area].GetActiveArenas(index).m_size == 0)
				{
					instance.m_parks.m_buffer[area].m_sports &= ~sports;
					instance.m_parks.m_buffer[area].ModifyStaticAttractiveness(-CampusAttractiveness);
				}
				// When the last active arena goes while a cheerleading budget is set,
				// m_hadCheerleadingBudget is recorded and the bonus subtracted, so the next
				// activation can add it back.
				if (instance.m_parks.m_buffer[area].GetActiveArenasCount() == 0 && instance.m_parks.m_buffer[area].m_cheerleadingBudget != 0)
				{
					instance.m_parks.m_buffer[area].m_hadCheerleadingBudget = true;
					int attractivenessBonus = instance.m_parks.m_buffer[area].CalculateCheerleadingAttractivenessBonus();
					instance.m_parks.m_buffer[area].ModifyStaticAttractiveness(-attractivenessBonus);
				}
			}
		}
	}

	public void UpdateVarsityColor(ushort buildingID, ref Building data, Color color)
	{
		// Recolours the running event first, then every mascot this building sourced.
		if (data.m_eventIndex != 0)
		{
			Singleton<EventManager>.instance.m_events.m_buffer[data.m_eventIndex].Info.m_eventAI.SetColor(data.m_eventIndex, ref Singleton<EventManager>.instance.m_events.m_buffer[data.m_eventIndex], color);
		}
		UpdateMascotColors(buildingID, ref data, color);
	}

	public override void SimulationStep(ushort buildingID, ref Building data)
	{
		// Runs after the base step. The guide trigger fires only for an arena standing in a
		// qualifying campus.
		base.SimulationStep(buildingID, ref data);
		DistrictManager instance = Singleton<DistrictManager>.instance;
		byte park = instance.GetPark(data.m_position);
		if (park != 0 && instance.m_parks.m_buffer[park].IsCampus && instance.m_parks.m_buffer[park].m_parkType != DistrictPark.ParkType.GenericCampus)
		{
			GuideController properties = Singleton<GuideManager>.instance.m_properties;
			if (properties != null)
			{
				Singleton<BuildingManager>.instance.m_vsArenaBuilt.Activate(properties.m_vsArenaBuilt, buildingID);
			}
		}
		// Spawns at most one mascot per step, so the count climbs toward the target over several
		// steps.
		if (CountMascots(buildingID, ref data) < TargetMascots(buildingID, ref data))
		{
			CreateMascot(buildingID, ref data);
		}
		// An active arena of a campus hosts a match of its sport whenever it has none.
		if (data.m_eventIndex == 0 && (data.m_flags & Building.Flags.Active) != Building.Flags.None && park != 0 && instance.m_parks.m_buffer[park].IsCampus && instance.m_parks.m_buffer[park].m_parkType != DistrictPark.ParkType.GenericCampus)
		{
			// Takes the first loaded match prefab whose sport index equals this arena's and whose
			// type the building supports, creates one event from it, and stops.
			for (uint i = 0u; i < PrefabCollection<EventInfo>.LoadedCount(); i++)
			{
				EventInfo info = PrefabCollection<EventInfo>.GetLoaded(i);
				VarsitySportsMatchAI match = (info != null) ? info.m_eventAI as VarsitySportsMatchAI : null;
				if (match != null && SupportEvents(info.m_type, info.m_group) && match.m_sport == DistrictPark.SportsToSportsIndex(m_sports))
				{
					ushort eventIndex;
					Singleton<EventManager>.instance.CreateEvent(out eventIndex, buildingID, info);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Walks the building's source-citizen list through m_nextSourceInstance and recolours only
	/// non-animal VarsitySports instances. After 65536 steps it logs a broken list and stops.
	/// </summary>
	private void UpdateMascotColors(ushort buildingID, ref Building data, Color color)
	{
		CitizenManager instance = Singleton<CitizenManager>.instance;
		ushort instanceID = data.m_sourceCitizens;
		int loopCount = 0;
		while (instanceID != 0)
		{
			ushort nextSourceInstance = instance.m_instances.m_buffer[instanceID].m_nextSourceInstance;
			CitizenInfo info = instance.m_instances.m_buffer[instanceID].Info;
			if (!info.m_citizenAI.IsAnimal() && info.m_class.m_service == ItemClass.Service.VarsitySports)
			{
				instance.m_instances.m_buffer[instanceID].m_color = color;
			}
			instanceID = nextSourceInstance;
			if (++loopCount > 65536)
			{
				CODebugBase<LogChannel>.Error(LogChannel.Core, "Invalid list detected!\n" + Environment.StackTrace);
				break;
			}
		}
	}

	private void CreateMascot(ushort buildingID, ref Building data)
	{
		CitizenManager instance = Singleton<CitizenManager>.instance;
		byte park = Singleton<DistrictManager>.instance.GetPark(data.m_position);
		// Mascots spawn only in a campus with at least one active sport flag; the generic-campus
		// exclusion is not applied here.
		if (park != 0 && Singleton<DistrictManager>.instance.m_parks.m_buffer[park].IsCampus && Singleton<DistrictManager>.instance.m_parks.m_buffer[park].m_sports != 0)
		{
			// The mascot's age phase comes from the campus's varsity identity, and the group
			// citizen is male with the generic subculture.
			Citizen.AgePhase agePhase = DistrictPark.VarsityIdentityToAgePhaseID(Singleton<DistrictManager>.instance.m_parks.m_buffer[park].m_varsityIdentityIndex);
			CitizenInfo groupCitizenInfo = instance.GetGroupCitizenInfo(ref Singleton<SimulationManager>.instance.m_randomizer, ItemClass.Service.VarsitySports, Citizen.Gender.Male, Citizen.SubCulture.Generic, agePhase);
			ushort citizen;
			if (groupCitizenInfo != null && instance.CreateCitizenInstance(out citizen, ref Singleton<SimulationManager>.instance.m_randomizer, groupCitizenInfo, 0u))
			{
				// Source and target are both this arena, so the mascot is tied to the building and
				// is found later in its source-citizen list.
				groupCitizenInfo.m_citizenAI.SetSource(citizen, ref instance.m_instances.m_buffer[citizen], buildingID);
				groupCitizenInfo.m_citizenAI.SetTarget(citizen, ref instance.m_instances.m_buffer[citizen], buildingID);
			}
		}
	}

	/// <summary>
	/// Same walk as UpdateMascotColors. The next index is read before the instance is released, so
	/// the walk goes on past a released entry.
	/// </summary>
	public void ReleaseMascots(ushort buildingID, ref Building data)
	{
		CitizenManager instance = Singleton<CitizenManager>.instance;
		ushort instanceID = data.m_sourceCitizens;
		int loopCount = 0;
		while (instanceID != 0)
		{
			ushort nextSourceInstance = instance.m_instances.m_buffer[instanceID].m_nextSourceInstance;
			CitizenInfo info = instance.m_instances.m_buffer[instanceID].Info;
			if (!info.m_citizenAI.IsAnimal() && info.m_class.m_service == ItemClass.Service.VarsitySports)
			{
				instance.ReleaseCitizenInstance(instanceID);
			}
			instanceID = nextSourceInstance;
			if (++loopCount > 65536)
			{
				CODebugBase<LogChannel>.Error(LogChannel.Core, "Invalid list detected!\n" + Environment.StackTrace);
				break;
			}
		}
	}

	/// <summary>
	/// Counts only non-animal VarsitySports instances in the source list, the same filter as
	/// creation and release, so other sourced citizens do not use up the mascot target.
	/// </summary>
	private int CountMascots(ushort buildingID, ref Building data)
	{
		CitizenManager instance = Singleton<CitizenManager>.instance;
		ushort instanceID = data.m_sourceCitizens;
		int mascotCount = 0;
		int loopCount = 0;
		while (instanceID != 0)
		{
			ushort nextSourceInstance = instance.m_instances.m_buffer[instanceID].m_nextSourceInstance;
			CitizenInfo info = instance.m_instances.m_buffer[instanceID].Info;
			if (!info.m_citizenAI.IsAnimal() && info.m_class.m_service == ItemClass.Service.VarsitySports)
			{
				mascotCount++;
			}
			instanceID = nextSourceInstance;
			if (++loopCount > 65536)
			{
				CODebugBase<LogChannel>.Error(LogChannel.Core, "Invalid list detected!\n" + Environment.StackTrace);
				break;
			}
		}
		return (mascotCount);
	}

	/// <summary>
	/// The target is 0 unless the prefab has a HangAround door and the campus has an active sport.
	/// The Randomizer is seeded with the building ID, so one building gets the same target on every
	/// step.
	/// </summary>
	private int TargetMascots(ushort buildingID, ref Building data)
	{
		if ((m_info.m_doorMask & PropInfo.DoorType.HangAround) == PropInfo.DoorType.HangAround)
		{
			byte park = Singleton<DistrictManager>.instance.GetPark(data.m_position);
			if (park != 0 && Singleton<DistrictManager>.instance.m_parks.m_buffer[park].IsCampus && Singleton<DistrictManager>.instance.m_parks.m_buffer[park].m_sports != 0)
			{
				return new Randomizer((int)buildingID).Int32(2, 5);
			}
		}
		return (0);
	}

	public override ToolBase.ToolErrors CheckBuildPosition(ushort relocateID, ref Vector3 position, ref float angle, float waterHeight, float elevation, ref Segment3 connectionSegment, out int productionRate, out int constructionCost)
	{
		// Clears the 0x20000 bit from the base result; every other error flag is returned
		// unchanged.
		ToolBase.ToolErrors toolErrors = base.CheckBuildPosition(relocateID, ref position, ref angle, waterHeight, elevation, ref connectionSegment, out productionRate, out constructionCost);
		toolErrors &= ~(ToolBase.ToolErrors)0x20000;
		return (toolErrors);
	}

	public override bool CanBeBuilt()
	{
		return true;
	}

	/// <summary>
	/// Re-syncs one arena after its campus changes. It looks for the building in the campus list
	/// for its sport index and notes whether it is already there.
	/// </summary>
	public void AreaUpdated(byte park, ushort buildingID, ref Building data)
	{
        bool alreadyAdded = false;
        FastList<ushort> listedArenas;
        if (Singleton<DistrictManager>.instance.m_parks.m_buffer[park].m_arenas.TryGetValue(DistrictPark.SportsToSportsIndex(m_sports), out listedArenas))
        {
            for(int i = 0; i < listedArenas.m_size; i++)
            {
                if(listedArenas[i] == buildingID)
                { 
                    alreadyAdded = true; 
                }
            }
        }
		// A qualifying campus that does not yet list the arena gets it added and activated.
		if (Singleton<DistrictManager>.instance.m_parks.m_buffer[park].IsCampus && Singleton<DistrictManager>.instance.m_parks.m_buffer[park].m_parkType != DistrictPark.ParkType.GenericCampus && !alreadyAdded)
		{
			AddArenaToArea(park, buildingID);
			ActivateArenaInArea(park, buildingID);
		}
		// A campus that is now a generic campus but still lists the arena has it deactivated and
		// removed. A non-campus area matches neither branch.
		if (Singleton<DistrictManager>.instance.m_parks.m_buffer[park].IsCampus && Singleton<DistrictManager>.instance.m_parks.m_buffer[park].m_parkType == DistrictPark.ParkType.GenericCampus && alreadyAdded)
		{
			DeactivateArenaInArea(park, buildingID);
			RemoveArenaFromArea(park, buildingID);
		}
	}
}
