/*
 * Tracks the imports and exports of one district in five materials. Add folds another instance's
 * temp sums in, Update copies each temp value to its final twin, and Reset clears only the temp
 * values, so the finals stay readable between steps. Serialize writes the five temp values and
 * then the five final values.
 */
using ColossalFramework.IO;

/// <summary>
/// Goods and raw materials that a district imports or exports: each transfer adds its amount during
/// a step, and Update turns the sums into the final values.
/// </summary>
public struct DistrictResourceData
{
	/// <summary>
	/// For example, Adds of 40 and 60 goods into a reset instance leave m_tempGoods at 100, which
	/// Update turns into m_finalGoods. The final fields of data are not read.
	/// </summary>
	public void Add(ref DistrictResourceData data)
	{
		this.m_tempGoods += data.m_tempGoods;
		this.m_tempAgricultural += data.m_tempAgricultural;
		this.m_tempForestry += data.m_tempForestry;
		this.m_tempOil += data.m_tempOil;
		this.m_tempOre += data.m_tempOre;
	}

	public void Update()
	{
		this.m_finalGoods = this.m_tempGoods;
		this.m_finalAgricultural = this.m_tempAgricultural;
		this.m_finalForestry = this.m_tempForestry;
		this.m_finalOil = this.m_tempOil;
		this.m_finalOre = this.m_tempOre;
	}

	public void Reset()
	{
		this.m_tempGoods = 0u;
		this.m_tempAgricultural = 0u;
		this.m_tempForestry = 0u;
		this.m_tempOil = 0u;
		this.m_tempOre = 0u;
	}

	public void Serialize(DataSerializer s)
	{
		s.WriteUInt32(this.m_tempGoods);
		s.WriteUInt32(this.m_tempAgricultural);
		s.WriteUInt32(this.m_tempForestry);
		s.WriteUInt32(this.m_tempOil);
		s.WriteUInt32(this.m_tempOre);
		s.WriteUInt32(this.m_finalGoods);
		s.WriteUInt32(this.m_finalAgricultural);
		s.WriteUInt32(this.m_finalForestry);
		s.WriteUInt32(this.m_finalOil);
		s.WriteUInt32(this.m_finalOre);
	}

	/// <summary>
	/// Reads in the same order Serialize writes, temp values first. Swapping two lines here would
	/// load each value into the wrong field.
	/// </summary>
	public void Deserialize(DataSerializer s)
	{
		this.m_tempGoods = s.ReadUInt32();
		this.m_tempAgricultural = s.ReadUInt32();
		this.m_tempForestry = s.ReadUInt32();
		this.m_tempOil = s.ReadUInt32();
		this.m_tempOre = s.ReadUInt32();
		this.m_finalGoods = s.ReadUInt32();
		this.m_finalAgricultural = s.ReadUInt32();
		this.m_finalForestry = s.ReadUInt32();
		this.m_finalOil = s.ReadUInt32();
		this.m_finalOre = s.ReadUInt32();
	}

	public uint m_tempGoods;

	public uint m_tempAgricultural;

	public uint m_tempForestry;

	public uint m_tempOil;

	public uint m_tempOre;

	public uint m_finalGoods;

	public uint m_finalAgricultural;

	public uint m_finalForestry;

	public uint m_finalOil;

	public uint m_finalOre;
}
