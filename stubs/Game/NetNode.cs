// Stand-in for the game's road node: a junction or road end with up to 8 segments.
using System;
using UnityEngine;

public struct NetNode
{
	[Flags]
	public enum Flags
	{
		None = 0,
		Created = 1
	}

	public Flags m_flags;

	public ushort m_infoIndex;

	public Vector3 m_position;

	/// <summary>
	/// Coverage overlay value: 0 is best, 254 worst, 255 not reached.
	/// </summary>
	public byte m_coverage;

	public uint m_lane;

	public ushort m_transportLine;

	public ushort m_nextBuildingNode;

	public ushort m_segment0;

	public ushort m_segment1;

	public ushort m_segment2;

	public ushort m_segment3;

	public ushort m_segment4;

	public ushort m_segment5;

	public ushort m_segment6;

	public ushort m_segment7;

	public ushort GetSegment(int index)
	{
		switch (index)
		{
		case 0:
			return m_segment0;
		case 1:
			return m_segment1;
		case 2:
			return m_segment2;
		case 3:
			return m_segment3;
		case 4:
			return m_segment4;
		case 5:
			return m_segment5;
		case 6:
			return m_segment6;
		case 7:
			return m_segment7;
		default:
			return 0;
		}
	}

	public int CountSegments()
	{
		int count = 0;
		for (int i = 0; i < 8; i++)
		{
			if (GetSegment(i) != 0)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Puts the segment in the first free slot.
	/// </summary>
	public void AddSegment(ushort segment)
	{
		if (m_segment0 == 0)
		{
			m_segment0 = segment;
		}
		else if (m_segment1 == 0)
		{
			m_segment1 = segment;
		}
		else if (m_segment2 == 0)
		{
			m_segment2 = segment;
		}
		else if (m_segment3 == 0)
		{
			m_segment3 = segment;
		}
		else if (m_segment4 == 0)
		{
			m_segment4 = segment;
		}
		else if (m_segment5 == 0)
		{
			m_segment5 = segment;
		}
		else if (m_segment6 == 0)
		{
			m_segment6 = segment;
		}
		else if (m_segment7 == 0)
		{
			m_segment7 = segment;
		}
	}
}
