using ColossalFramework;
using UnityEngine;

/// <summary>
/// The entrance of a park area; a main gate claims the area and sets its type (DistrictManager.CheckParkGates).
/// Each step it counts itself and its visitor places into its park; its visitors are counted as
/// they arrive (HumanAI.ArriveAtTarget).
/// </summary>
public class ParkGateAI : PlayerBuildingAI
{
	public DistrictPark.ParkType m_parkType;

	public bool m_mainGate;

	public override void CreateBuilding(ushort buildingID, ref Building data)
	{
		base.CreateBuilding(buildingID, ref data);
		// The building joins its service's list after this call, so the gates are checked when
		// the next simulation step begins.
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
		if (park == 0 || !districtManager.m_parks.m_buffer[park].IsPark)
		{
			return;
		}
		ref DistrictPark area = ref districtManager.m_parks.m_buffer[park];
		int entertainmentFactor;
		int attractivenessFactor;
		int visitorCapacityFactor;
		area.GetEffectFactors(area.m_parkType, out entertainmentFactor, out attractivenessFactor, out visitorCapacityFactor);
		int capacity = visitPlaceCount * finalProductionRate / 100 * visitorCapacityFactor / 100;
		area.m_tempGateCount = (byte)Mathf.Min(255, area.m_tempGateCount + 1);
		area.m_tempVisitorCapacity = (ushort)Mathf.Min(65535, area.m_tempVisitorCapacity + capacity);
		if (area.m_mainGate == buildingID)
		{
			area.m_tempMainCapacity = (ushort)Mathf.Min(65535, area.m_tempMainCapacity + capacity);
		}
	}
}
