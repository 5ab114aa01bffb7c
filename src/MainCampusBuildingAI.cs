/// <summary>
/// The administration building of a campus area; it claims the area and sets its campus type.
/// </summary>
public class MainCampusBuildingAI : PlayerBuildingAI
{
	public DistrictPark.ParkType m_campusType;
}
