using ColossalFramework.IO;

/// <summary>
/// Population of a district: buildings add their residents to m_tempCount during a step, and Update
/// turns the gathered count into m_finalCount.
/// </summary>
public struct DistrictPopulationData
{
	public void Add(ref DistrictPopulationData data)
	{
		if (data.m_tempCount < 10000000u)
		{
			this.m_tempCount += data.m_tempCount;
		}
	}

	public void Update()
	{
		// CreateDistrict and old saves leave 10000000 in m_tempCount to mark a count not gathered
		// yet; such a value is not published.
		if (this.m_tempCount < 10000000u)
		{
			this.m_finalCount = this.m_tempCount;
		}
	}

	public void Reset()
	{
		this.m_tempCount = 0u;
	}

	public void Serialize(DataSerializer s)
	{
		s.WriteUInt24(this.m_tempCount);
		s.WriteUInt24(this.m_finalCount);
	}

	public void Deserialize(DataSerializer s)
	{
		this.m_tempCount = s.ReadUInt24();
		this.m_finalCount = s.ReadUInt24();
	}

	public uint m_tempCount;

	public uint m_finalCount;
}
