using ColossalFramework.IO;

/// <summary>
/// Buildings of one kind (residential, commercial, visitor, industrial, office, player) in a
/// district. Each building adds itself to m_tempBuildingCount and its happiness and crime rate (0 to
/// 100) to the temp sums during a step; Update turns the sums into the final count and averages.
/// </summary>
public struct DistrictPrivateData
{
	public void Add(ref DistrictPrivateData data)
	{
		this.m_tempBuildingCount += data.m_tempBuildingCount;
		this.m_tempHappiness += data.m_tempHappiness;
		this.m_tempCrimeRate += data.m_tempCrimeRate;
	}

	public void Update()
	{
		this.m_finalBuildingCount = this.m_tempBuildingCount;
		// Averages over the counted buildings; with none counted they drop to 0.
		if (this.m_tempBuildingCount != 0u)
		{
			this.m_finalHappiness = (byte)System.Math.Min(100u, this.m_tempHappiness / this.m_tempBuildingCount);
			this.m_finalCrimeRate = (byte)System.Math.Min(100u, this.m_tempCrimeRate / this.m_tempBuildingCount);
		}
		else
		{
			this.m_finalHappiness = 0;
			this.m_finalCrimeRate = 0;
		}
	}

	public void Reset()
	{
		this.m_tempBuildingCount = 0u;
		this.m_tempHappiness = 0u;
		this.m_tempCrimeRate = 0u;
	}

	public void Serialize(DataSerializer s)
	{
		s.WriteUInt24(this.m_tempBuildingCount);
		s.WriteUInt32(this.m_tempHappiness);
		s.WriteUInt32(this.m_tempCrimeRate);
		s.WriteUInt24(this.m_finalBuildingCount);
		s.WriteUInt8(this.m_finalHappiness);
		s.WriteUInt8(this.m_finalCrimeRate);
	}

	public void Deserialize(DataSerializer s)
	{
		this.m_tempBuildingCount = s.ReadUInt24();
		this.m_tempHappiness = s.ReadUInt32();
		this.m_tempCrimeRate = s.ReadUInt32();
		this.m_finalBuildingCount = s.ReadUInt24();
		this.m_finalHappiness = (byte)s.ReadUInt8();
		this.m_finalCrimeRate = (byte)s.ReadUInt8();
	}

	public uint m_tempBuildingCount;

	public uint m_tempHappiness;

	public uint m_tempCrimeRate;

	public uint m_finalBuildingCount;

	public byte m_finalHappiness;

	public byte m_finalCrimeRate;
}
