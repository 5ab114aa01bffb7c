/*
 * Keeps a district's electricity, heating, water and sewage usage for each period. Add sums
 * another instance's temp values into this one, Update copies the temp totals into the final
 * fields, and Reset zeroes the temp fields. Update has to run before Reset, or the final fields
 * receive zeros.
 */
using System.Runtime.CompilerServices;
using ColossalFramework;
using ColossalFramework.IO;

public struct DistrictUsageData
{
	public void Add(ref DistrictUsageData data)
	{
		this.m_tempElectricityUsage += data.m_tempElectricityUsage;
		this.m_tempHeatingUsage += data.m_tempHeatingUsage;
		this.m_tempWaterUsage += data.m_tempWaterUsage;
		this.m_tempSewageUsage += data.m_tempSewageUsage;
	}

	public void Update()
	{
		// The values are copied, not averaged, so the final fields hold exactly the totals of the
		// last completed period until the next Update.
		this.m_finalElectricityUsage = this.m_tempElectricityUsage;
		this.m_finalHeatingUsage = this.m_tempHeatingUsage;
		this.m_finalWaterUsage = this.m_tempWaterUsage;
		this.m_finalSewageUsage = this.m_tempSewageUsage;
	}

	public void Reset()
	{
		this.m_tempElectricityUsage = 0u;
		this.m_tempHeatingUsage = 0u;
		this.m_tempWaterUsage = 0u;
		this.m_tempSewageUsage = 0u;
	}

	/// <summary>
	/// Writes all eight fields as 24-bit values, the four temp fields and then the four final
	/// fields. Deserialize reads them back in exactly this order.
	/// </summary>
	public void Serialize(DataSerializer s)
	{
		s.WriteUInt24(this.m_tempElectricityUsage);
		s.WriteUInt24(this.m_tempHeatingUsage);
		s.WriteUInt24(this.m_tempWaterUsage);
		s.WriteUInt24(this.m_tempSewageUsage);
		s.WriteUInt24(this.m_finalElectricityUsage);
		s.WriteUInt24(this.m_finalHeatingUsage);
		s.WriteUInt24(this.m_finalWaterUsage);
		s.WriteUInt24(this.m_finalSewageUsage);
	}

	public void Deserialize(DataSerializer s)
	{
		this.m_tempElectricityUsage = s.ReadUInt24();
		this.m_tempHeatingUsage = s.ReadUInt24();
		this.m_tempWaterUsage = s.ReadUInt24();
		this.m_tempSewageUsage = s.ReadUInt24();
		this.m_finalElectricityUsage = s.ReadUInt24();
		this.m_finalHeatingUsage = s.ReadUInt24();
		this.m_finalWaterUsage = s.ReadUInt24();
		this.m_finalSewageUsage = s.ReadUInt24();
	}

	public uint m_tempElectricityUsage;

	public uint m_tempHeatingUsage;

	public uint m_tempWaterUsage;

	public uint m_tempSewageUsage;

	public uint m_finalElectricityUsage;

	public uint m_finalHeatingUsage;

	public uint m_finalWaterUsage;

	public uint m_finalSewageUsage;
}
