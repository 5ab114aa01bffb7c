using ColossalFramework;
using UnityEngine;

/// <summary>
/// A unique landmark: one a city, it draws visitors (attractiveness and entertainment around it)
/// and makes noise, at its production rate.
/// </summary>
public class MonumentAI : PlayerBuildingAI
{
	public int m_attractivenessAccumulation = 10;

	public int m_entertainmentAccumulation = 100;

	public float m_entertainmentRadius = 400f;

	public int m_noiseAccumulation = 50;

	public int GetAttractivenessAccumulation()
	{
		return this.m_attractivenessAccumulation;
	}

	public override void GetImmaterialResourceRadius(ushort buildingID, ref Building data, out ImmaterialResourceManager.Resource resource1, out float radius1, out ImmaterialResourceManager.Resource resource2, out float radius2)
	{
		resource1 = ImmaterialResourceManager.Resource.Entertainment;
		radius1 = this.m_entertainmentRadius;
		resource2 = ImmaterialResourceManager.Resource.None;
		radius2 = 0f;
	}

	/// <summary>
	/// Only one of each monument can stand in the city.
	/// </summary>
	public override bool CanBeBuilt()
	{
		BuildingManager buildingManager = Singleton<BuildingManager>.instance;
		FastList<ushort> buildings = buildingManager.GetServiceBuildings(this.m_info.m_class.m_service);
		for (int i = 0; i < buildings.m_size; i++)
		{
			if (buildingManager.m_buildings.m_buffer[(int)buildings.m_buffer[i]].Info == this.m_info)
			{
				return false;
			}
		}
		return true;
	}

	protected override void ProduceGoods(ushort buildingID, ref Building buildingData, ref Building.Frame frameData, int productionRate, int finalProductionRate, ref Citizen.BehaviourData behaviour, int aliveWorkerCount, int totalWorkerCount, int workPlaceCount, int aliveVisitorCount, int totalVisitorCount, int visitPlaceCount)
	{
		base.ProduceGoods(buildingID, ref buildingData, ref frameData, productionRate, finalProductionRate, ref behaviour, aliveWorkerCount, totalWorkerCount, workPlaceCount, aliveVisitorCount, totalVisitorCount, visitPlaceCount);
		if (finalProductionRate != 0)
		{
			ImmaterialResourceManager resources = Singleton<ImmaterialResourceManager>.instance;
			resources.AddResource(ImmaterialResourceManager.Resource.Entertainment, this.m_entertainmentAccumulation * finalProductionRate / 100, buildingData.m_position, this.m_entertainmentRadius);
			resources.AddResource(ImmaterialResourceManager.Resource.Attractiveness, this.m_attractivenessAccumulation * finalProductionRate / 100);
		}
	}
}
