using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.Math;
using UnityEngine;

/// <summary>
/// A person walking from its source building to its target building. Path finding is the
/// stand-in's: a path asked for is a straight line to the end point, found at once, and the figure
/// walks it until it arrives.
/// </summary>
public class HumanAI : CitizenAI
{
	public override void ReleaseInstance(ushort instanceID, ref CitizenInstance data)
	{
		BuildingManager instance = Singleton<BuildingManager>.instance;
		if (data.m_sourceBuilding != 0)
		{
			instance.m_buildings.m_buffer[data.m_sourceBuilding].RemoveSourceCitizen(instanceID, ref data);
			data.m_sourceBuilding = 0;
		}
		if (data.m_targetBuilding != 0)
		{
			instance.m_buildings.m_buffer[data.m_targetBuilding].RemoveTargetCitizen(instanceID, ref data);
			data.m_targetBuilding = 0;
		}
		data.Unspawn(instanceID);
		data.m_path = 0u;
		base.ReleaseInstance(instanceID, ref data);
	}

	/// <summary>
	/// Comes out when its path is found, then walks toward the path's end by the info's walk speed
	/// a frame; at the end it arrives, and is released when ArriveAtTarget says so.
	/// </summary>
	public override void SimulationStep(ushort instanceID, ref CitizenInstance data, Vector3 physicsLodRefPos)
	{
		if ((data.m_flags & CitizenInstance.Flags.WaitingPath) != CitizenInstance.Flags.None)
		{
			data.m_flags &= ~CitizenInstance.Flags.WaitingPath;
			data.Spawn(instanceID);
		}
		if ((data.m_flags & CitizenInstance.Flags.Character) == CitizenInstance.Flags.None)
		{
			return;
		}
		Vector3 position = data.m_frame0.m_position;
		Vector3 delta = (Vector3)data.m_targetPos - position;
		float distance = delta.magnitude;
		float speed = Mathf.Max(0.01f, this.m_info.m_walkSpeed);
		bool reached = distance <= speed;
		Vector3 newPosition = reached ? (Vector3)data.m_targetPos : position + delta * (speed / distance);
		data.m_frame3 = data.m_frame2;
		data.m_frame2 = data.m_frame1;
		data.m_frame1 = data.m_frame0;
		data.m_frame0.m_velocity = newPosition - position;
		data.m_frame0.m_position = newPosition;
		if (delta.sqrMagnitude > 0.01f)
		{
			data.m_frame0.m_rotation = Quaternion.LookRotation(delta);
		}
		if (reached && data.m_path != 0u)
		{
			data.m_path = 0u;
			if (this.ArriveAtTarget(instanceID, ref data))
			{
				Singleton<CitizenManager>.instance.ReleaseCitizenInstance(instanceID);
			}
		}
	}

	public override void SetSource(ushort instanceID, ref CitizenInstance data, ushort sourceBuilding)
	{
		BuildingManager instance = Singleton<BuildingManager>.instance;
		if (sourceBuilding != data.m_sourceBuilding)
		{
			if (data.m_sourceBuilding != 0)
			{
				instance.m_buildings.m_buffer[data.m_sourceBuilding].RemoveSourceCitizen(instanceID, ref data);
			}
			data.m_sourceBuilding = sourceBuilding;
			if (data.m_sourceBuilding != 0)
			{
				instance.m_buildings.m_buffer[data.m_sourceBuilding].AddSourceCitizen(instanceID, ref data);
			}
		}
		if (sourceBuilding != 0)
		{
			BuildingInfo info = instance.m_buildings.m_buffer[sourceBuilding].Info;
			data.Unspawn(instanceID);
			Randomizer randomizer = new Randomizer(instanceID);
			Vector3 position;
			Vector3 target;
			info.m_buildingAI.CalculateSpawnPosition(sourceBuilding, ref instance.m_buildings.m_buffer[sourceBuilding], ref randomizer, this.m_info, out position, out target);
			Vector3 direction = target - position;
			data.m_frame0.m_velocity = Vector3.zero;
			data.m_frame0.m_position = position;
			data.m_frame0.m_rotation = (direction.sqrMagnitude > 0.01f) ? Quaternion.LookRotation(direction) : Quaternion.identity;
			data.m_frame1 = data.m_frame0;
			data.m_frame2 = data.m_frame0;
			data.m_frame3 = data.m_frame0;
			data.m_targetPos = new Vector4(target.x, target.y, target.z, 1f);
		}
	}

	/// <summary>
	/// Sets the building the figure goes to and asks for its path; a figure with no way there is
	/// released.
	/// </summary>
	public override void SetTarget(ushort instanceID, ref CitizenInstance data, ushort targetIndex, bool targetIsNode)
	{
		if (targetIsNode)
		{
			targetIndex = 0;
		}
		if (targetIndex != data.m_targetBuilding)
		{
			BuildingManager instance = Singleton<BuildingManager>.instance;
			if (data.m_targetBuilding != 0)
			{
				instance.m_buildings.m_buffer[data.m_targetBuilding].RemoveTargetCitizen(instanceID, ref data);
			}
			data.m_targetBuilding = targetIndex;
			if (data.m_targetBuilding != 0)
			{
				instance.m_buildings.m_buffer[data.m_targetBuilding].AddTargetCitizen(instanceID, ref data);
				data.m_targetSeed = (byte)Singleton<SimulationManager>.instance.m_randomizer.Int32(256u);
			}
		}
		if (!this.StartPathFind(instanceID, ref data))
		{
			Singleton<CitizenManager>.instance.ReleaseCitizenInstance(instanceID);
		}
	}

	protected virtual bool StartPathFind(ushort instanceID, ref CitizenInstance citizenData)
	{
		if (citizenData.m_targetBuilding == 0)
		{
			return false;
		}
		BuildingManager instance = Singleton<BuildingManager>.instance;
		BuildingInfo info = instance.m_buildings.m_buffer[citizenData.m_targetBuilding].Info;
		Randomizer randomizer = new Randomizer((int)instanceID << 8 | (int)citizenData.m_targetSeed);
		Vector3 position;
		Vector3 target;
		Vector2 direction;
		CitizenInstance.Flags specialFlags;
		info.m_buildingAI.CalculateUnspawnPosition(citizenData.m_targetBuilding, ref instance.m_buildings.m_buffer[citizenData.m_targetBuilding], ref randomizer, this.m_info, instanceID, out position, out target, out direction, out specialFlags);
		return this.StartPathFind(instanceID, ref citizenData, citizenData.m_targetPos, target, null, false, false);
	}

	/// <summary>
	/// The stand-in path finder: the path is the straight line to endPos, found at once (m_path 1
	/// is that one stretch). The figure comes out on its next step.
	/// </summary>
	protected bool StartPathFind(ushort instanceID, ref CitizenInstance citizenData, Vector3 startPos, Vector3 endPos, VehicleInfo vehicleInfo, bool enableTransport, bool ignoreCost)
	{
		citizenData.m_targetPos = new Vector4(endPos.x, endPos.y, endPos.z, 1f);
		citizenData.m_path = 1u;
		citizenData.m_flags |= CitizenInstance.Flags.WaitingPath;
		return true;
	}

	protected void InvalidPath(ushort instanceID, ref CitizenInstance data)
	{
		data.m_path = 0u;
		data.m_flags &= ~CitizenInstance.Flags.WaitingPath;
		this.StartPathFind(instanceID, ref data);
	}

	/// <summary>
	/// At its target building: a citizen takes its place there (a visitor in a visit unit, a
	/// park's visitor at its gate, and a visitor of the building's event). True releases the instance.
	/// </summary>
	protected virtual bool ArriveAtTarget(ushort instanceID, ref CitizenInstance data)
	{
		ushort building = data.m_targetBuilding;
		if (building == 0)
		{
			return true;
		}
		BuildingManager instance = Singleton<BuildingManager>.instance;
		uint citizen = data.m_citizen;
		if (citizen != 0u)
		{
			CitizenManager citizenManager = Singleton<CitizenManager>.instance;
			ref Citizen citizenData = ref citizenManager.m_citizens.m_buffer[citizen];
			if (building == citizenData.m_homeBuilding)
			{
				citizenData.CurrentLocation = Citizen.Location.Home;
			}
			else if (building == citizenData.m_workBuilding)
			{
				citizenData.CurrentLocation = Citizen.Location.Work;
			}
			else
			{
				if (citizenData.m_visitBuilding != 0)
				{
					citizenData.RemoveFromUnits(citizen, instance.m_buildings.m_buffer[citizenData.m_visitBuilding].m_citizenUnits, CitizenUnit.Flags.Visit);
				}
				citizenData.m_visitBuilding = building;
				citizenData.CurrentLocation = Citizen.Location.Visit;
				uint unit = instance.m_buildings.m_buffer[building].m_citizenUnits;
				while (unit != 0u && !((citizenManager.m_units.m_buffer[unit].m_flags & CitizenUnit.Flags.Visit) != CitizenUnit.Flags.None && citizenData.AddToUnit(citizen, ref citizenManager.m_units.m_buffer[unit])))
				{
					unit = citizenManager.m_units.m_buffer[unit].m_nextUnit;
				}
				DistrictManager districtManager = Singleton<DistrictManager>.instance;
				byte park = districtManager.GetPark(instance.m_buildings.m_buffer[building].m_position);
				if (instance.m_buildings.m_buffer[building].Info.m_buildingAI is ParkGateAI && park != 0 && districtManager.m_parks.m_buffer[park].IsPark)
				{
					// The park's visitor of this week, resident or tourist, counted once as it comes in.
					ref DistrictPark area = ref districtManager.m_parks.m_buffer[park];
					if ((citizenData.m_flags & Citizen.Flags.Tourist) != Citizen.Flags.None)
					{
						area.m_tempTouristCount = (ushort)Mathf.Min(65535, area.m_tempTouristCount + 1);
					}
					else
					{
						area.m_tempResidentCount = (ushort)Mathf.Min(65535, area.m_tempResidentCount + 1);
					}
				}
			}
		}
		ushort eventIndex = instance.m_buildings.m_buffer[building].m_eventIndex;
		if (eventIndex != 0)
		{
			EventManager eventManager = Singleton<EventManager>.instance;
			EventInfo info = eventManager.m_events.m_buffer[eventIndex].Info;
			info.m_eventAI.VisitorEnter(eventIndex, ref eventManager.m_events.m_buffer[eventIndex], building, citizen);
		}
		return true;
	}

	protected virtual void SwitchBuildingTargetPos(ushort instanceID, ref CitizenInstance data)
	{
	}

	public override string GetLocalizedStatus(ushort instanceID, ref CitizenInstance data, out InstanceID target)
	{
		target = InstanceID.Empty;
		if (data.m_targetBuilding != 0)
		{
			target.Building = data.m_targetBuilding;
			return Locale.Get("CITIZEN_STATUS_GOINGTO");
		}
		return Locale.Get("CITIZEN_STATUS_CONFUSED");
	}

	/// <summary>
	/// A citizen out in the city tells what its instance does; otherwise where it is.
	/// </summary>
	public override string GetLocalizedStatus(uint citizenID, ref Citizen data, out InstanceID target)
	{
		target = InstanceID.Empty;
		if (data.m_instance != 0)
		{
			CitizenManager instance = Singleton<CitizenManager>.instance;
			CitizenInfo info = instance.m_instances.m_buffer[data.m_instance].Info;
			return info.m_citizenAI.GetLocalizedStatus(data.m_instance, ref instance.m_instances.m_buffer[data.m_instance], out target);
		}
		switch (data.CurrentLocation)
		{
		case Citizen.Location.Home:
			return Locale.Get("CITIZEN_STATUS_AT_HOME");
		case Citizen.Location.Work:
			target.Building = data.m_workBuilding;
			return Locale.Get("CITIZEN_STATUS_AT_WORK");
		case Citizen.Location.Visit:
			target.Building = data.m_visitBuilding;
			return Locale.Get("CITIZEN_STATUS_VISITING");
		default:
			return Locale.Get("CITIZEN_STATUS_CONFUSED");
		}
	}
}
