/// <summary>
/// A fire station: its engines reach the roads within m_fireDepartmentRadius, less at a lower
/// budget, while it is active.
/// </summary>
public class FireStationAI : PlayerBuildingAI
{
	public float m_fireDepartmentRadius = 200f;

	public override float GetCurrentRange(ushort buildingID, ref Building data)
	{
		if ((data.m_flags & Building.Flags.Active) == Building.Flags.None)
		{
			return 0f;
		}
		return this.m_fireDepartmentRadius * (float)data.m_productionRate * 0.01f;
	}
}
