/// <summary>
/// Names one object of the city: its type in the high byte and its index below.
/// </summary>
public struct InstanceID
{
	/// <summary>
	/// Keeps the low 24 bits, so an index runs from 0 to 16,777,215 and the type byte sits above
	/// it.
	/// </summary>
	private const uint OBJECT_INDEX = 0x00FFFFFFu;

	public static InstanceID Empty = default(InstanceID);

	private uint m_id;

	/// <summary>
	/// The whole packed value, type and index together; InstanceManager saves and restores ids
	/// through it.
	/// </summary>
	public uint RawData
	{
		get
		{
			return this.m_id;
		}
		set
		{
			this.m_id = value;
		}
	}

	public bool IsEmpty
	{
		get
		{
			// Empty (the default) is the only value for which this is true, since any set type or
			// index makes the value non-zero.
			return this.m_id == 0u;
		}
	}

	public InstanceType Type
	{
		get
		{
			return (InstanceType)(this.m_id >> 24);
		}
		set
		{
			// Replaces only the top byte, so the index survives a change of type.
			this.m_id = (this.m_id & OBJECT_INDEX) | ((uint)value << 24);
		}
	}

	public ushort Building
	{
		get
		{
			return (ushort)this.Get(InstanceType.Building);
		}
		set
		{
			this.Set(InstanceType.Building, value);
		}
	}

	public byte District
	{
		get
		{
			return (byte)this.Get(InstanceType.District);
		}
		set
		{
			this.Set(InstanceType.District, value);
		}
	}

	public byte Park
	{
		get
		{
			return (byte)this.Get(InstanceType.Park);
		}
		set
		{
			this.Set(InstanceType.Park, value);
		}
	}

	public uint Citizen
	{
		get
		{
			return this.Get(InstanceType.Citizen);
		}
		set
		{
			this.Set(InstanceType.Citizen, value);
		}
	}

	public ushort CitizenInstance
	{
		get
		{
			return (ushort)this.Get(InstanceType.CitizenInstance);
		}
		set
		{
			this.Set(InstanceType.CitizenInstance, value);
		}
	}

	public ushort Disaster
	{
		get
		{
			return (ushort)this.Get(InstanceType.Disaster);
		}
		set
		{
			this.Set(InstanceType.Disaster, value);
		}
	}

	public ushort NetNode
	{
		get
		{
			return (ushort)this.Get(InstanceType.NetNode);
		}
		set
		{
			this.Set(InstanceType.NetNode, value);
		}
	}

	public ushort Event
	{
		get
		{
			return (ushort)this.Get(InstanceType.Event);
		}
		set
		{
			this.Set(InstanceType.Event, value);
		}
	}

	private uint Get(InstanceType type)
	{
		// An id holding a different type reads as 0 here, so asking a citizen id for its Building
		// gives 0 rather than the citizen's index.
		return this.Type == type ? this.m_id & OBJECT_INDEX : 0u;
	}

	private void Set(InstanceType type, uint index)
	{
		// Overwrites both parts; bits of the index above 24 are dropped, e.g. 0x01000005 is stored
		// as index 5.
		this.m_id = ((uint)type << 24) | (index & OBJECT_INDEX);
	}

	public override bool Equals(object obj)
	{
		// Two ids are equal only when type and index both match, and GetHashCode hashes the same
		// packed value, so dictionary keys stay consistent.
		return obj is InstanceID && ((InstanceID)obj).m_id == this.m_id;
	}

	public override int GetHashCode()
	{
		return this.m_id.GetHashCode();
	}
}
