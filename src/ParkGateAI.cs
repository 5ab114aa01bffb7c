/// <summary>
/// The entrance of a park area; a main gate claims the area and sets its type (DistrictManager.CheckParkGates).
/// </summary>
public class ParkGateAI : PlayerBuildingAI
{
	public DistrictPark.ParkType m_parkType;

	public bool m_mainGate;
}
