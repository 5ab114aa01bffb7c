/*
 * Runs the administrative building of an industry area. Creating or releasing one queues
 * DistrictManager.CheckParkGates as a simulation action instead of calling it at once. On each
 * production step the base first counts the building in its district. Then, if this building is
 * the area's main gate, its alive workers are added to the area's worker count.
 */
using ColossalFramework;

/// <summary>
/// The main building of an industry area; it claims the area and sets its industry type, and
/// counts its workers into the area it runs.
/// </summary>
public class MainIndustryBuildingAI : PlayerBuildingAI
{
	public DistrictPark.ParkType m_industryType;

	public override void CreateBuilding(ushort buildingID, ref Building data)
	{
		base.CreateBuilding(buildingID, ref data);
		Singleton<SimulationManager>.instance.AddAction(Singleton<DistrictManager>.instance.CheckParkGates);
	}

	public override void ReleaseBuilding(ushort buildingID, ref Building data)
	{
		base.ReleaseBuilding(buildingID, ref data);
		Singleton<SimulationManager>.instance.AddAction(Singleton<DistrictManager>.instance.CheckParkGates);
	}

	protected override void ProduceGoods(ushort buildingID, ref Building buildingData, ref Building.Frame frameData, int productionRate, int finalProductionRate, ref Citizen.BehaviourData behaviour, int aliveWorkerCount, int totalWorkerCount, int workPlaceCount, int aliveVisitorCount, int totalVisitorCount, int visitPlaceCount)
	{
		base.ProduceGoods(buildingID, ref buildingData, ref frameData, productionRate, finalProductionRate, ref behaviour, aliveWorkerCount, totalWorkerCount, workPlaceCount, aliveVisitorCount, totalVisitorCount, visitPlaceCount);
		DistrictManager districtManager = Singleton<DistrictManager>.instance;
		byte park = districtManager.GetPark(buildingData.m_position);
		// Only the main gate reports, so any other building of this kind in the same area adds no
		// workers.
		if (districtManager.m_parks.m_buffer[park].m_mainGate == buildingID)
		{
			districtManager.m_parks.m_buffer[park].AddWorkers(aliveWorkerCount);
		}
	}
}
