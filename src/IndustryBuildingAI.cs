/// <summary>
/// A building of an industry area; it must stand in an area of its industry type.
/// </summary>
public class IndustryBuildingAI : PlayerBuildingAI
{
	public DistrictPark.ParkType m_industryType;
}
