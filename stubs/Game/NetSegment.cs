// Stand-in for the game's road segment: a straight piece of road between two nodes, its lanes lying along that line.
using System;
using UnityEngine;

public struct NetSegment
{
	[Flags]
	public enum Flags
	{
		None = 0,
		Created = 1,
		Invert = 2,
		Untouchable = 4
	}

	public Flags m_flags;

	public ushort m_infoIndex;

	public ushort m_startNode;

	public ushort m_endNode;

	public ushort m_nextGridSegment;

	public Bounds m_bounds;

	/// <summary>
	/// Fire department rating of the road: 255 best, 0 not covered.
	/// </summary>
	public byte m_fireCoverage;

	public NetInfo Info
	{
		get
		{
			return PrefabCollection<NetInfo>.GetPrefab(m_infoIndex);
		}
	}

	/// <summary>
	/// The point nearest to point on the lanes of the asked kinds; false when the road has no such
	/// lane. All lanes lie on the line between the two nodes, so lane A and lane B give the same
	/// point; the offset is the share of the way from the start node.
	/// </summary>
	public bool GetClosestLanePosition(Vector3 point, NetInfo.LaneType laneTypes, VehicleInfo.VehicleType vehicleTypes, VehicleInfo.VehicleType stopTypes, bool requireConnect, out Vector3 positionA, out int laneIndexA, out float laneOffsetA, out Vector3 positionB, out int laneIndexB, out float laneOffsetB)
	{
		positionA = positionB = point;
		laneIndexA = laneIndexB = -1;
		laneOffsetA = laneOffsetB = 0f;
		NetInfo info = Info;
		if (info == null || !info.HasLanes(laneTypes, vehicleTypes))
		{
			return false;
		}
		NetNode[] nodes = ColossalFramework.Singleton<NetManager>.instance.m_nodes.m_buffer;
		Vector3 a = nodes[m_startNode].m_position;
		Vector3 b = nodes[m_endNode].m_position;
		Vector3 ab = b - a;
		float lengthSqr = Vector3.SqrMagnitude(ab);
		float t = (lengthSqr == 0f) ? 0f : Mathf.Clamp01(Vector3.Dot(point - a, ab) / lengthSqr);
		positionA = positionB = a + ab * t;
		laneIndexA = laneIndexB = 0;
		laneOffsetA = laneOffsetB = t;
		return true;
	}
}
