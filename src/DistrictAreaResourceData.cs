using ColossalFramework.IO;

/// <summary>
/// One material of an industry area. Production, consumption, import and export add up over the
/// week (m_temp*) and Update turns them into the final values at the week's end. The buffer figures
/// (amount stored, amount incoming, capacity) are summed over the buildings during one step:
/// ResetBuffers starts them again at every other step, so Update publishes the last step's ones.
/// </summary>
public struct DistrictAreaResourceData
{
	public void Add(ref DistrictAreaResourceData data)
	{
		this.m_tempProduction += data.m_tempProduction;
		this.m_tempConsumption += data.m_tempConsumption;
		this.m_tempImport += data.m_tempImport;
		this.m_tempExport += data.m_tempExport;
		this.m_tempBufferAmount += data.m_tempBufferAmount;
		this.m_tempBufferIncoming += data.m_tempBufferIncoming;
		this.m_tempBufferCapacity += data.m_tempBufferCapacity;
	}

	public void Add(int amount, int incoming, int capacity)
	{
		this.m_tempBufferAmount += (uint)amount;
		this.m_tempBufferIncoming += (uint)incoming;
		this.m_tempBufferCapacity += (uint)capacity;
	}

	public void Update()
	{
		this.m_finalProduction = this.m_tempProduction;
		this.m_finalConsumption = this.m_tempConsumption;
		this.m_finalImport = this.m_tempImport;
		this.m_finalExport = this.m_tempExport;
		this.m_finalBufferAmount = this.m_tempBufferAmount;
		this.m_finalBufferIncoming = this.m_tempBufferIncoming;
		this.m_finalBufferCapacity = this.m_tempBufferCapacity;
	}

	public void Reset()
	{
		this.m_tempProduction = 0u;
		this.m_tempConsumption = 0u;
		this.m_tempImport = 0u;
		this.m_tempExport = 0u;
		this.ResetBuffers();
	}

	public void ResetBuffers()
	{
		this.m_tempBufferAmount = 0u;
		this.m_tempBufferIncoming = 0u;
		this.m_tempBufferCapacity = 0u;
	}

	public void Serialize(DataSerializer s)
	{
		s.WriteUInt32(this.m_tempProduction);
		s.WriteUInt32(this.m_tempConsumption);
		s.WriteUInt32(this.m_tempImport);
		s.WriteUInt32(this.m_tempExport);
		s.WriteUInt32(this.m_finalProduction);
		s.WriteUInt32(this.m_finalConsumption);
		s.WriteUInt32(this.m_finalImport);
		s.WriteUInt32(this.m_finalExport);
		s.WriteUInt32(this.m_finalBufferAmount);
		s.WriteUInt32(this.m_finalBufferIncoming);
		s.WriteUInt32(this.m_finalBufferCapacity);
	}

	public void Deserialize(DataSerializer s)
	{
		this.m_tempProduction = s.ReadUInt32();
		this.m_tempConsumption = s.ReadUInt32();
		this.m_tempImport = s.ReadUInt32();
		this.m_tempExport = s.ReadUInt32();
		this.m_finalProduction = s.ReadUInt32();
		this.m_finalConsumption = s.ReadUInt32();
		this.m_finalImport = s.ReadUInt32();
		this.m_finalExport = s.ReadUInt32();
		this.m_finalBufferAmount = s.ReadUInt32();
		this.m_finalBufferIncoming = s.ReadUInt32();
		this.m_finalBufferCapacity = s.ReadUInt32();
	}

	public uint m_tempProduction;

	public uint m_tempConsumption;

	public uint m_tempImport;

	public uint m_tempExport;

	public uint m_tempBufferAmount;

	public uint m_tempBufferIncoming;

	public uint m_tempBufferCapacity;

	public uint m_finalProduction;

	public uint m_finalConsumption;

	public uint m_finalImport;

	public uint m_finalExport;

	public uint m_finalBufferAmount;

	public uint m_finalBufferIncoming;

	public uint m_finalBufferCapacity;
}
