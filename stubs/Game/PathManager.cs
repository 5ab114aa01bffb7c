// Stand-in for the game's path finder: only finds the road lane nearest to a point, on the roads of NetManager; no paths are computed.
using ColossalFramework;
using UnityEngine;

public class PathManager : Singleton<PathManager>
{
	/// <summary>
	/// The lane position nearest to position, within maxDistance, on a road of the service with
	/// lanes of the asked kinds. Segments are found through the segment grid, by their midpoints
	/// within maxDistance plus one 64-unit cell.
	/// </summary>
	public static bool FindPathPosition(Vector3 position, ItemClass.Service service, NetInfo.LaneType laneType, VehicleInfo.VehicleType vehicleTypes, bool allowUnderground, bool requireConnect, float maxDistance, out PathUnit.Position pathPos)
	{
		pathPos = default(PathUnit.Position);
		NetManager netManager = Singleton<NetManager>.instance;
		int minX = Mathf.Max((int)((position.x - maxDistance - 64f) / 64f + 135f), 0);
		int minZ = Mathf.Max((int)((position.z - maxDistance - 64f) / 64f + 135f), 0);
		int maxX = Mathf.Min((int)((position.x + maxDistance + 64f) / 64f + 135f), 269);
		int maxZ = Mathf.Min((int)((position.z + maxDistance + 64f) / 64f + 135f), 269);
		float bestDistanceSqr = maxDistance * maxDistance;
		bool found = false;
		for (int i = minZ; i <= maxZ; i++)
		{
			for (int j = minX; j <= maxX; j++)
			{
				ushort segment = netManager.m_segmentGrid[i * 270 + j];
				int count = 0;
				while (segment != 0)
				{
					NetInfo info = netManager.m_segments.m_buffer[segment].Info;
					if (info != null && info.m_class.m_service == service && (allowUnderground || !info.m_netAI.IsUnderground()))
					{
						Vector3 lanePos;
						int laneIndex;
						float laneOffset;
						Vector3 lanePos2;
						int laneIndex2;
						float laneOffset2;
						if (netManager.m_segments.m_buffer[segment].GetClosestLanePosition(position, laneType, vehicleTypes, VehicleInfo.VehicleType.None, requireConnect, out lanePos, out laneIndex, out laneOffset, out lanePos2, out laneIndex2, out laneOffset2))
						{
							float distanceSqr = Vector3.SqrMagnitude(position - lanePos);
							if (distanceSqr < bestDistanceSqr)
							{
								bestDistanceSqr = distanceSqr;
								pathPos.m_segment = segment;
								pathPos.m_lane = (byte)laneIndex;
								pathPos.m_offset = (byte)Mathf.RoundToInt(laneOffset * 255f);
								found = true;
							}
						}
					}
					segment = netManager.m_segments.m_buffer[segment].m_nextGridSegment;
					if (++count >= NetManager.MAX_SEGMENT_COUNT)
					{
						break;
					}
				}
			}
		}
		return found;
	}
}

/// <summary>
/// A stretch of a computed path.
/// </summary>
public struct PathUnit
{
	/// <summary>
	/// A place on a road: the segment, the lane in it and how far along (0..255 from the start node).
	/// </summary>
	public struct Position
	{
		public ushort m_segment;

		public byte m_offset;

		public byte m_lane;
	}
}
