using ColossalFramework.IO;

/// <summary>
/// Buildings of one specialization (farming, forestry, leisure, high tech...) in a district: each
/// adds itself to m_tempBuildingCount during a step, and Update turns it into m_finalBuildingCount.
/// </summary>
public struct DistrictSpecializationData
{
	public void Add(ref DistrictSpecializationData data)
	{
		this.m_tempBuildingCount += data.m_tempBuildingCount;
	}

	public void Update()
	{
		this.m_finalBuildingCount = this.m_tempBuildingCount;
	}

	public void Reset()
	{
		this.m_tempBuildingCount = 0u;
	}

	public void Serialize(DataSerializer s)
	{
		s.WriteUInt24(this.m_tempBuildingCount);
		s.WriteUInt24(this.m_finalBuildingCount);
	}

	public void Deserialize(DataSerializer s)
	{
		this.m_tempBuildingCount = s.ReadUInt24();
		this.m_finalBuildingCount = s.ReadUInt24();
	}

	public uint m_tempBuildingCount;

	public uint m_finalBuildingCount;
}
