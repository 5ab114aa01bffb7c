using ColossalFramework;

/// <summary>
/// A building of an industry area; it must stand in an area of its industry type. There it
/// counts its workers and what it makes, at the area's processing rate, into the area.
/// </summary>
public class IndustryBuildingAI : PlayerBuildingAI
{
	public DistrictPark.ParkType m_industryType;

	public TransferManager.TransferReason m_outputResource = TransferManager.TransferReason.None;

	/// <summary>
	/// What it makes in a step at full rate.
	/// </summary>
	public int m_outputRate;

	public override void CreateBuilding(ushort buildingID, ref Building data)
	{
		base.CreateBuilding(buildingID, ref data);
		Singleton<SimulationManager>.instance.AddAction(Singleton<DistrictManager>.instance.CheckParkGates);
	}

	protected override void ProduceGoods(ushort buildingID, ref Building buildingData, ref Building.Frame frameData, int productionRate, int finalProductionRate, ref Citizen.BehaviourData behaviour, int aliveWorkerCount, int totalWorkerCount, int workPlaceCount, int aliveVisitorCount, int totalVisitorCount, int visitPlaceCount)
	{
		base.ProduceGoods(buildingID, ref buildingData, ref frameData, productionRate, finalProductionRate, ref behaviour, aliveWorkerCount, totalWorkerCount, workPlaceCount, aliveVisitorCount, totalVisitorCount, visitPlaceCount);
		DistrictManager districtManager = Singleton<DistrictManager>.instance;
		byte park = districtManager.GetPark(buildingData.m_position);
		ref DistrictPark area = ref districtManager.m_parks.m_buffer[park];
		if (park == 0 || !area.IsIndustry || (this.m_industryType != DistrictPark.ParkType.Industry && this.m_industryType != area.m_parkType))
		{
			return;
		}
		area.AddWorkers(aliveWorkerCount);
		int processingFactor;
		int pollutionFactor;
		area.GetProductionFactors(out processingFactor, out pollutionFactor);
		int amount = this.m_outputRate * finalProductionRate / 100 * processingFactor / 100;
		if (amount != 0)
		{
			area.AddProductionAmount(this.m_outputResource, amount);
		}
	}
}
