/*
 * Keeps three consumption sums as paired temp and final fields. Add and Reset touch only the temp
 * ones, so the final values stay readable and unchanged between Update calls.
 */
using ColossalFramework.IO;

/// <summary>
/// What the buildings of one kind in a district ask for: each adds its electricity, water and
/// sewage consumption during a step, and Update turns the sums into the final values.
/// </summary>
public struct DistrictConsumptionData
{
	public void Add(ref DistrictConsumptionData data)
	{
		// These are plain uint sums, which wrap on overflow in an unchecked context.
		this.m_tempElectricityConsumption += data.m_tempElectricityConsumption;
		this.m_tempWaterConsumption += data.m_tempWaterConsumption;
		this.m_tempSewageAccumulation += data.m_tempSewageAccumulation;
	}

	public void Update()
	{
		this.m_finalElectricityConsumption = this.m_tempElectricityConsumption;
		this.m_finalWaterConsumption = this.m_tempWaterConsumption;
		this.m_finalSewageAccumulation = this.m_tempSewageAccumulation;
	}

	public void Reset()
	{
		// The final values are left alone, so Reset, then Add calls, then Update replaces them in
		// one go.
		this.m_tempElectricityConsumption = 0u;
		this.m_tempWaterConsumption = 0u;
		this.m_tempSewageAccumulation = 0u;
	}

	public void Serialize(DataSerializer s)
	{
		// Six 32-bit values are written, temp before final. Deserialize reads them back in exactly
		// this order, so a change to one needs the same change to the other.
		s.WriteUInt32(this.m_tempElectricityConsumption);
		s.WriteUInt32(this.m_tempWaterConsumption);
		s.WriteUInt32(this.m_tempSewageAccumulation);
		s.WriteUInt32(this.m_finalElectricityConsumption);
		s.WriteUInt32(this.m_finalWaterConsumption);
		s.WriteUInt32(this.m_finalSewageAccumulation);
	}

	public void Deserialize(DataSerializer s)
	{
		this.m_tempElectricityConsumption = s.ReadUInt32();
		this.m_tempWaterConsumption = s.ReadUInt32();
		this.m_tempSewageAccumulation = s.ReadUInt32();
		this.m_finalElectricityConsumption = s.ReadUInt32();
		this.m_finalWaterConsumption = s.ReadUInt32();
		this.m_finalSewageAccumulation = s.ReadUInt32();
	}

	public uint m_tempElectricityConsumption;

	public uint m_tempWaterConsumption;

	public uint m_tempSewageAccumulation;

	public uint m_finalElectricityConsumption;

	public uint m_finalWaterConsumption;

	public uint m_finalSewageAccumulation;
}
