/*
 * Holds the service capacity of one district in two halves: the m_temp fields gather during a step
 * and the m_final fields are what readers see. Reset clears the temp sums, Add folds another
 * instance's temp sums in, and Update copies each temp field to its final twin. Each step
 * therefore runs Reset, then Add once for each contributor, then Update. Serialize and Deserialize
 * carry both halves, so a loaded save keeps the gathering in progress.
 */
using ColossalFramework.IO;

/// <summary>
/// What the service buildings of a district provide: each adds its electricity and water capacity,
/// jail capacity and prisoners (plus criminals waiting for a cell), school seats per level and
/// library capacity during a step, and Update turns the sums into the final values.
/// </summary>
public struct DistrictProductionData
{
	/// <summary>
	/// Only the temp fields of data are added, and its final fields are ignored. For example,
	/// starting from zero, Adds of 100 and 250 electricity capacity leave m_tempElectricityCapacity
	/// at 350.
	/// </summary>
	public void Add(ref DistrictProductionData data)
	{
		this.m_tempElectricityCapacity += data.m_tempElectricityCapacity;
		this.m_tempWaterCapacity += data.m_tempWaterCapacity;
		this.m_tempCriminalCapacity += data.m_tempCriminalCapacity;
		this.m_tempCriminalAmount += data.m_tempCriminalAmount;
		this.m_tempCriminalExtra += data.m_tempCriminalExtra;
		this.m_tempEducation1Capacity += data.m_tempEducation1Capacity;
		this.m_tempEducation2Capacity += data.m_tempEducation2Capacity;
		this.m_tempEducation3Capacity += data.m_tempEducation3Capacity;
		this.m_tempLibraryCapacity += data.m_tempLibraryCapacity;
	}

	/// <summary>
	/// Each final field takes its temp twin as it stands, with no averaging or limit, so the 350
	/// above becomes m_finalElectricityCapacity.
	/// </summary>
	public void Update()
	{
		this.m_finalElectricityCapacity = this.m_tempElectricityCapacity;
		this.m_finalWaterCapacity = this.m_tempWaterCapacity;
		this.m_finalCriminalCapacity = this.m_tempCriminalCapacity;
		this.m_finalCriminalAmount = this.m_tempCriminalAmount;
		this.m_finalCriminalExtra = this.m_tempCriminalExtra;
		this.m_finalEducation1Capacity = this.m_tempEducation1Capacity;
		this.m_finalEducation2Capacity = this.m_tempEducation2Capacity;
		this.m_finalEducation3Capacity = this.m_tempEducation3Capacity;
		this.m_finalLibraryCapacity = this.m_tempLibraryCapacity;
	}

	/// <summary>
	/// Only the temp fields are cleared, so the final values stay readable until the next Update
	/// replaces them.
	/// </summary>
	public void Reset()
	{
		this.m_tempElectricityCapacity = 0u;
		this.m_tempWaterCapacity = 0u;
		this.m_tempCriminalCapacity = 0u;
		this.m_tempCriminalAmount = 0u;
		this.m_tempCriminalExtra = 0u;
		this.m_tempEducation1Capacity = 0u;
		this.m_tempEducation2Capacity = 0u;
		this.m_tempEducation3Capacity = 0u;
		this.m_tempLibraryCapacity = 0u;
	}

	/// <summary>
	/// Writes the nine temp values and then the nine final values, each with WriteUInt32.
	/// Deserialize reads them in this same order, so a field added to one must be added to the
	/// other at the same place.
	/// </summary>
	public void Serialize(DataSerializer s)
	{
		s.WriteUInt32(this.m_tempElectricityCapacity);
		s.WriteUInt32(this.m_tempWaterCapacity);
		s.WriteUInt32(this.m_tempCriminalCapacity);
		s.WriteUInt32(this.m_tempCriminalAmount);
		s.WriteUInt32(this.m_tempCriminalExtra);
		s.WriteUInt32(this.m_tempEducation1Capacity);
		s.WriteUInt32(this.m_tempEducation2Capacity);
		s.WriteUInt32(this.m_tempEducation3Capacity);
		s.WriteUInt32(this.m_tempLibraryCapacity);
		s.WriteUInt32(this.m_finalElectricityCapacity);
		s.WriteUInt32(this.m_finalWaterCapacity);
		s.WriteUInt32(this.m_finalCriminalCapacity);
		s.WriteUInt32(this.m_finalCriminalAmount);
		s.WriteUInt32(this.m_finalCriminalExtra);
		s.WriteUInt32(this.m_finalEducation1Capacity);
		s.WriteUInt32(this.m_finalEducation2Capacity);
		s.WriteUInt32(this.m_finalEducation3Capacity);
		s.WriteUInt32(this.m_finalLibraryCapacity);
	}

	public void Deserialize(DataSerializer s)
	{
		this.m_tempElectricityCapacity = s.ReadUInt32();
		this.m_tempWaterCapacity = s.ReadUInt32();
		this.m_tempCriminalCapacity = s.ReadUInt32();
		this.m_tempCriminalAmount = s.ReadUInt32();
		this.m_tempCriminalExtra = s.ReadUInt32();
		this.m_tempEducation1Capacity = s.ReadUInt32();
		this.m_tempEducation2Capacity = s.ReadUInt32();
		this.m_tempEducation3Capacity = s.ReadUInt32();
		this.m_tempLibraryCapacity = s.ReadUInt32();
		this.m_finalElectricityCapacity = s.ReadUInt32();
		this.m_finalWaterCapacity = s.ReadUInt32();
		this.m_finalCriminalCapacity = s.ReadUInt32();
		this.m_finalCriminalAmount = s.ReadUInt32();
		this.m_finalCriminalExtra = s.ReadUInt32();
		this.m_finalEducation1Capacity = s.ReadUInt32();
		this.m_finalEducation2Capacity = s.ReadUInt32();
		this.m_finalEducation3Capacity = s.ReadUInt32();
		this.m_finalLibraryCapacity = s.ReadUInt32();
	}

	public uint m_tempElectricityCapacity;

	public uint m_tempWaterCapacity;

	public uint m_tempCriminalCapacity;

	public uint m_tempCriminalAmount;

	public uint m_tempCriminalExtra;

	public uint m_tempEducation1Capacity;

	public uint m_tempEducation2Capacity;

	public uint m_tempEducation3Capacity;

	public uint m_tempLibraryCapacity;

	public uint m_finalElectricityCapacity;

	public uint m_finalWaterCapacity;

	public uint m_finalCriminalCapacity;

	public uint m_finalCriminalAmount;

	public uint m_finalCriminalExtra;

	public uint m_finalEducation1Capacity;

	public uint m_finalEducation2Capacity;

	public uint m_finalEducation3Capacity;

	public uint m_finalLibraryCapacity;
}
