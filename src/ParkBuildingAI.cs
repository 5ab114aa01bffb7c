/*
 * Ties a park building to the park area it stands in. While the prefab is loaded it adds one to
 * its park type's count. Each building is added to its area's list on creation or load, moved when
 * the area under it changes, and removed before release. Each production step it waives road
 * access inside a park and adds its scaled effects to the area's temporary totals.
 */
using ColossalFramework;
using UnityEngine;

/// <summary>
/// A building inside a park area, reached by the park's paths through its gates. It is counted
/// among its park's buildings and adds its entertainment, attractiveness and visitor places to
/// the park, at the rates of the park's type and level.
/// </summary>
public class ParkBuildingAI : PlayerBuildingAI
{
	public DistrictPark.ParkType m_parkType;

	public int m_entertainmentAccumulation;

	public int m_attractivenessAccumulation;

	private static byte GetArea(byte park)
	{
		// An area whose IsPark is false maps to 0, the same as no area, so every caller treats the
		// building as standing outside a park.
		return Singleton<DistrictManager>.instance.m_parks.m_buffer[park].IsPark ? park : (byte)0;
	}

	/// <summary>
	/// The prefab counts among its park type's building types while it is loaded.
	/// </summary>
	public override void InitializePrefab()
	{
		base.InitializePrefab();
		Singleton<DistrictManager>.instance.m_parkBuildingTypeCount[(int)this.m_parkType] += 1;
	}

	public override void DestroyPrefab()
	{
		Singleton<DistrictManager>.instance.m_parkBuildingTypeCount[(int)this.m_parkType] -= 1;
		base.DestroyPrefab();
	}

	public override void CreateBuilding(ushort buildingID, ref Building data)
	{
		base.CreateBuilding(buildingID, ref data);
		DistrictManager districtManager = Singleton<DistrictManager>.instance;
		byte park = GetArea(districtManager.GetPark(data.m_position));
		// The area's own park type is passed, not this prefab's m_parkType.
		districtManager.AddParkBuilding(park, this.m_info, districtManager.m_parks.m_buffer[park].m_parkType);
	}

	public override void BuildingLoaded(ushort buildingID, ref Building data, uint version)
	{
		base.BuildingLoaded(buildingID, ref data, version);
		DistrictManager districtManager = Singleton<DistrictManager>.instance;
		byte park = GetArea(districtManager.GetPark(data.m_position));
		districtManager.AddParkBuilding(park, this.m_info, districtManager.m_parks.m_buffer[park].m_parkType);
	}

	public override void ReleaseBuilding(ushort buildingID, ref Building data)
	{
		DistrictManager districtManager = Singleton<DistrictManager>.instance;
		byte park = GetArea(districtManager.GetPark(data.m_position));
		// Removal runs before the base release, undoing the addition made at creation or load.
		districtManager.RemoveParkBuilding(park, this.m_info, districtManager.m_parks.m_buffer[park].m_parkType);
		base.ReleaseBuilding(buildingID, ref data);
	}

	public override void ParkAreaChanged(ushort buildingID, ref Building data, byte oldPark, byte newPark)
	{
		DistrictManager districtManager = Singleton<DistrictManager>.instance;
		districtManager.RemoveParkBuilding(oldPark, this.m_info, districtManager.m_parks.m_buffer[oldPark].m_parkType);
		// A new area that is not a park becomes 0 before the building is added to it.
		newPark = GetArea(newPark);
		districtManager.AddParkBuilding(newPark, this.m_info, districtManager.m_parks.m_buffer[newPark].m_parkType);
	}

	/// <summary>
	/// Inside a park the building needs no road: the visitors come in through the park's gates.
	/// </summary>
	public override void CheckRoadAccess(ushort buildingID, ref Building data)
	{
		DistrictManager districtManager = Singleton<DistrictManager>.instance;
		byte park = GetArea(districtManager.GetPark(data.m_position));
		if (park == 0)
		{
			base.CheckRoadAccess(buildingID, ref data);
			return;
		}
		// Road and path problems are both cleared first, so inside a park this check never leaves
		// a road problem. RemoveProblems also drops the severity bits once no problem is left.
		Notification.Problem problems = Notification.RemoveProblems(data.m_problems, Notification.Problem.RoadNotConnected | Notification.Problem.PathNotConnected);
		// A park with neither a main nor a random gate has no entrance, so the path problem is put
		// back.
		if (districtManager.m_parks.m_buffer[park].m_mainGate == 0 && districtManager.m_parks.m_buffer[park].m_randomGate == 0)
		{
			problems = Notification.AddProblems(problems, Notification.Problem.PathNotConnected);
		}
		// Notifications are updated only on a real change, given both the old and the new problem
		// sets.
		if (problems != data.m_problems)
		{
			Singleton<BuildingManager>.instance.UpdateNotifications(buildingID, data.m_problems, problems);
			data.m_problems = problems;
		}
	}

	protected override void ProduceGoods(ushort buildingID, ref Building buildingData, ref Building.Frame frameData, int productionRate, int finalProductionRate, ref Citizen.BehaviourData behaviour, int aliveWorkerCount, int totalWorkerCount, int workPlaceCount, int aliveVisitorCount, int totalVisitorCount, int visitPlaceCount)
	{
		base.ProduceGoods(buildingID, ref buildingData, ref frameData, productionRate, finalProductionRate, ref behaviour, aliveWorkerCount, totalWorkerCount, workPlaceCount, aliveVisitorCount, totalVisitorCount, visitPlaceCount);
		DistrictManager districtManager = Singleton<DistrictManager>.instance;
		byte park = GetArea(districtManager.GetPark(buildingData.m_position));
		if (park == 0)
		{
			return;
		}
		ref DistrictPark area = ref districtManager.m_parks.m_buffer[park];
		int entertainmentFactor;
		int attractivenessFactor;
		int visitorCapacityFactor;
		area.GetEffectFactors(area.m_parkType, out entertainmentFactor, out attractivenessFactor, out visitorCapacityFactor);
		// Each value is scaled in integer steps. 200 entertainment at rate 80 gives 200 * 80 / 100
		// = 160, and a factor of 150 then gives 160 * 150 / 100 = 240.
		area.AddEntertainment(this.m_entertainmentAccumulation * finalProductionRate / 100 * entertainmentFactor / 100, 0f);
		area.AddAttractiveness(this.m_attractivenessAccumulation * finalProductionRate / 100 * attractivenessFactor / 100);
		// Clamped to 65535 so the ushort total, which the gates also add to, does not wrap.
		area.m_tempVisitorCapacity = (ushort)Mathf.Min(65535, area.m_tempVisitorCapacity + visitPlaceCount * finalProductionRate / 100 * visitorCapacityFactor / 100);
	}
}
