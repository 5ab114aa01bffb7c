/// <summary>
/// A police station: its cars reach the roads within m_policeDepartmentRadius, less at a lower
/// budget, while it is active.
/// </summary>
public class PoliceStationAI : PlayerBuildingAI
{
	public float m_policeDepartmentRadius = 200f;

	public override float GetCurrentRange(ushort buildingID, ref Building data)
	{
		if ((data.m_flags & Building.Flags.Active) == Building.Flags.None)
		{
			return 0f;
		}
		return this.m_policeDepartmentRadius * (float)data.m_productionRate * 0.01f;
	}
}
