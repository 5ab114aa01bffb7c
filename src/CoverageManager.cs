/*
 * Computes, per road node, how far the selected service's coverage reaches along the car network,
 * and, for fire, a coverage byte per road segment. Callers choose a mode with SetMode, optionally
 * a placement preview with SetBuilding, and report changes with CoverageUpdated; each of these
 * sets m_needCoverage under m_lockObject. The simulation step then runs UpdateCoverage, which
 * copies those inputs, seeds nodes beside matching buildings, expands them in cost order through
 * AddNode's sorted queue, and writes each node's m_coverage byte. Update then sees m_isReady and
 * asks NetManager to recolor segments and nodes. FindFireCoverage reads the segment bytes back for
 * a world position.
 */
using System;
using System.Threading;
using UnityEngine;
using ColossalFramework;
using ColossalFramework.Globalization;

public class CoverageManager : SimulationManagerBase<CoverageManager, CoverageProperties>, ISimulationManager
{
	/// <summary>
	/// Queue of node IDs kept sorted by ascending m_distances; the entries from m_firstNode up to
	/// m_lastNode are still to be expanded.
	/// </summary>
	private ushort[] m_nodes;
	/// <summary>
	/// Cost per node ID for the current pass: path length divided by lane speed, offset by building
	/// range and half the fade length. 1000000 marks unreached and 999999 a node that was reached
	/// but is not expanded.
	/// </summary>
	private float[] m_distances;
	private int m_firstNode;
	private int m_lastNode;
	/// <summary>
	/// Guards the mode and preview fields and m_needCoverage, which callers write while the
	/// simulation step reads them.
	/// </summary>
	private object m_lockObject;
	/// <summary>
	/// Set whenever the mode, the preview or the buildings change. UpdateCoverage clears it when it
	/// copies its inputs, so a change made during a pass triggers another pass.
	/// </summary>
	private volatile bool m_needCoverage;
	/// <summary>
	/// Set at the end of each pass and consumed by Update, so each finished pass triggers one
	/// recolor.
	/// </summary>
	private volatile bool m_isReady;
	/// <summary>
	/// Set only by SetMode and cleared after the next completed pass, so WaitingForIt covers the
	/// first result of a newly chosen mode.
	/// </summary>
	private volatile bool m_pending;

	private ItemClass.Service m_service;
	private ItemClass.SubService m_subService;
	private ItemClass.Level m_level;
	private float m_fadeLength;
	private bool m_invertDirection;
	private BuildingInfo m_buildingInfo;
	private Vector3 m_buildingPosition;
	private float m_buildingAngle;
	private ushort m_ignoreBuilding;

	protected override void Awake()
	{
		base.Awake();
		m_lockObject = new object();
		m_nodes = new ushort[NetManager.MAX_NODE_COUNT];
		m_distances = new float[NetManager.MAX_NODE_COUNT];
		m_service = ItemClass.Service.None;
		m_subService = ItemClass.SubService.None;
		m_level = ItemClass.Level.None;
		m_buildingInfo = null;
		// This far-off position means no preview; UpdateCoverage only uses a preview whose x
		// exceeds -20000.
		m_buildingPosition = new Vector3(-1000000f, -1000000f, -1000000f);
		m_buildingAngle = 0f;
		m_ignoreBuilding = 0;
	}

	private void Update()
	{
		if (m_isReady)
		{
			m_isReady = false;
			Singleton<NetManager>.instance.UpdateSegmentColors();
			Singleton<NetManager>.instance.UpdateNodeColors();
		}
	}

	public bool WaitingForIt()
	{
		return m_service != ItemClass.Service.None && m_pending;
	}

	public void SetMode(ItemClass.Service service, ItemClass.SubService subService, ItemClass.Level level, float fadeLength, bool invertDirection)
	{
		// Nothing changes unless the service, sub-service or level differs; a new fadeLength or
		// invertDirection passed with an unchanged mode is ignored.
		if (m_service != service || m_subService != subService || m_level != level)
		{
			NetManager netManager = Singleton<NetManager>.instance;
			// Marks every node uncovered at once, so the previous mode's colors do not linger
			// until the new pass finishes.
			for (int i = 0; i < NetManager.MAX_NODE_COUNT; i++)
			{
				netManager.m_nodes.m_buffer[i].m_coverage = 255;
			}
			// Spins on TryEnter with a timeout until the lock is taken; every locked section here
			// uses the same wait.
			while (!Monitor.TryEnter(m_lockObject, SimulationManager.SYNCHRONIZE_TIMEOUT))
			{
			}
			try
			{
				m_service = service;
				m_subService = subService;
				m_level = level;
				m_fadeLength = fadeLength;
				m_invertDirection = invertDirection;
				m_needCoverage = true;
				m_pending = true;
			}
			finally
			{
				Monitor.Exit(m_lockObject);
			}
		}
	}

	public void SetBuilding(BuildingInfo info, Vector3 position, float angle, ushort ignoreBuilding)
	{
		if (m_buildingInfo != info || m_buildingPosition != position || m_buildingAngle != angle || m_ignoreBuilding != ignoreBuilding)
		{
			while (!Monitor.TryEnter(m_lockObject, SimulationManager.SYNCHRONIZE_TIMEOUT))
			{
			}
			try
			{
				m_buildingInfo = info;
				m_buildingPosition = position;
				m_buildingAngle = angle;
				m_ignoreBuilding = ignoreBuilding;
				// A preview only triggers recomputation; it leaves m_pending alone, so
				// WaitingForIt does not wait for it.
				m_needCoverage = true;
			}
			finally
			{
				Monitor.Exit(m_lockObject);
			}
		}
	}

	/// <summary>
	/// Returns the m_fireCoverage of the road segment whose midpoint lies nearest to position
	/// within 64 units, or 0 if there is none.
	/// </summary>
	public byte FindFireCoverage(Vector3 position)
	{
		NetManager netManager = Singleton<NetManager>.instance;
		// Grid cells are 64 units wide with index 135 at the world origin, clamped to 0..269; for
		// x = 0, cells 134 to 136 are searched.
		int minX = Mathf.Max((int)((position.x - 64f) / 64f + 135f), 0);
		int minZ = Mathf.Max((int)((position.z - 64f) / 64f + 135f), 0);
		int maxX = Mathf.Min((int)((position.x + 64f) / 64f + 135f), 269);
		int maxZ = Mathf.Min((int)((position.z + 64f) / 64f + 135f), 269);
		// 4096 is 64 squared, so only midpoints closer than 64 units can be chosen.
		float minDistanceSqr = 4096f;
		byte result = 0;
		for (int i = minZ; i <= maxZ; i++)
		{
			for (int j = minX; j <= maxX; j++)
			{
				ushort segment = netManager.m_segmentGrid[i * NetManager.NODEGRID_RESOLUTION + j];
				int counter = 0;
				while (segment != 0)
				{
					NetInfo info = netManager.m_segments.m_buffer[segment].Info;
					if (info.m_class.m_service == ItemClass.Service.Road)
					{
						ushort startNode = netManager.m_segments.m_buffer[segment].m_startNode;
						ushort endNode = netManager.m_segments.m_buffer[segment].m_endNode;
						Vector3 startPosition = netManager.m_nodes.m_buffer[startNode].m_position;
						Vector3 endPosition = netManager.m_nodes.m_buffer[endNode].m_position;
						Vector3 middle = (startPosition + endPosition) * 0.5f;
						float distanceSqr = Vector3.SqrMagnitude(position - middle);
						if (distanceSqr < minDistanceSqr)
						{
							minDistanceSqr = distanceSqr;
							result = netManager.m_segments.m_buffer[segment].m_fireCoverage;
						}
					}
					segment = netManager.m_segments.m_buffer[segment].m_nextGridSegment;
					// Bounds the walk along the cell's linked segment list, so a cyclic list logs
					// an error instead of looping forever.
					if (++counter >= NetManager.MAX_SEGMENT_COUNT)
					{
						CODebugBase<LogChannel>.Error(LogChannel.Core, "Invalid list detected!\n" + Environment.StackTrace);
						break;
					}
				}
			}
		}
		return result;
	}

	protected override void SimulationStepImpl(int subStep)
	{
		// Recomputes only in the first two sub-steps, only with a mode set, and only when
		// something has flagged a change.
		if (subStep <= 1 && m_service != ItemClass.Service.None && m_needCoverage)
		{
			UpdateCoverage();
		}
	}

	private void UpdateCoverage()
	{
		while (!Monitor.TryEnter(m_lockObject, SimulationManager.SYNCHRONIZE_TIMEOUT))
		{
		}
		ItemClass.Service service;
		ItemClass.SubService subService;
		ItemClass.Level level;
		float fadeLength;
		bool invertDirection;
		BuildingInfo buildingInfo;
		Vector3 buildingPosition;
		float buildingAngle;
		ushort ignoreBuilding;
		// Copies every input under the lock so the long computation runs without holding it.
		// Clearing m_needCoverage here, and not at the end, keeps any change made during the pass.
		try
		{
			service = m_service;
			subService = m_subService;
			level = m_level;
			fadeLength = m_fadeLength;
			invertDirection = m_invertDirection;
			buildingInfo = m_buildingInfo;
			buildingPosition = m_buildingPosition;
			buildingAngle = m_buildingAngle;
			ignoreBuilding = m_ignoreBuilding;
			m_needCoverage = false;
		}
		finally
		{
			Monitor.Exit(m_lockObject);
		}
		BuildingManager buildingManager = Singleton<BuildingManager>.instance;
		NetManager netManager = Singleton<NetManager>.instance;
		// Resets all costs to unreached and empties the queue before seeding.
		for (int i = 0; i < NetManager.MAX_NODE_COUNT; i++)
		{
			m_distances[i] = 1000000f;
		}
		m_firstNode = 0;
		m_lastNode = 0;
		FastList<ushort> serviceBuildings = buildingManager.GetServiceBuildings(service);
		// Education at Level3 also seeds from PlayerEducation buildings, filtered by the same
		// sub-service and level.
		if (service == ItemClass.Service.Education && level == ItemClass.Level.Level3)
		{
			FastList<ushort> educationBuildings = buildingManager.GetServiceBuildings(ItemClass.Service.PlayerEducation);
			if (educationBuildings != null)
			{
				AddBuildingNodes(subService, level, fadeLength, invertDirection, ignoreBuilding, educationBuildings);
			}
		}
		AddBuildingNodes(subService, level, fadeLength, invertDirection, ignoreBuilding, serviceBuildings);
		bool previewConnected = false;
		if (buildingInfo != null && buildingPosition.x > -20000f)
		{
			// The preview has no building ID, so a default building set to 100 production and
			// Active is passed to GetCurrentRange to get its range.
			Building building = default(Building);
			building.m_productionRate = 100;
			building.m_flags |= Building.Flags.Active;
			float currentRange = buildingInfo.m_buildingAI.GetCurrentRange(0, ref building);
			if (currentRange >= 10f)
			{
				Vector3 position = Building.CalculateSidewalkPosition(buildingPosition, buildingAngle, buildingInfo.m_cellLength);
				PathUnit.Position pathPos;
				// The sidewalk point must snap to a car lane on a road within 32 units; if none is
				// found, the preview seeds nothing and previewConnected stays false.
				if (PathManager.FindPathPosition(position, ItemClass.Service.Road, NetInfo.LaneType.Vehicle, VehicleInfo.VehicleType.Car, false, false, 32f, out pathPos))
				{
					NetInfo info = netManager.m_segments.m_buffer[pathPos.m_segment].Info;
					bool forward;
					bool backward;
					// Lane roles follow the segment direction, flipped once by the segment's
					// Invert flag and once more by invertDirection, so the two together cancel
					// out.
					if (((netManager.m_segments.m_buffer[pathPos.m_segment].m_flags & NetSegment.Flags.Invert) == NetSegment.Flags.None) != invertDirection)
					{
						forward = info.m_hasForwardVehicleLanes;
						backward = info.m_hasBackwardVehicleLanes;
					}
					else
					{
						forward = info.m_hasBackwardVehicleLanes;
						backward = info.m_hasForwardVehicleLanes;
					}
					// Clamping the speed keeps the division defined on lanes with zero speed.
					float speed = Mathf.Max(0.001f, info.m_averageVehicleLaneSpeed);
					ushort startNode = netManager.m_segments.m_buffer[pathPos.m_segment].m_startNode;
					ushort endNode = netManager.m_segments.m_buffer[pathPos.m_segment].m_endNode;
					Vector3 startPosition = netManager.m_nodes.m_buffer[startNode].m_position;
					Vector3 endPosition = netManager.m_nodes.m_buffer[endNode].m_position;
					// Seed cost is travel cost to the node minus the building's range, shifted by
					// half the fade. With range 300, fade 100 and Distance/speed of 50, the cost
					// is 50 - 300 + 50 = -200, so the node starts fully covered.
					float startDistance = Vector3.Distance(startPosition, position) / speed - currentRange + fadeLength * 0.5f;
					float endDistance = Vector3.Distance(endPosition, position) / speed - currentRange + fadeLength * 0.5f;
					if (startDistance < fadeLength)
					{
						// A node reachable only against the lane direction gets 999999 instead. It
						// is not expanded, but it no longer counts as unreached, so it receives a
						// scaled byte rather than 255.
						if (backward)
						{
							AddNode(startNode, startDistance);
						}
						else if (m_distances[startNode] == 1000000f)
						{
							m_distances[startNode] = 999999f;
						}
					}
					if (endDistance < fadeLength)
					{
						if (forward)
						{
							AddNode(endNode, endDistance);
						}
						else if (m_distances[endNode] == 1000000f)
						{
							m_distances[endNode] = 999999f;
						}
					}
					previewConnected = true;
				}
			}
		}
		// Dijkstra-style expansion: each pop takes the cheapest queued node, whose cost is then
		// final, and relaxes its up to eight segments.
		while (m_firstNode < m_lastNode)
		{
			ushort nodeID = m_nodes[m_firstNode++];
			Vector3 nodePosition = netManager.m_nodes.m_buffer[nodeID].m_position;
			float nodeDistance = m_distances[nodeID];
			for (int j = 0; j < 8; j++)
			{
				ushort segment = netManager.m_nodes.m_buffer[nodeID].GetSegment(j);
				if (segment != 0)
				{
					NetInfo segmentInfo = netManager.m_segments.m_buffer[segment].Info;
					// Only road segments that carry cars are followed.
					if (segmentInfo.m_class.m_service == ItemClass.Service.Road && (segmentInfo.m_vehicleTypes & VehicleInfo.VehicleType.Car) != VehicleInfo.VehicleType.None)
					{
						bool segmentForward;
						bool segmentBackward;
						if (((netManager.m_segments.m_buffer[segment].m_flags & NetSegment.Flags.Invert) == NetSegment.Flags.None) != invertDirection)
						{
							segmentForward = segmentInfo.m_hasForwardVehicleLanes;
							segmentBackward = segmentInfo.m_hasBackwardVehicleLanes;
						}
						else
						{
							segmentForward = segmentInfo.m_hasBackwardVehicleLanes;
							segmentBackward = segmentInfo.m_hasForwardVehicleLanes;
						}
						float segmentSpeed = Mathf.Max(0.001f, segmentInfo.m_averageVehicleLaneSpeed);
						ushort segmentStartNode = netManager.m_segments.m_buffer[segment].m_startNode;
						ushort segmentEndNode = netManager.m_segments.m_buffer[segment].m_endNode;
						// Leaving through the start node needs forward lanes, and leaving through
						// the end node needs backward lanes. A neighbor whose cost would reach
						// fadeLength is not queued.
						if (segmentStartNode == nodeID)
						{
							Vector3 otherPosition = netManager.m_nodes.m_buffer[segmentEndNode].m_position;
							float endNodeDistance = nodeDistance + Vector3.Distance(nodePosition, otherPosition) / segmentSpeed;
							if (segmentForward && endNodeDistance < fadeLength)
							{
								AddNode(segmentEndNode, endNodeDistance);
							}
						}
						else
						{
							Vector3 otherPosition = netManager.m_nodes.m_buffer[segmentStartNode].m_position;
							float startNodeDistance = nodeDistance + Vector3.Distance(nodePosition, otherPosition) / segmentSpeed;
							if (segmentBackward && startNodeDistance < fadeLength)
							{
								AddNode(segmentStartNode, startNodeDistance);
							}
						}
					}
				}
			}
		}
		// Costs map linearly onto 0..254: with fadeLength 100, a cost of 50 gives 127, any
		// negative cost gives 0, and 255 stays reserved for unreached nodes.
		float scale = 254f / fadeLength;
		for (int k = 0; k < NetManager.MAX_NODE_COUNT; k++)
		{
			float distance = m_distances[k];
			if (distance != 1000000f)
			{
				netManager.m_nodes.m_buffer[k].m_coverage = (byte)Mathf.Clamp(Mathf.RoundToInt(distance * scale), 0, 254);
			}
			else
			{
				netManager.m_nodes.m_buffer[k].m_coverage = 255;
			}
		}
		// Segment fire coverage is rewritten only in fire mode and only when no preview was
		// seeded, so a preview never changes the stored values that FindFireCoverage reads.
		if (service == ItemClass.Service.FireDepartment && !previewConnected)
		{
			for (int l = 0; l < NetManager.MAX_SEGMENT_COUNT; l++)
			{
				ushort segmentStart = netManager.m_segments.m_buffer[l].m_startNode;
				ushort segmentEnd = netManager.m_segments.m_buffer[l].m_endNode;
				float startNodeDist = m_distances[segmentStart];
				float endNodeDist = m_distances[segmentEnd];
				// A segment with either end unreached gets 0.
				if (startNodeDist == 1000000f || endNodeDist == 1000000f)
				{
					netManager.m_segments.m_buffer[l].m_fireCoverage = 0;
				}
				else
				{
					// Averages the two end costs and maps -fadeLength..fadeLength onto 255..0.
					// With fadeLength 100 and an average of 50, 150 * 255 / 200 = 191.25 rounds to
					// 191, giving 64.
					float coverage = (startNodeDist + endNodeDist) * 0.5f + fadeLength;
					coverage = coverage * 255f / (2f * fadeLength);
					netManager.m_segments.m_buffer[l].m_fireCoverage = (byte)Mathf.Clamp(255 - Mathf.RoundToInt(coverage), 0, 255);
				}
			}
		}
		// Set only after all bytes have been written.
		m_isReady = true;
		m_pending = false;
	}

	/// <summary>
	/// Seeds the queue from each listed building except ignoreBuilding whose sub-service and level
	/// match, with None matching any. It uses the same range, lane-direction and 999999 rules as
	/// the preview seeding in UpdateCoverage.
	/// </summary>
	private void AddBuildingNodes(ItemClass.SubService subService, ItemClass.Level level, float fadeLength, bool invertDirection, ushort ignoreBuilding, FastList<ushort> serviceBuildings)
	{
		BuildingManager buildingManager = Singleton<BuildingManager>.instance;
		NetManager netManager = Singleton<NetManager>.instance;
		for (int i = 0; i < serviceBuildings.m_size; i++)
		{
			ushort buildingID = serviceBuildings.m_buffer[i];
			if (buildingID != ignoreBuilding)
			{
				BuildingInfo info = buildingManager.m_buildings.m_buffer[buildingID].Info;
				if (info.m_class.m_subService == subService || subService == ItemClass.SubService.None)
				{
					if (info.m_class.m_level == level || level == ItemClass.Level.None)
					{
						float currentRange = info.m_buildingAI.GetCurrentRange(buildingID, ref buildingManager.m_buildings.m_buffer[buildingID]);
						if (currentRange >= 10f)
						{
							Vector3 position = buildingManager.m_buildings.m_buffer[buildingID].CalculateSidewalkPosition();
							PathUnit.Position pathPos;
							if (PathManager.FindPathPosition(position, ItemClass.Service.Road, NetInfo.LaneType.Vehicle, VehicleInfo.VehicleType.Car, false, false, 32f, out pathPos))
							{
								NetInfo segmentInfo = netManager.m_segments.m_buffer[pathPos.m_segment].Info;
								bool forward;
								bool backward;
								if (((netManager.m_segments.m_buffer[pathPos.m_segment].m_flags & NetSegment.Flags.Invert) == NetSegment.Flags.None) != invertDirection)
								{
									forward = segmentInfo.m_hasForwardVehicleLanes;
									backward = segmentInfo.m_hasBackwardVehicleLanes;
								}
								else
								{
									forward = segmentInfo.m_hasBackwardVehicleLanes;
									backward = segmentInfo.m_hasForwardVehicleLanes;
								}
								float speed = Mathf.Max(0.001f, segmentInfo.m_averageVehicleLaneSpeed);
								ushort startNode = netManager.m_segments.m_buffer[pathPos.m_segment].m_startNode;
								ushort endNode = netManager.m_segments.m_buffer[pathPos.m_segment].m_endNode;
								Vector3 startPosition = netManager.m_nodes.m_buffer[startNode].m_position;
								Vector3 endPosition = netManager.m_nodes.m_buffer[endNode].m_position;
								float startDistance = Vector3.Distance(startPosition, position) / speed - currentRange + fadeLength * 0.5f;
								float endDistance = Vector3.Distance(endPosition, position) / speed - currentRange + fadeLength * 0.5f;
								if (startDistance < fadeLength)
								{
									if (backward)
									{
										AddNode(startNode, startDistance);
									}
									else if (m_distances[startNode] == 1000000f)
									{
										m_distances[startNode] = 999999f;
									}
								}
								if (endDistance < fadeLength)
								{
									if (forward)
									{
										AddNode(endNode, endDistance);
									}
									else if (m_distances[endNode] == 1000000f)
									{
										m_distances[endNode] = 999999f;
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Queues a node or lowers its distance while keeping the queue sorted ascending. 1000000 means
	/// unreached, and 999999 a node beside a building that no lane from it reaches; neither is
	/// queued yet. A node is appended at most once, so the 32768-slot queue cannot overflow. A node
	/// already popped is not found in the live range and is not reinserted, which is correct
	/// because popped distances are final.
	/// </summary>
	private void AddNode(ushort nodeID, float distance)
	{
		float oldDistance = m_distances[nodeID];
		// Both sentinels count as not yet queued, so the node is appended at the end and moved
		// into place.
		if (oldDistance >= 999999f)
		{
			m_distances[nodeID] = distance;
			int index = m_lastNode++;
			// Insertion step: entries costlier than the new one shift one slot toward the end
			// until a cheaper or equal entry is met.
			while (index > m_firstNode)
			{
				ushort prevNode = m_nodes[index - 1];
				if (m_distances[prevNode] > distance)
				{
					m_nodes[index--] = prevNode;
					continue;
				}
				break;
			}
			if (index >= m_firstNode)
			{
				m_nodes[index] = nodeID;
			}
		}
		else if (distance < oldDistance)
		{
			m_distances[nodeID] = distance;
			// Searches the live range from the back. For a queue costing [2, 5, 9] where the 9
			// drops to 3, the node is found in the last slot, the 5 shifts right and the node
			// lands in the middle, giving [2, 3, 5].
			int index = m_lastNode - 1;
			for (; index >= m_firstNode; index--)
			{
				if (m_nodes[index] == nodeID)
				{
					break;
				}
			}
			while (index > m_firstNode)
			{
				ushort prevNode = m_nodes[index - 1];
				if (m_distances[prevNode] > distance)
				{
					m_nodes[index--] = prevNode;
					continue;
				}
				break;
			}
			if (index >= m_firstNode)
			{
				m_nodes[index] = nodeID;
			}
		}
	}

	/// <summary>
	/// Flags a recomputation when a change may affect the current mode. A None service argument
	/// matches any mode; for sub-service and level, None on either side matches.
	/// </summary>
	public void CoverageUpdated(ItemClass.Service service, ItemClass.SubService subService, ItemClass.Level level)
	{
		while (!Monitor.TryEnter(m_lockObject, SimulationManager.SYNCHRONIZE_TIMEOUT))
		{
		}
		try
		{
			if (service == m_service || service == ItemClass.Service.None)
			{
				if (subService == m_subService || subService == ItemClass.SubService.None || m_subService == ItemClass.SubService.None)
				{
					if (level == m_level || level == ItemClass.Level.None || m_level == ItemClass.Level.None)
					{
						m_needCoverage = true;
					}
				}
			}
		}
		finally
		{
			Monitor.Exit(m_lockObject);
		}
	}

	/// <summary>
	/// The explicit interface members forward to the base class.
	/// </summary>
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
