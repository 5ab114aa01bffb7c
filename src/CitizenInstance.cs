using System;
using UnityEngine;

/// <summary>
/// A figure walking the city: a citizen out of a building, or a figure of its own (a mascot, a
/// party guest). It goes from its source building to its target building.
/// </summary>
public struct CitizenInstance
{
	[Flags]
	public enum Flags : uint
	{
		None = 0u,
		Created = 1u,
		Deleted = 2u,
		Character = 4u,
		WaitingPath = 8u,
		Blown = 16u,
		Floating = 32u,
		CustomColor = 64u,
		HangAround = 128u
	}

	/// <summary>
	/// Where and how the figure was at one of the last four frames.
	/// </summary>
	public struct Frame
	{
		public Vector3 m_position;

		public Vector3 m_velocity;

		public Quaternion m_rotation;
	}

	public Flags m_flags;

	public uint m_citizen;

	public uint m_path;

	public ushort m_infoIndex;

	public ushort m_sourceBuilding;

	public ushort m_targetBuilding;

	public ushort m_nextSourceInstance;

	public ushort m_nextTargetInstance;

	public byte m_targetSeed;

	public Color32 m_color;

	public Vector4 m_targetPos;

	public Frame m_frame0;

	public Frame m_frame1;

	public Frame m_frame2;

	public Frame m_frame3;

	public CitizenInfo Info
	{
		get
		{
			return PrefabCollection<CitizenInfo>.GetPrefab(this.m_infoIndex);
		}
		set
		{
			this.m_infoIndex = (ushort)Mathf.Clamp(value.m_prefabDataIndex, 0, 65535);
		}
	}

	/// <summary>
	/// Brings the figure out into the world at its current frame.
	/// </summary>
	public void Spawn(ushort instanceID)
	{
		this.m_flags |= Flags.Character;
	}

	/// <summary>
	/// Takes the figure out of the world; it stays in its building.
	/// </summary>
	public void Unspawn(ushort instanceID)
	{
		this.m_flags &= ~Flags.Character;
	}
}
