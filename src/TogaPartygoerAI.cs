using System;
using UnityEngine;
using ColossalFramework;
using ColossalFramework.Math;
using ColossalFramework.Globalization;

/// <summary>
/// A partygoer AI which plugs into ServicePersonAI AI
/// </summary>
public class TogaPartygoerAI : ServicePersonAI
{
	/// <summary>
	/// Initializes a new instance of the <see cref="TogaPartygoerAI"/> class.
	/// </summary>
	public TogaPartygoerAI()
	{
	}

	/// <summary>
	/// Gets the color.
	/// </summary>
	/// <returns>The color.</returns>
	/// <param name="instanceID">Instance ID.</param>
	/// <param name="data">Data.</param>
	/// <param name="infoMode">Info mode.</param>
	public override Color GetColor(ushort instanceID, ref CitizenInstance data, InfoManager.InfoMode infoMode)
	{
		// NON-STOCK CODE START
		if (infoMode != InfoManager.InfoMode.Education)
		{
		}
		else if(Singleton<InfoManager>.instance.CurrentSubMode == InfoManager.SubInfoMode.WindPower)
		{
			return Singleton<InfoManager>.instance.m_properties.m_modeProperties[(int)infoMode].m_activeColor;
		}
		else
		{
			return Singleton<InfoManager>.instance.m_properties.m_neutralColor;
		}
		// NON-STOCK CODE END
		return base.GetColor(instanceID, ref data, infoMode);
	}

	/// <summary>
	/// Gets the debug string.
	/// </summary>
	/// <returns>The debug string.</returns>
	/// <param name="instanceID">Instance ID.</param>
	/// <param name="data">Data.</param>
	public override string GetDebugString(ushort instanceID, ref CitizenInstance data)
	{
		// There are seven slots: the base text plus three label/value pairs for source, target and
		// flags.
		object[] args = new object[7];
		args[0] = base.GetDebugString(instanceID, ref data);
		args[1] = "\nSource building: ";
		args[2] = data.m_sourceBuilding;
		args[3] = "\nTarget Building: ";
		args[4] = data.m_targetBuilding;
		args[5] = "\nFlags: ";
		args[6] = data.m_flags;
		return string.Concat(args); // NON-STOCK CODE
	}

	/// <summary>
	/// Gets the localized status.
	/// </summary>
	/// <returns>The localized status.</returns>
	/// <param name="instanceID">Instance ID.</param>
	/// <param name="data">Data.</param>
	/// <param name="target">Target instance.</param>
	public override string GetLocalizedStatus(ushort instanceID, ref CitizenInstance data, out InstanceID target)
	{
		target = InstanceID.Empty;
		if ((data.m_flags & (CitizenInstance.Flags.Blown | CitizenInstance.Flags.Floating)) != CitizenInstance.Flags.None)
		{
			// Blown or floating guests show the confused status; only grounded guests report the
			// party status.
			return Locale.Get("CITIZEN_STATUS_CONFUSED");
		}
		// NON-STOCK CODE START
		return Locale.Get("PARTYGOER_WORKING_STATUS"); // loc
        // NON-STOCK CODE END
    }

    /// <summary>
    /// Loads the instance.
    /// </summary>
    /// <param name="instanceID">Instance ID.</param>
    /// <param name="data">Data.</param>
    public override void LoadInstance(ushort instanceID, ref CitizenInstance data)
	{
		base.LoadInstance(instanceID, ref data);
		// Puts the loaded instance back on its buildings' source and target citizen lists, which
		// are not rebuilt from the instance alone.
		if (data.m_sourceBuilding != 0)
		{
			Singleton<BuildingManager>.instance.m_buildings.m_buffer[data.m_sourceBuilding].AddSourceCitizen(instanceID, ref data);
		}
		if (data.m_targetBuilding != 0)
		{
			Singleton<BuildingManager>.instance.m_buildings.m_buffer[data.m_targetBuilding].AddTargetCitizen(instanceID, ref data);
		}
	}

	/// <summary>
	/// Releases the instance.
	/// </summary>
	/// <param name="instanceID">Instance ID.</param>
	/// <param name="data">Data.</param>
	public override void ReleaseInstance(ushort instanceID, ref CitizenInstance data)
	{
		if (data.m_citizen != 0u)
		{
			CitizenManager citizenManager = Singleton<CitizenManager>.instance;
			// Clears the citizen's link to this instance before releasing the citizen. m_citizen
			// is then zeroed so base.ReleaseInstance sees no citizen to handle.
			citizenManager.m_citizens.m_buffer[data.m_citizen].m_instance = 0;
			citizenManager.ReleaseCitizen(data.m_citizen);
			data.m_citizen = 0u;
		}
		base.ReleaseInstance(instanceID, ref data);
	}

    /// <summary>
    /// Simulates a stop of this instance.
    /// </summary>
    /// <param name="instanceID">Instance ID.</param>
    /// <param name="data">Citizen Instance Data.</param>
    /// <param name="physicsLodRefPos">Phys LOD.</param>
    public override void SimulationStep(ushort instanceID, ref CitizenInstance data, Vector3 physicsLodRefPos)
    {
        CitizenManager citizenManager = Singleton<CitizenManager>.instance;
        if (data.m_sourceBuilding == 0)
        {
            // A guest with no venue building has nowhere to belong, so it is released at once.
            citizenManager.ReleaseCitizenInstance(instanceID);
        }
        else
        {
            // Blown or floating guests skip the venue checks and go straight to the base step.
            if ((data.m_flags & (CitizenInstance.Flags.Blown | CitizenInstance.Flags.Floating)) == CitizenInstance.Flags.None)
            {
                BuildingManager buildingManager = Singleton<BuildingManager>.instance;
                if (data.m_targetBuilding != 0 && (buildingManager.m_buildings.m_buffer[data.m_targetBuilding].m_flags & Building.Flags.Active) == Building.Flags.None)
                {

                    // NON-STOCK CODE START
                    byte park = Singleton<DistrictManager>.instance.GetPark(buildingManager.m_buildings.m_buffer[data.m_targetBuilding].m_position);
                    // if the park uses campus buildings, park will not be 0
                    // FindTargetBuilding will return a valid building if another campus building in the same campus is available
                    if (park != 0)
                    {
                        // This only happens when the venue sits in a park area. Outside any area,
                        // an inactive target falls through to release.
                        ushort newtarget = FindTargetBuilding(park);
                        if (newtarget != 0) {
                            SetTarget(instanceID, ref data, newtarget);
                        }
                    }
                    // NON-STOCK CODE END
                    // Fallback condition - release citizen if there were no candidates, or if campus buildings deactivate.
                    if (data.m_targetBuilding != 0 && (buildingManager.m_buildings.m_buffer[data.m_targetBuilding].m_flags & Building.Flags.Active) == Building.Flags.None)
                    {
                        // This re-check runs after any retarget. If no other active building was
                        // found, the target is still the inactive one, so the guest leaves.
                        citizenManager.ReleaseCitizenInstance(instanceID);
                        return;
                    }
                }

            }
            base.SimulationStep(instanceID, ref data, physicsLodRefPos);
        }
    }

    /// <summary>
    /// Finds the new target, presuming the current building went inactive.
    /// </summary>
    /// <returns>The new target building ID or 0.</returns>
    /// <param name="instanceID">Instance ID.</param>
    /// <param name="data">Data.</param>
    private ushort FindNewTarget(ushort instanceID, ref CitizenInstance data)
    {
        BuildingManager buildingManager = Singleton<BuildingManager>.instance;
        byte park = Singleton<DistrictManager>.instance.GetPark(buildingManager.m_buildings.m_buffer[data.m_targetBuilding].m_position);
        ushort newtarget = 0;
        // if the park uses campus buildings, park will not be 0
        // FindTargetBuilding will return a valid building if another campus building in the same campus is available
        if (park != 0)
        {
            newtarget = FindTargetBuilding(park);
        }
        return newtarget;
    }

    /// <summary>
    /// Sets instance source.
    /// </summary>
    /// <param name="instanceID">Instance ID.</param>
    /// <param name="data">Data.</param>
    /// <param name="sourceBuilding">Source building.</param>
    public override void SetSource(ushort instanceID, ref CitizenInstance data, ushort sourceBuilding)
    {
	    // The old source must drop the instance before the new one adds it; otherwise the instance
	    // would be listed on two buildings.
	    if (sourceBuilding != data.m_sourceBuilding)
	    {
		    if (data.m_sourceBuilding != 0)
		    {
			    Singleton<BuildingManager>.instance.m_buildings.m_buffer[data.m_sourceBuilding].RemoveSourceCitizen(instanceID, ref data);
		    }
		    data.m_sourceBuilding = sourceBuilding;
		    if (data.m_sourceBuilding != 0)
		    {
			    Singleton<BuildingManager>.instance.m_buildings.m_buffer[data.m_sourceBuilding].AddSourceCitizen(instanceID, ref data);
		    }
	    }
	    // The guest is respawned at the source even when the source is unchanged, so a repeated
	    // call resets its position.
	    if (sourceBuilding != 0)
	    {
		    BuildingManager buildingManager = Singleton<BuildingManager>.instance;
		    BuildingInfo info = buildingManager.m_buildings.m_buffer[sourceBuilding].Info;
		    data.Unspawn(instanceID);
		    Randomizer randomizer = new Randomizer((int)instanceID);
		    Vector3 spawnPosition;
		    Vector3 targetPosition;
		    info.m_buildingAI.CalculateSpawnPosition(sourceBuilding, ref buildingManager.m_buildings.m_buffer[sourceBuilding], ref randomizer, this.m_info, out spawnPosition, out targetPosition);
		    Quaternion rotation = Quaternion.identity;
		    Vector3 direction = targetPosition - spawnPosition;
		    // LookRotation needs a non-zero direction. A squared length of 0.01 means spawn and
		    // target points less than 0.1 apart keep the identity rotation.
		    if (direction.sqrMagnitude > 0.01f)
		    {
			    rotation = Quaternion.LookRotation(direction);
		    }
		    data.m_frame0.m_velocity = Vector3.zero;
		    data.m_frame0.m_position = spawnPosition;
		    data.m_frame0.m_rotation = rotation;
		    // All four frames take the spawn state, so the guest does not interpolate from its
		    // previous position.
		    data.m_frame1 = data.m_frame0;
		    data.m_frame2 = data.m_frame0;
		    data.m_frame3 = data.m_frame0;
		    data.m_targetPos = new Vector4(targetPosition.x, targetPosition.y, targetPosition.z, 1f);
		    Color32 color = Singleton<EventManager>.instance.GetEventCitizenColor(buildingManager.m_buildings.m_buffer[sourceBuilding].m_eventIndex, data.m_citizen);
		    // Full alpha marks a colour supplied by the event. Any other alpha leaves the default
		    // colour and no CustomColor flag.
		    if (color.a == 255)
		    {
				data.m_color = color;
			    data.m_flags |= CitizenInstance.Flags.CustomColor;
		    }
	    }
    }

    /// <summary>
    /// Sets instance target.
    /// </summary>
    /// <param name="instanceID">Instance ID.</param>
    /// <param name="data">Data.</param>
    /// <param name="targetIndex">Index of target.</param>
    /// <param name="targetIsNode">If set to <c>true</c> target is node.</param>
    public override void SetTarget(ushort instanceID, ref CitizenInstance data, ushort targetIndex, bool targetIsNode)
    {
	    if (targetIsNode)
	    {
		    // A node target counts as no target building, so the guest is detached from its
		    // current target.
		    targetIndex = 0;
	    }
	    if (targetIndex != data.m_targetBuilding)
	    {
		    if (data.m_targetBuilding != 0)
		    {
			    Singleton<BuildingManager>.instance.m_buildings.m_buffer[data.m_targetBuilding].RemoveTargetCitizen(instanceID, ref data);
		    }
		    data.m_targetBuilding = targetIndex;
		    if (data.m_targetBuilding != 0)
		    {
			    Singleton<BuildingManager>.instance.m_buildings.m_buffer[data.m_targetBuilding].AddTargetCitizen(instanceID, ref data);
			    // A new seed in 0..255 is drawn only when the target actually changes. It picks
			    // the spot at the new building.
			    data.m_targetSeed = (byte)Singleton<SimulationManager>.instance.m_randomizer.Int32(256);
		    }
	    }
	    if (!StartPathFind(instanceID, ref data))
	    {
		    // Campus buildings may soft-fail, so the instance is kept.
        }
    }

    /// <summary>
    /// Manages non-determinate building relocation. Not very useful, but in case a citizen somehow goes to a moving building...
    /// </summary>
    /// <param name="instanceID">Instance ID.</param>
    /// <param name="data">Data.</param>
    /// <param name="building">Building-to-be-moved ID.</param>
    public override void BuildingRelocated(ushort instanceID, ref CitizenInstance data, ushort building) {
        base.BuildingRelocated(instanceID, ref data, building);
        if (building == data.m_targetBuilding) {
            // When the target building moves, the current path is invalidated so it can be
            // rebuilt.
            InvalidPath(instanceID, ref data);
        }

    }

    /// <summary>
    /// Arrives at the target building.
    /// </summary>
    /// <returns><c>true</c>, if arrived, <c>false</c> otherwise.</returns>
    /// <param name="instanceID">Instance ID.</param>
    /// <param name="data">Data.</param>
    protected override bool ArriveAtTarget(ushort instanceID, ref CitizenInstance data)
    {
        // NON-STOCK CODE START
        if (data.m_targetBuilding != 0)
		{	
			BuildingManager buildingManager = Singleton<BuildingManager>.instance;
            // The cast yields null for non-campus buildings, and those never count toward party
            // arrivals.
            CampusBuildingAI building = buildingManager.m_buildings.m_buffer[data.m_targetBuilding].Info.m_buildingAI as CampusBuildingAI;
            if (building != null && building.IsHostingParty(data.m_targetBuilding, ref buildingManager.m_buildings.m_buffer[data.m_targetBuilding]))
            {
                byte area = building.GetArea(data.m_targetBuilding, ref buildingManager.m_buildings.m_buffer[data.m_targetBuilding]);
                DistrictManager dm = Singleton<DistrictManager>.instance;
                // Counts one arrival for the building's area while that building is hosting a
                // party.
                ++dm.m_parks.m_buffer[area].m_arrivedAtParty;
            }
            // With a target building, the guest is unspawned and the method returns false. It
            // returns true only when there is no target building.
            data.Unspawn(instanceID);
			return false;
        }
		// NON-STOCK CODE END
		return true;
    }

    /// <summary>
    /// Switches the target building position.
    /// </summary>
    /// <param name="instanceID">Instance ID.</param>
    /// <param name="data">Data.</param>
    protected override void SwitchBuildingTargetPos(ushort instanceID, ref CitizenInstance data)
    {
        if (data.m_path == 0 && data.m_targetBuilding != 0)
        {
            BuildingManager buildingManager = Singleton<BuildingManager>.instance;
            // target another building in same district if available
            if (Singleton<SimulationManager>.instance.m_randomizer.Int32(2u) == 0)
            {
                byte park = Singleton<DistrictManager>.instance.GetPark(buildingManager.m_buildings.m_buffer[data.m_targetBuilding].m_position);
                // if the park uses campus buildings, park will not be 0
                // FindTargetBuilding will return a valid building if another campus building in the same campus is available
                if (park != 0)
                {
                    ushort newtarget = FindTargetBuilding(park);
                    if (newtarget != 0)
                    {
                        SetTarget(instanceID, ref data, newtarget);
                        // The new target has already been set, so there is no need to compute a
                        // spot at the old building.
                        return; // we have a new target, so let's not waste time on the stock code unnecessarily
                    }
                }
            }
            BuildingInfo info = buildingManager.m_buildings.m_buffer[data.m_targetBuilding].Info;
            
            // only if there are pedestrian pathways
            if (info.m_hasPedestrianPaths)
            {
                Vector3 position;
                Vector3 targetPosition;
                Vector2 direction;
                // Instance ID and target seed together give a repeatable spot per guest and
                // target. For example, ID 3 with seed 5 gives 3 << 8 | 5 = 773.
                Randomizer randomizer = new Randomizer((int)instanceID << 8 | (int)data.m_targetSeed);
                CitizenInstance.Flags flags;
                info.m_buildingAI.CalculateUnspawnPosition(data.m_targetBuilding, ref buildingManager.m_buildings.m_buffer[data.m_targetBuilding], ref randomizer, this.m_info, instanceID, out position, out targetPosition, out direction, out flags);
                float distance = Vector3.Distance(data.m_targetPos, targetPosition);
                // A new path is started only when the unspawn spot is more than 10 units from the
                // current target position, so close spots do not trigger repeated path finding.
                if (distance > 10f)
                {
                    StartPathFind(instanceID, ref data, data.m_targetPos, targetPosition, null, false, true);
                }
            }
        }
    }

	/// <summary>
	/// Finds the target building. Needed to pick another campus building in the same district if a building becomes deactivated.
	/// </summary>
	/// <returns>New building, or 0 if no match.</returns>
	/// <param name="park">Park ID.</param>
    public ushort FindTargetBuilding(byte park)
    {
	    BuildingManager buildingManager = Singleton<BuildingManager>.instance;
	    DistrictManager md = Singleton<DistrictManager>.instance;
	    ushort target = 0;
	    uint candidateCount = 0u;
	    // Campus areas search education buildings and other park areas search beautification
	    // buildings. Either way, a candidate must have a CampusBuildingAI.
	    ItemClass.Service service = Singleton<DistrictManager>.instance.m_parks.m_buffer[park].IsCampus ? ItemClass.Service.PlayerEducation : ItemClass.Service.Beautification;
	    FastList<ushort> serviceBuildings = buildingManager.GetServiceBuildings(service);
	    for (int i = 0; i < serviceBuildings.m_size; i++)
	    {
		    ushort buildingID = serviceBuildings.m_buffer[i];
		    BuildingInfo info = buildingManager.m_buildings.m_buffer[buildingID].Info;
		    // Only buildings with HangAround doors can host guests.
		    if (info != null && (info.m_doorMask & PropInfo.DoorType.HangAround) == PropInfo.DoorType.HangAround)
		    {
			    if ((buildingManager.m_buildings.m_buffer[buildingID].m_flags & Building.Flags.Active) != Building.Flags.None)
			    {
					CampusBuildingAI campus = info.m_buildingAI as CampusBuildingAI;
                    if(campus != null && park == md.GetPark(buildingManager.m_buildings.m_buffer[buildingID].m_position))
                    {
						// Each qualifying building replaces the pick with chance 1/(count so far).
						// For example, the third candidate wins with 1/3, so all candidates end
						// equally likely. With none found, 0 is returned.
						if (Singleton<SimulationManager>.instance.m_randomizer.Int32(candidateCount + 1u) == (long)candidateCount)
						{
							target = buildingID;
						}
						candidateCount += 1u;
					}
			    }
		    }
	    }
	    return target;
    }

    /// <summary>
    /// Starts the path find.
    /// </summary>
    /// <returns><c>true</c>, if path find was started, <c>false</c> otherwise.</returns>
    /// <param name="instanceID">Instance ID.</param>
    /// <param name="citizenData">Citizen data.</param>
    protected override bool StartPathFind(ushort instanceID, ref CitizenInstance citizenData)
    {
        if (citizenData.m_targetBuilding != 0)
        {
            BuildingManager buildingManager = Singleton<BuildingManager>.instance;
            BuildingInfo info = buildingManager.m_buildings.m_buffer[citizenData.m_targetBuilding].Info;
            Vector3 position;
            Vector3 targetPosition;
            Vector2 direction;
            // This uses the same seed formula as SwitchBuildingTargetPos, so both compute the same
            // spot at the target.
            Randomizer randomizer = new Randomizer((int) instanceID << 8 | (int) citizenData.m_targetSeed);
            CitizenInstance.Flags flags;
            info.m_buildingAI.CalculateUnspawnPosition(citizenData.m_targetBuilding, ref buildingManager.m_buildings.m_buffer[citizenData.m_targetBuilding], ref randomizer, this.m_info, instanceID, out position, out targetPosition, out direction, out flags);
            return this.StartPathFind(instanceID, ref citizenData, citizenData.m_targetPos, targetPosition, null, false, true);
        }
        // With no target building there is nothing to path to, so the call fails.
        return false;
    }
}
