/*
 * Supplies the default behaviour that each building type's AI overrides. The manager stores a new
 * building's record and then passes that stored record by reference to CreateBuilding,
 * SimulationStep, the relocation hooks and ReleaseBuilding, so every change lands in the shared
 * building buffer. Road access takes two steps: CheckRoadAccess decides whether a search is needed
 * and updates the problem icons, while FindRoadAccess scans the segment grid and sets the failure
 * flag itself. Relocation costs the same as construction by default, and CheckBuildPosition
 * chooses between the two by whether a building is being moved.
 */
using System;
using ColossalFramework;
using ColossalFramework.Math;
using UnityEngine;

/// <summary>
/// Base of the building AIs: the component beside a BuildingInfo that runs the buildings made from
/// it. BuildingManager calls it when a building is created, stepped, relocated, collapsed and
/// released.
/// </summary>
public class BuildingAI : PrefabAI
{
	/// <summary>
	/// Set by the owning prefab's InitializePrefab and cleared by its DestroyPrefab.
	/// SetRenderParameters and GenerateName read it, so they need an initialized prefab.
	/// </summary>
	[NonSerialized]
	public BuildingInfo m_info;

	public virtual void InitializePrefab()
	{
	}

	public virtual void DestroyPrefab()
	{
	}

	public virtual Color GetColor(ushort buildingID, ref Building data, InfoManager.InfoMode infoMode)
	{
		// Any active info view shows the building in the neutral colour; only the normal view
		// gives white.
		if (infoMode != InfoManager.InfoMode.None)
		{
			return Singleton<InfoManager>.instance.m_properties.m_neutralColor;
		}
		return Color.white;
	}

	public virtual void SetRenderParameters(RenderManager.CameraInfo cameraInfo, ushort buildingID, ref Building data, Vector3 position, Quaternion rotation, Vector4 buildingState, Vector4 objectIndex, Color color)
	{
		// The shader gets 1 for a building flagged Active and 0 otherwise; nothing in this base
		// class sets that flag.
		float activeIndex = ((data.m_flags & Building.Flags.Active) != Building.Flags.None) ? 1f : 0f;
		this.m_info.SetRenderParameters(buildingID, position, rotation, buildingState, objectIndex, activeIndex, 0, false, color, color);
	}

	public virtual void GetImmaterialResourceRadius(ushort buildingID, ref Building data, out ImmaterialResourceManager.Resource resource1, out float radius1, out ImmaterialResourceManager.Resource resource2, out float radius2)
	{
		// Resource None with radius 0 means the building spreads no immaterial resource.
		resource1 = ImmaterialResourceManager.Resource.None;
		radius1 = 0f;
		resource2 = ImmaterialResourceManager.Resource.None;
		radius2 = 0f;
	}

	public virtual void GetPlacementInfoMode(out InfoManager.InfoMode mode, out InfoManager.SubInfoMode subMode, float elevation)
	{
		mode = InfoManager.InfoMode.None;
		subMode = InfoManager.SubInfoMode.Default;
	}

	/// <summary>
	/// Citizen units the building gets when created: five citizens a unit.
	/// </summary>
	public virtual void GetUnitCounts(out int workCount, out int visitCount, out int studentCount)
	{
		// Zero counts mean the manager creates no citizen units, and the building's unit chain
		// head stays 0.
		workCount = 0;
		visitCount = 0;
		studentCount = 0;
	}

	/// <summary>
	/// A new building stands at once (no construction time), at full budget; it turns active on its first step.
	/// </summary>
	public virtual void CreateBuilding(ushort buildingID, ref Building data)
	{
		data.m_productionRate = 100;
		data.m_flags |= Building.Flags.Completed;
		Building.Frame frame = default(Building.Frame);
		// 255 is the finished construct state; RelocateBuilding writes the same value when a
		// collapsed building is stood up again.
		frame.m_constructState = byte.MaxValue;
		data.SetFrameData(Singleton<SimulationManager>.instance.m_currentFrameIndex, frame);
	}

	public virtual void BuildingLoaded(ushort buildingID, ref Building data, uint version)
	{
	}

	public virtual void ReleaseBuilding(ushort buildingID, ref Building data)
	{
	}

	public virtual void BeginRelocating(ushort buildingID, ref Building data)
	{
	}

	public virtual void EndRelocating(ushort buildingID, ref Building data)
	{
	}

	public virtual void ParkAreaChanged(ushort buildingID, ref Building data, byte oldPark, byte newPark)
	{
	}

	/// <summary>
	/// Collapses the building (disaster, flood or demolish): it stops working on its next step
	/// and its rubble stays until cleared (level-up progress 255).
	/// </summary>
	public virtual bool CollapseBuilding(ushort buildingID, ref Building data, InstanceManager.Group group, bool testOnly, bool demolish, int burnAmount)
	{
		// A building that is already collapsed or being deleted refuses with false, so repeated
		// calls change nothing. With testOnly a caller learns whether a collapse would happen
		// without applying it.
		if ((data.m_flags & (Building.Flags.Collapsed | Building.Flags.Deleted)) != Building.Flags.None)
		{
			return false;
		}
		if (!testOnly)
		{
			data.m_flags |= Building.Flags.Collapsed;
			data.m_levelUpProgress = 0;
			data.m_fireIntensity = 0;
			// The last frame is copied so its other fields carry over and only the construct state
			// drops to 0.
			Building.Frame frame = data.GetLastFrameData();
			frame.m_constructState = 0;
			data.SetFrameData(Singleton<SimulationManager>.instance.m_currentFrameIndex, frame);
			Singleton<BuildingManager>.instance.UpdateBuildingRenderer(buildingID, true);
		}
		return true;
	}

	protected virtual void ManualActivation(ushort buildingID, ref Building buildingData)
	{
	}

	protected virtual void ManualDeactivation(ushort buildingID, ref Building buildingData)
	{
	}

	public virtual void SimulationStep(ushort buildingID, ref Building data)
	{
		// Copies the previous frame into the current frame index, so the frame history advances
		// even when an AI adds nothing of its own.
		data.SetFrameData(Singleton<SimulationManager>.instance.m_currentFrameIndex, data.GetLastFrameData());
	}

	public virtual void SetProductionRate(ushort buildingID, ref Building data, byte rate)
	{
		data.m_productionRate = rate;
	}

	public virtual ToolBase.ToolErrors CheckBuildPosition(ushort relocateID, ref Vector3 position, ref float angle, float waterHeight, float elevation, ref Segment3 connectionSegment, out int productionRate, out int constructionCost)
	{
		productionRate = 100;
		// A nonzero relocateID means an existing building is being moved, so the relocation cost
		// applies instead of the construction cost.
		constructionCost = (relocateID != 0) ? this.GetRelocationCost() : this.GetConstructionCost();
		return ToolBase.ToolErrors.None;
	}

	public virtual bool CanBeBuilt()
	{
		return true;
	}

	public virtual int GetConstructionCost()
	{
		return 0;
	}

	public virtual int GetMaintenanceCost()
	{
		return 0;
	}

	/// <summary>
	/// Moving or rebuilding a building costs what building it anew costs.
	/// </summary>
	public virtual int GetRelocationCost()
	{
		return this.GetConstructionCost();
	}

	/// <summary>
	/// The building's weekly amount of a resource (for maintenance: its upkeep).
	/// </summary>
	public virtual int GetResourceRate(ushort buildingID, ref Building data, EconomyManager.Resource resource)
	{
		return 0;
	}

	public virtual float GetCurrentRange(ushort buildingID, ref Building data)
	{
		return 0f;
	}

	public virtual bool SupportEvents(EventManager.EventType types, EventManager.EventGroup groups)
	{
		return false;
	}

	public virtual BuildingInfo GetUpgradeInfo(ushort buildingID, ref Building data)
	{
		return null;
	}

	public virtual string GenerateName(ushort buildingID, InstanceID caller)
	{
		// Reads m_info, so the prefab must be initialized before any name is generated.
		return this.m_info.GetUncheckedLocalizedTitle();
	}

	public virtual string GetLocalizedStats(ushort buildingID, ref Building data)
	{
		return string.Empty;
	}

	public virtual bool GetFireParameters(ushort buildingID, ref Building buildingData, out int fireHazard, out int fireSize, out int fireTolerance)
	{
		fireHazard = 0;
		fireSize = 0;
		fireTolerance = 0;
		return false;
	}

	public virtual void CalculateSpawnPosition(ushort buildingID, ref Building data, ref Randomizer randomizer, CitizenInfo info, out Vector3 position, out Vector3 target)
	{
		// Citizens appear on the sidewalk in front of the lot and head for the building's centre.
		position = data.CalculateSidewalkPosition();
		target = data.m_position;
	}

	public virtual void CalculateUnspawnPosition(ushort buildingID, ref Building data, ref Randomizer randomizer, CitizenInfo info, ushort ignoreInstance, out Vector3 position, out Vector3 target, out Vector2 direction, out CitizenInstance.Flags specialFlags)
	{
		// By default citizens vanish at the building's centre, with no facing direction and no
		// special flags.
		position = data.m_position;
		target = data.m_position;
		direction = Vector2.zero;
		specialFlags = CitizenInstance.Flags.None;
	}

	public virtual bool RequireRoadAccess()
	{
		return false;
	}

	/// <summary>
	/// Sets or clears the road-not-connected problem from a road search at the lot's front.
	/// </summary>
	public virtual void CheckRoadAccess(ushort buildingID, ref Building data)
	{
		// The order of the terms matters. Collapsed buildings, and AIs that don't need road
		// access, skip the search and count as connected. Only a search that fails yields true
		// here.
		bool failed = (data.m_flags & Building.Flags.Collapsed) == Building.Flags.None && this.RequireRoadAccess() && !this.FindRoadAccess(buildingID, ref data, data.CalculateSidewalkPosition());
		if (!failed)
		{
			// Only FindRoadAccess sets this flag, so it is cleared here whenever the building
			// counts as connected.
			data.m_flags &= ~Building.Flags.RoadAccessFailed;
		}
		Notification.Problem problems = data.m_problems;
		data.m_problems = failed ? Notification.AddProblems(problems, Notification.Problem.RoadNotConnected) : Notification.RemoveProblems(problems, Notification.Problem.RoadNotConnected);
		// The manager is told only when the problem set actually changed, and it gets the old set
		// so that removed icons can pop off.
		if (data.m_problems != problems)
		{
			Singleton<BuildingManager>.instance.UpdateNotifications(buildingID, problems, data.m_problems);
		}
	}

	/// <summary>
	/// Looks for a pedestrian lane of a surface road or path within 20 units of the position, in
	/// the 64-unit segment grid cells around it.
	/// </summary>
	protected virtual bool FindRoadAccess(ushort buildingID, ref Building data, Vector3 position)
	{
		NetManager netManager = Singleton<NetManager>.instance;
		// The grid has 270 by 270 cells of 64 units, centred on the origin by the +135. The
		// 84-unit margin is one cell plus the 20-unit reach. For example, x = 0 gives
		// (int)(133.69) = 133 and (int)(136.31) = 136, so four columns are scanned. The bounds are
		// clamped to 0..269.
		int minX = Mathf.Max((int)((position.x - 84f) / 64f + 135f), 0);
		int minZ = Mathf.Max((int)((position.z - 84f) / 64f + 135f), 0);
		int maxX = Mathf.Min((int)((position.x + 84f) / 64f + 135f), 269);
		int maxZ = Mathf.Min((int)((position.z + 84f) / 64f + 135f), 269);
		for (int z = minZ; z <= maxZ; z++)
		{
			for (int x = minX; x <= maxX; x++)
			{
				// The grid is stored row-major, and each cell holds the head of a chain of
				// segments linked through m_nextGridSegment.
				ushort segment = netManager.m_segmentGrid[z * 270 + x];
				int count = 0;
				while (segment != 0)
				{
					NetInfo info = netManager.m_segments.m_buffer[(int)segment].Info;
					// Only surface roads and paths with pedestrian lanes count; underground nets
					// are skipped.
					if ((info.m_class.m_service == ItemClass.Service.Road || info.m_class.m_service == ItemClass.Service.Beautification) && !info.m_netAI.IsUnderground() && info.m_hasPedestrianLanes)
					{
						Vector3 lanePosition;
						int laneIndex;
						float laneOffset;
						Vector3 lanePosition2;
						int laneIndex2;
						float laneOffset2;
						// 400 is 20 squared, so the closest pedestrian lane must lie within 20
						// units of the sidewalk point.
						if (netManager.m_segments.m_buffer[(int)segment].GetClosestLanePosition(position, NetInfo.LaneType.Pedestrian, VehicleInfo.VehicleType.None, VehicleInfo.VehicleType.None, false, out lanePosition, out laneIndex, out laneOffset, out lanePosition2, out laneIndex2, out laneOffset2) && Vector3.SqrMagnitude(position - lanePosition) < 400f)
						{
							return true;
						}
					}
					segment = netManager.m_segments.m_buffer[(int)segment].m_nextGridSegment;
					// Caps the chain walk, so a looped list is logged and abandoned instead of
					// hanging the step.
					if (++count >= 36864)
					{
						CODebugBase<LogChannel>.Error(LogChannel.Core, "Invalid list detected!\n" + Environment.StackTrace);
						break;
					}
				}
			}
		}
		// A failed search marks the building itself, and this is the only place the flag is set.
		data.m_flags |= Building.Flags.RoadAccessFailed;
		return false;
	}

	public virtual void PlayAudio(AudioManager.ListenerInfo listenerInfo, ushort buildingID, ref Building data)
	{
	}

	/// <summary>
	/// Sound is the audio device's part; nothing is played here.
	/// </summary>
	protected void PlayAudio(AudioManager.ListenerInfo listenerInfo, ushort buildingID, ref Building data, float volume, AudioInfo audioInfo, float maxDistance)
	{
	}

	public virtual void RenderBuildOverlay(RenderManager.CameraInfo cameraInfo, Color color, Vector3 position, float angle, Segment3 connectionSegment)
	{
	}

	public virtual void RenderNetOverlay(ushort buildingID, ref Building data, RenderManager.CameraInfo cameraInfo, NetInfo netInfo, Color color)
	{
	}

	protected void RenderRoadAccessArrow(RenderManager.CameraInfo cameraInfo, Color color, Vector3 position, float angle)
	{
	}

	protected void RenderPathOverlay(RenderManager.CameraInfo cameraInfo, Color color, Vector3 position, float angle)
	{
	}
}
