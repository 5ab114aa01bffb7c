using ColossalFramework.IO;

/// <summary>
/// Land value and ground pollution of a district: each building adds its cell's figures during a
/// step, and Update turns the sums into the final values.
/// </summary>
public struct DistrictGroundData
{
	public void Add(ref DistrictGroundData data)
	{
		this.m_tempLandvalue += data.m_tempLandvalue;
		this.m_tempPollution += data.m_tempPollution;
	}

	public void Update()
	{
		this.m_finalLandvalue = this.m_tempLandvalue;
		this.m_finalPollution = this.m_tempPollution;
	}

	public void Reset()
	{
		this.m_tempLandvalue = 0u;
		this.m_tempPollution = 0u;
	}

	public void Serialize(DataSerializer s)
	{
		s.WriteUInt32(this.m_tempLandvalue);
		s.WriteUInt32(this.m_tempPollution);
		s.WriteUInt32(this.m_finalLandvalue);
		s.WriteUInt32(this.m_finalPollution);
	}

	public void Deserialize(DataSerializer s)
	{
		this.m_tempLandvalue = s.ReadUInt32();
		this.m_tempPollution = s.ReadUInt32();
		this.m_finalLandvalue = s.ReadUInt32();
		this.m_finalPollution = s.ReadUInt32();
	}

	public uint m_tempLandvalue;

	public uint m_tempPollution;

	public uint m_finalLandvalue;

	public uint m_finalPollution;
}
