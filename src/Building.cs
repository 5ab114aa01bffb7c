/*
 * Holds one building's state as a value type: flags, buffers, timers and four rotating frame
 * snapshots. Info maps the stored prefab index to and from the building prefab collection. Citizen
 * instances that start at or head to the building form two singly linked lists threaded through
 * the CitizenManager instance buffer. The building holds each list's head, and each instance holds
 * its next index, with 0 ending a list. Adding pushes at the head, and removing walks the list
 * from the head.
 */
using System;
using ColossalFramework;
using UnityEngine;

/// <summary>
/// One building slot of BuildingManager.m_buildings. Slot 0 is reserved as "no building".
/// </summary>
public struct Building
{
	/// <summary>
	/// Each member is a single distinct bit, so flags combine with bitwise or. Flooded is bit 31
	/// (2147483648), which needs the uint base type.
	/// </summary>
	[Flags]
	public enum Flags : uint
	{
		None = 0u,
		Created = 1u,
		Deleted = 2u,
		Original = 4u,
		CustomName = 8u,
		Untouchable = 16u,
		FixedHeight = 32u,
		Incoming = 64u,
		Outgoing = 128u,
		CapacityStep1 = 256u,
		CapacityStep2 = 512u,
		RateReduced = 1024u,
		HighDensity = 2048u,
		LevelUpEducation = 4096u,
		LevelUpLandValue = 8192u,
		RoadAccessFailed = 16384u,
		Evacuating = 32768u,
		Completed = 65536u,
		Active = 131072u,
		Abandoned = 262144u,
		Demolishing = 524288u,
		ZonesUpdated = 1048576u,
		Downgrading = 2097152u,
		Collapsed = 4194304u,
		Upgrading = 8388608u,
		Loading1 = 16777216u,
		Loading2 = 33554432u,
		SecondaryLoading = 67108864u,
		Hidden = 134217728u,
		EventActive = 268435456u,
		Filling = 536870912u,
		Historical = 1073741824u,
		Flooded = 2147483648u
	}

	/// <summary>
	/// State kept per simulation frame; the construct state runs from 0 (just placed or collapsed) to 255 (standing).
	/// </summary>
	public struct Frame
	{
		public byte m_constructState;
	}

	public Flags m_flags;
	public Notification.Problem m_problems;
	public Vector3 m_position;
	public float m_angle;
	public uint m_buildIndex;
	public ushort m_infoIndex;
	public byte m_width;
	public byte m_length;
	public uint m_citizenUnits;
	public ushort m_sourceCitizens;
	public ushort m_targetCitizens;
	public ushort m_eventIndex;
	public ushort m_subBuilding;
	public ushort m_parentBuilding;
	public ushort m_netNode;
	public byte m_productionRate;
	public ushort m_electricityBuffer;
	public ushort m_heatingBuffer;
	public ushort m_waterBuffer;
	public ushort m_sewageBuffer;
	public ushort m_garbageBuffer;
	public ushort m_mailBuffer;
	public ushort m_crimeBuffer;
	public byte m_electricityProblemTimer;
	public byte m_heatingProblemTimer;
	public byte m_waterProblemTimer;
	public byte m_deathProblemTimer;
	public byte m_waterPollution;
	public byte m_fireIntensity;
	public byte m_fireHazard;
	public byte m_levelUpProgress;
	public byte m_tempExport;
	public byte m_finalExport;
	public Frame m_frame0;
	public Frame m_frame1;
	public Frame m_frame2;
	public Frame m_frame3;
	public byte m_lastFrame;

	public BuildingInfo Info
	{
		get
		{
			// The stored ushort index is widened to uint for the prefab lookup.
			return PrefabCollection<BuildingInfo>.GetPrefab((uint)m_infoIndex);
		}
		set
		{
			// Clamps the prefab data index into 0..65535 so it fits the ushort field: -1 is stored
			// as 0 and 70000 as 65535.
			m_infoIndex = (ushort)Mathf.Clamp(value.m_prefabDataIndex, 0, 65535);
		}
	}

	public int Width
	{
		get
		{
			return (int)m_width;
		}
	}

	public int Length
	{
		get
		{
			return (int)m_length;
		}
	}

	// The frames rotate every 16 simulation frames, as the building manager steps each building once per 256.
	public void SetFrameData(uint frameIndex, Frame data)
	{
		// Picks the slot from bits 4 and 5 of the frame index. Frame 37 gives 37 >> 4 = 2, so slot
		// 2; frame 64 gives 4 & 3 = 0, so slot 0.
		m_lastFrame = (byte)(frameIndex >> 4 & 3u);
		switch (m_lastFrame)
		{
		case 0:
			m_frame0 = data;
			break;
		case 1:
			m_frame1 = data;
			break;
		case 2:
			m_frame2 = data;
			break;
		default:
			m_frame3 = data;
			break;
		}
	}

	public Frame GetLastFrameData()
	{
		// Returns the slot SetFrameData wrote last, using the same 0 to 3 mapping with 3 as the
		// default.
		switch (m_lastFrame)
		{
		case 0:
			return m_frame0;
		case 1:
			return m_frame1;
		case 2:
			return m_frame2;
		default:
			return m_frame3;
		}
	}

	public static Quaternion Rotation(float angle)
	{
		// Converts radians to degrees, so pi / 2 gives about 90 degrees. The axis is down rather
		// than up, which turns the rotation the opposite way for the same angle.
		return Quaternion.AngleAxis(angle * 57.29578f, Vector3.down);
	}

	public void CalculateMeshPosition(out Vector3 meshPosition, out Quaternion meshRotation)
	{
		meshPosition = m_position;
		meshRotation = Rotation(m_angle);
	}

	/// <summary>
	/// The point in front of the lot: the lot's front edge lies length * 4 units ahead of its centre.
	/// </summary>
	public Vector3 CalculateSidewalkPosition(float offsetX, float offsetZ)
	{
		// With length 3 and offsetZ 4, the point lies 3 * 4 + 4 = 16 units ahead of the centre
		// along the building's rotated z axis.
		return m_position + Rotation(m_angle) * new Vector3(offsetX, 0f, (float)m_length * 4f + offsetZ);
	}

	public Vector3 CalculateSidewalkPosition()
	{
		return CalculateSidewalkPosition(0f, 4f);
	}

	/// <summary>
	/// Same result as the instance overload with offsets (0, 4), for a position, angle and length
	/// not stored in a Building.
	/// </summary>
	public static Vector3 CalculateSidewalkPosition(Vector3 position, float angle, int length)
	{
		return position + Rotation(angle) * new Vector3(0f, 0f, (float)length * 4f + 4f);
	}

	/// <summary>
	/// Pushes the instance at the head of the source list, in constant time. It does not check
	/// whether the instance is already listed.
	/// </summary>
	public void AddSourceCitizen(ushort instanceID, ref CitizenInstance data)
	{
		data.m_nextSourceInstance = m_sourceCitizens;
		m_sourceCitizens = instanceID;
	}

	public void RemoveSourceCitizen(ushort instanceID, ref CitizenInstance data)
	{
		CitizenInstance[] buffer = Singleton<CitizenManager>.instance.m_instances.m_buffer;
		// A previous value of 0 means the match is the head, so the building's own head field is
		// updated instead of an instance's link.
		ushort previous = 0;
		ushort current = m_sourceCitizens;
		int count = 0;
		while (current != 0)
		{
			if (current == instanceID)
			{
				if (previous == 0)
				{
					m_sourceCitizens = data.m_nextSourceInstance;
				}
				else
				{
					buffer[previous].m_nextSourceInstance = data.m_nextSourceInstance;
				}
				break;
			}
			previous = current;
			current = buffer[current].m_nextSourceInstance;
			// Stops after 65536 steps, since a longer walk means the links form a cycle. It logs
			// an error and leaves the list as it is.
			if (++count > 65536)
			{
				CODebugBase<LogChannel>.Error(LogChannel.Core, "Invalid list detected!\n" + Environment.StackTrace);
				break;
			}
		}
		// Cleared whether or not the instance was found, so the removed instance never keeps a
		// link into the list.
		data.m_nextSourceInstance = 0;
	}

	public void AddTargetCitizen(ushort instanceID, ref CitizenInstance data)
	{
		data.m_nextTargetInstance = m_targetCitizens;
		m_targetCitizens = instanceID;
	}

	/// <summary>
	/// Mirrors RemoveSourceCitizen for the target list, using m_targetCitizens and
	/// m_nextTargetInstance.
	/// </summary>
	public void RemoveTargetCitizen(ushort instanceID, ref CitizenInstance data)
	{
		CitizenInstance[] buffer = Singleton<CitizenManager>.instance.m_instances.m_buffer;
		ushort previous = 0;
		ushort current = m_targetCitizens;
		int count = 0;
		while (current != 0)
		{
			if (current == instanceID)
			{
				if (previous == 0)
				{
					m_targetCitizens = data.m_nextTargetInstance;
				}
				else
				{
					buffer[previous].m_nextTargetInstance = data.m_nextTargetInstance;
				}
				break;
			}
			previous = current;
			current = buffer[current].m_nextTargetInstance;
			if (++count > 65536)
			{
				CODebugBase<LogChannel>.Error(LogChannel.Core, "Invalid list detected!\n" + Environment.StackTrace);
				break;
			}
		}
		data.m_nextTargetInstance = 0;
	}
}
