using System;
using UnityEngine;

/// <summary>
/// One disaster: where it strikes, how hard, and how far it has come (emerging, active, finished).
/// </summary>
public struct DisasterData
{
	[Flags]
	public enum Flags
	{
		None = 0,
		Created = 0x1,
		SelfTrigger = 0x2,
		Significant = 0x4,
		Emerging = 0x8,
		Active = 0x10,
		Finished = 0x20,
		Detected = 0x40,
		Located = 0x80
	}

	public Flags m_flags;

	public ushort m_infoIndex;

	public Vector3 m_targetPosition;

	public float m_angle;

	public byte m_intensity;

	/// <summary>
	/// Buildings collapsed by this disaster.
	/// </summary>
	public ushort m_collapsedCount;

	public uint m_startFrame;

	public uint m_activationFrame;

	public DisasterInfo Info
	{
		get
		{
			return PrefabCollection<DisasterInfo>.GetPrefab(m_infoIndex);
		}
		set
		{
			m_infoIndex = (ushort)Mathf.Clamp(value.m_prefabDataIndex, 0, 65535);
		}
	}
}
