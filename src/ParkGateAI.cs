using ColossalFramework;
using UnityEngine;

/// <summary>
/// The entrance of a park area; a main gate claims the area and sets its type (DistrictManager.CheckParkGates).
/// Each step it counts itself, its visitor places and the visitors at it into its park.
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
		// The citizens at the gate are the park's visitors of this step, residents or tourists.
		CitizenManager citizenManager = Singleton<CitizenManager>.instance;
		for (uint unit = buildingData.m_citizenUnits; unit != 0u; unit = citizenManager.m_units.m_buffer[unit].m_nextUnit)
		{
			for (int i = 0; i < 5 && (citizenManager.m_units.m_buffer[unit].m_flags & CitizenUnit.Flags.Visit) != CitizenUnit.Flags.None; i++)
			{
				ref Citizen citizen = ref citizenManager.m_citizens.m_buffer[citizenManager.m_units.m_buffer[unit].GetCitizen(i)];
				if (citizen.m_flags != Citizen.Flags.None && !citizen.Dead && citizen.GetBuildingByLocation() == buildingID)
				{
					if ((citizen.m_flags & Citizen.Flags.Tourist) != Citizen.Flags.None)
					{
						area.m_tempTouristCount = (ushort)Mathf.Min(65535, area.m_tempTouristCount + 1);
					}
					else
					{
						area.m_tempResidentCount = (ushort)Mathf.Min(65535, area.m_tempResidentCount + 1);
					}
				}
			}
		}
	}
}
