/// <summary>
/// The main building of an industry area; it claims the area and sets its industry type.
/// </summary>
public class MainIndustryBuildingAI : PlayerBuildingAI
{
	public DistrictPark.ParkType m_industryType;
}
