// Stand-in for the game's road network: real node and segment buffers and the 270x270 segment grid (64-unit cells); a new map has no roads until CreateNode/CreateSegment lay some down. Nothing is drawn.
using ColossalFramework;
using UnityEngine;

public class NetManager : Singleton<NetManager>
{
	public const int MAX_NODE_COUNT = 32768;

	public const int MAX_SEGMENT_COUNT = 36864;

	public const int NODEGRID_CELL_SIZE = 64;

	public const int NODEGRID_RESOLUTION = 270;

	public Array16<NetNode> m_nodes;

	public Array16<NetSegment> m_segments;

	/// <summary>
	/// The first segment in each grid cell, by the cell of the segment's midpoint; the rest of the
	/// cell's segments are chained through NetSegment.m_nextGridSegment.
	/// </summary>
	public ushort[] m_segmentGrid;

	public bool m_roadNamesVisibleSetting;

	private void Awake()
	{
		m_nodes = new Array16<NetNode>(MAX_NODE_COUNT);
		m_segments = new Array16<NetSegment>(MAX_SEGMENT_COUNT);
		m_segmentGrid = new ushort[NODEGRID_RESOLUTION * NODEGRID_RESOLUTION];
		m_nodes.CreateItem(out ushort _);
		m_segments.CreateItem(out ushort _);
	}

	public bool CreateNode(out ushort node, NetInfo info, Vector3 position)
	{
		if (!m_nodes.CreateItem(out node))
		{
			return false;
		}
		m_nodes.m_buffer[node] = default(NetNode);
		m_nodes.m_buffer[node].m_flags = NetNode.Flags.Created;
		m_nodes.m_buffer[node].m_infoIndex = (ushort)info.m_prefabDataIndex;
		m_nodes.m_buffer[node].m_position = position;
		m_nodes.m_buffer[node].m_coverage = 255;
		return true;
	}

	/// <summary>
	/// Joins two nodes with a straight segment. Fails when either node has all 8 segment slots
	/// taken or the buffer is full.
	/// </summary>
	public bool CreateSegment(out ushort segment, NetInfo info, ushort startNode, ushort endNode)
	{
		segment = 0;
		if (m_nodes.m_buffer[startNode].CountSegments() >= 8 || m_nodes.m_buffer[endNode].CountSegments() >= 8 || !m_segments.CreateItem(out segment))
		{
			return false;
		}
		Vector3 a = m_nodes.m_buffer[startNode].m_position;
		Vector3 b = m_nodes.m_buffer[endNode].m_position;
		Vector3 margin = new Vector3(info.m_halfWidth, info.m_halfWidth, info.m_halfWidth);
		Bounds bounds = default(Bounds);
		bounds.SetMinMax(Vector3.Min(a, b) - margin, Vector3.Max(a, b) + margin);
		NetSegment data = default(NetSegment);
		data.m_flags = NetSegment.Flags.Created;
		data.m_infoIndex = (ushort)info.m_prefabDataIndex;
		data.m_startNode = startNode;
		data.m_endNode = endNode;
		data.m_bounds = bounds;
		Vector3 middle = (a + b) * 0.5f;
		int x = Mathf.Clamp((int)(middle.x / NODEGRID_CELL_SIZE + NODEGRID_RESOLUTION / 2), 0, NODEGRID_RESOLUTION - 1);
		int z = Mathf.Clamp((int)(middle.z / NODEGRID_CELL_SIZE + NODEGRID_RESOLUTION / 2), 0, NODEGRID_RESOLUTION - 1);
		data.m_nextGridSegment = m_segmentGrid[z * NODEGRID_RESOLUTION + x];
		m_segmentGrid[z * NODEGRID_RESOLUTION + x] = segment;
		m_segments.m_buffer[segment] = data;
		m_nodes.m_buffer[startNode].AddSegment(segment);
		m_nodes.m_buffer[endNode].AddSegment(segment);
		return true;
	}

	/// <summary>
	/// Repaints the roads' overlay colours after a coverage change; nothing is drawn.
	/// </summary>
	public void UpdateSegmentColors()
	{
	}

	public void UpdateNodeColors()
	{
	}
}
