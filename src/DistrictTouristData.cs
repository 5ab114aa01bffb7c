/*
 * Keeps a district's tourist count for each period. Add sums into m_tempCount, Update publishes
 * that sum and blends it into a running average, and Reset clears the sum for the next period.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.Math;
using ColossalFramework.IO;
using ColossalFramework.Threading;

public struct DistrictTouristData
{
	public void Add(ref DistrictTouristData data)
	{
		this.m_tempCount += data.m_tempCount;
	}

	public void Update()
	{
		// The old average has weight 8, and the previous final and new temp counts weight 1 each.
		// For example, average 100, final 100 and temp 120 give (800+100+120+8)/10 = 102.
		this.m_averageCount = (this.m_averageCount * 8u + this.m_finalCount + this.m_tempCount + 8u) / 10u;
		this.m_finalCount = this.m_tempCount;
	}

	public void Reset()
	{
		this.m_tempCount = 0u;
	}

	public void Serialize(DataSerializer s)
	{
		s.WriteUInt24(this.m_tempCount);
		s.WriteUInt24(this.m_finalCount);
		s.WriteUInt24(this.m_averageCount);
	}

	public void Deserialize(DataSerializer s)
	{
		this.m_tempCount = s.ReadUInt24();
		this.m_finalCount = s.ReadUInt24();
			
		if (s.version >= 122u) {
			this.m_averageCount = s.ReadUInt24();
		} else {
			// Older saves hold no average, so it starts at the final count.
			this.m_averageCount = this.m_finalCount;
		}
	}

	public uint m_tempCount;

	public uint m_finalCount;
	
	public uint m_averageCount;
}
