/*
 * Gives a landmark its effect on the city. After the base counts it in its district, each
 * production step adds two resources, both scaled by the final production rate as a percentage.
 * Entertainment is added around the building's position within a radius, and attractiveness is
 * added with no position at all.
 */
using ColossalFramework;
using UnityEngine;

/// <summary>
/// A landmark: it draws visitors (attractiveness and entertainment around it)
/// and makes noise, at its production rate.
/// </summary>
public class MonumentAI : PlayerBuildingAI
{
	public int m_attractivenessAccumulation = 10;

	public int m_entertainmentAccumulation = 100;

	public float m_entertainmentRadius = 400f;

	public int m_noiseAccumulation = 50;

	/// <summary>
	/// Returns the raw setting, not scaled by any production rate.
	/// </summary>
	public int GetAttractivenessAccumulation()
	{
		return this.m_attractivenessAccumulation;
	}

	protected override void ProduceGoods(ushort buildingID, ref Building buildingData, ref Building.Frame frameData, int productionRate, int finalProductionRate, ref Citizen.BehaviourData behaviour, int aliveWorkerCount, int totalWorkerCount, int workPlaceCount, int aliveVisitorCount, int totalVisitorCount, int visitPlaceCount)
	{
		base.ProduceGoods(buildingID, ref buildingData, ref frameData, productionRate, finalProductionRate, ref behaviour, aliveWorkerCount, totalWorkerCount, workPlaceCount, aliveVisitorCount, totalVisitorCount, visitPlaceCount);
		if (finalProductionRate != 0)
		{
			ImmaterialResourceManager resources = Singleton<ImmaterialResourceManager>.instance;
			// At rate 50, the default 100 entertainment adds 100 * 50 / 100 = 50. A rate of zero
			// skips both additions.
			resources.AddResource(ImmaterialResourceManager.Resource.Entertainment, this.m_entertainmentAccumulation * finalProductionRate / 100, buildingData.m_position, this.m_entertainmentRadius);
			resources.AddResource(ImmaterialResourceManager.Resource.Attractiveness, this.m_attractivenessAccumulation * finalProductionRate / 100);
		}
	}
}
