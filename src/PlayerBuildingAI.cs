/*
 * Runs the simulation step shared by player-built buildings. SimulationStep counts the citizens
 * working and visiting. If the building is complete and standing, it scales the budget rate by the
 * services actually received and charges the consumption to its district. It then hands the
 * resulting rate to the virtual ProduceGoods, which subclasses extend, and charges a sixteenth of
 * the weekly upkeep. The Active flag is switched whenever the rate crosses zero, and frame data
 * read at the start is written back at the end.
 */
using System;
using ColossalFramework;
using UnityEngine;

/// <summary>
/// A building the player places and pays for. Each step it takes its services, pays its upkeep,
/// adds itself to its district and turns on or off with what it gets.
/// </summary>
public class PlayerBuildingAI : CommonBuildingAI
{
	// Costs in the city's money units; the economy counts cents, a hundred to the unit.
	public int m_constructionCost = 1000;

	public int m_maintenanceCost = 100;

	public int m_electricityConsumption;

	public int m_waterConsumption;

	public int m_sewageAccumulation;

	public int m_garbageAccumulation;

	public int m_workPlaceCount;

	public int m_visitPlaceCount;

	public EventManager.EventType m_supportEvents;

	public override void GetUnitCounts(out int workCount, out int visitCount, out int studentCount)
	{
		// Places are grouped into citizen units of five, rounded up. For example, 12 work places
		// give (12 + 4) / 5 = 3 units, and SimulationStep then passes 3 * 5 = 15 places to
		// ProduceGoods.
		workCount = (this.m_workPlaceCount + 4) / 5;
		visitCount = (this.m_visitPlaceCount + 4) / 5;
		studentCount = 0;
	}

	public override int GetConstructionCost()
	{
		return this.m_constructionCost * 100;
	}

	public override int GetMaintenanceCost()
	{
		return this.m_maintenanceCost * 100;
	}

	/// <summary>
	/// The weekly upkeep at the building's budget (production rate); a collapsed building costs nothing.
	/// </summary>
	public int GetFinalAdjustedMaintenanceCost(ushort buildingID, ref Building data)
	{
		if ((data.m_flags & Building.Flags.Collapsed) != Building.Flags.None)
		{
			return 0;
		}
		// At a maintenance of 100 (10000 cents) and a budget rate of 50, this gives 10000 * 50 /
		// 100 = 5000.
		return this.GetMaintenanceCost() * (int)data.m_productionRate / 100;
	}

	public override int GetResourceRate(ushort buildingID, ref Building data, EconomyManager.Resource resource)
	{
		if (resource == EconomyManager.Resource.Maintenance)
		{
			return this.GetFinalAdjustedMaintenanceCost(buildingID, ref data);
		}
		return base.GetResourceRate(buildingID, ref data, resource);
	}

	public override bool SupportEvents(EventManager.EventType types, EventManager.EventGroup groups)
	{
		// Only the type bits are compared, and the groups argument is ignored. Any shared type bit
		// is enough.
		return (this.m_supportEvents & types) != EventManager.EventType.None;
	}

	public override bool RequireRoadAccess()
	{
		return true;
	}

	public override void ReleaseBuilding(ushort buildingID, ref Building data)
	{
		// This ensures the deactivation hook also runs for a building released while active, as it
		// would when its rate dropped to zero.
		if ((data.m_flags & Building.Flags.Active) != Building.Flags.None)
		{
			data.m_flags &= ~Building.Flags.Active;
			this.ManualDeactivation(buildingID, ref data);
		}
		base.ReleaseBuilding(buildingID, ref data);
	}

	/// <summary>
	/// Counts the citizens of the building's units of one kind: total, those present and alive,
	/// and the dead into the behaviour.
	/// </summary>
	protected void CountCitizens(ushort buildingID, ref Building data, CitizenUnit.Flags flag, ref Citizen.BehaviourData behaviour, out int aliveCount, out int totalCount)
	{
		CitizenManager citizenManager = Singleton<CitizenManager>.instance;
		aliveCount = 0;
		totalCount = 0;
		// Walks the building's linked list of citizen units, checking five slots in each unit of
		// the requested kind.
		uint unit = data.m_citizenUnits;
		int count = 0;
		while (unit != 0u)
		{
			if ((citizenManager.m_units.m_buffer[unit].m_flags & flag) != CitizenUnit.Flags.None)
			{
				for (int i = 0; i < 5; i++)
				{
					uint citizen = citizenManager.m_units.m_buffer[unit].GetCitizen(i);
					if (citizen != 0u)
					{
						totalCount++;
						// Dead citizens count toward the total and the behaviour but never as
						// alive. A living citizen counts as alive only while located at this
						// building.
						if (citizenManager.m_citizens.m_buffer[citizen].Dead)
						{
							behaviour.m_deadCount++;
						}
						else if (citizenManager.m_citizens.m_buffer[citizen].GetBuildingByLocation() == buildingID)
						{
							aliveCount++;
						}
					}
				}
			}
			unit = citizenManager.m_units.m_buffer[unit].m_nextUnit;
			// A list longer than this bound is treated as invalid. The error is logged and the
			// walk stops, keeping the counts gathered so far.
			if (++count > 524288)
			{
				CODebugBase<LogChannel>.Error(LogChannel.Core, "Invalid list detected!\n" + Environment.StackTrace);
				break;
			}
		}
	}

	public override void SimulationStep(ushort buildingID, ref Building buildingData)
	{
		base.SimulationStep(buildingID, ref buildingData);
		Building.Frame frameData = buildingData.GetLastFrameData();
		DistrictManager districtManager = Singleton<DistrictManager>.instance;
		byte district = districtManager.GetDistrict(buildingData.m_position);
		DistrictPolicies.Services policies = districtManager.m_districts.m_buffer[(int)district].m_servicePolicies;
		Citizen.BehaviourData behaviour = default(Citizen.BehaviourData);
		int aliveWorkerCount;
		int totalWorkerCount;
		int aliveVisitorCount;
		int totalVisitorCount;
		this.CountCitizens(buildingID, ref buildingData, CitizenUnit.Flags.Work, ref behaviour, out aliveWorkerCount, out totalWorkerCount);
		this.CountCitizens(buildingID, ref buildingData, CitizenUnit.Flags.Visit, ref behaviour, out aliveVisitorCount, out totalVisitorCount);
		int workUnits;
		int visitUnits;
		int studentUnits;
		this.GetUnitCounts(out workUnits, out visitUnits, out studentUnits);
		int productionRate = 0;
		// True only for a completed building that has not collapsed. Otherwise productionRate
		// stays 0, no consumption is charged, ProduceGoods gets a zero rate and the building turns
		// inactive.
		if ((buildingData.m_flags & (Building.Flags.Completed | Building.Flags.Collapsed)) == Building.Flags.Completed)
		{
			productionRate = (int)buildingData.m_productionRate;
			int electricity = this.m_electricityConsumption * productionRate / 100;
			int heating = electricity;
			int water = this.m_waterConsumption * productionRate / 100;
			int sewage = this.m_sewageAccumulation * productionRate / 100;
			int garbage = this.m_garbageAccumulation * productionRate / 100;
			int mail = 0;
			if (productionRate != 0)
			{
				// The common-consumption result is used as a percentage of the rate, so a budget
				// rate of 100 with a result of 60 becomes 60. The demands passed by reference can
				// be changed by that call before they are charged to the district below.
				productionRate = productionRate * this.HandleCommonConsumption(buildingID, ref buildingData, ref frameData, ref electricity, ref heating, ref water, ref sewage, ref garbage, ref mail, 0, policies) / 100;
			}
			districtManager.m_districts.m_buffer[(int)district].m_playerConsumption.m_tempElectricityConsumption += (uint)electricity;
			districtManager.m_districts.m_buffer[(int)district].m_playerConsumption.m_tempWaterConsumption += (uint)water;
			districtManager.m_districts.m_buffer[(int)district].m_playerConsumption.m_tempSewageAccumulation += (uint)sewage;
			int citizenCount = aliveWorkerCount + aliveVisitorCount;
			// The crime argument is a tenth of the citizens present, so 30 workers and visitors
			// give 3.
			this.HandleCrime(buildingID, ref buildingData, citizenCount / 10, citizenCount);
			this.HandleDead(buildingID, ref buildingData, ref behaviour, totalWorkerCount + totalVisitorCount);
		}
		// The same rate is passed as both production rates. The place counts are the unit counts
		// times five.
		this.ProduceGoods(buildingID, ref buildingData, ref frameData, productionRate, productionRate, ref behaviour, aliveWorkerCount, totalWorkerCount, workUnits * 5, aliveVisitorCount, totalVisitorCount, visitUnits * 5);
		// The upkeep is weekly; a building is stepped 16 times a week.
		int maintenance = this.GetFinalAdjustedMaintenanceCost(buildingID, ref buildingData) / 16;
		if (maintenance != 0)
		{
			Singleton<EconomyManager>.instance.FetchResource(EconomyManager.Resource.Maintenance, maintenance, this.m_info.m_class);
		}
		// Hooks, colors and coverage are refreshed only when the nonzero state of the final rate
		// differs from the Active flag.
		bool active = productionRate != 0;
		if (active != ((buildingData.m_flags & Building.Flags.Active) != Building.Flags.None))
		{
			if (active)
			{
				buildingData.m_flags |= Building.Flags.Active;
				this.ManualActivation(buildingID, ref buildingData);
			}
			else
			{
				buildingData.m_flags &= ~Building.Flags.Active;
				this.ManualDeactivation(buildingID, ref buildingData);
			}
			Singleton<BuildingManager>.instance.UpdateBuildingColors(buildingID);
			Singleton<CoverageManager>.instance.CoverageUpdated(this.m_info.m_class.m_service, this.m_info.m_class.m_subService, this.m_info.m_class.m_level);
		}
		// Written back so that changes HandleCommonConsumption made to the frame are kept.
		buildingData.SetFrameData(Singleton<SimulationManager>.instance.m_currentFrameIndex, frameData);
	}

	/// <summary>
	/// What the building gives at its rate; the base counts it in its district's player buildings.
	/// </summary>
	protected virtual void ProduceGoods(ushort buildingID, ref Building buildingData, ref Building.Frame frameData, int productionRate, int finalProductionRate, ref Citizen.BehaviourData behaviour, int aliveWorkerCount, int totalWorkerCount, int workPlaceCount, int aliveVisitorCount, int totalVisitorCount, int visitPlaceCount)
	{
		DistrictManager districtManager = Singleton<DistrictManager>.instance;
		byte district = districtManager.GetDistrict(buildingData.m_position);
		int citizenCount = totalWorkerCount + totalVisitorCount;
		districtManager.m_districts.m_buffer[(int)district].m_playerData.m_tempBuildingCount++;
		// Adds the building's crime per citizen, capped at 100. With no citizens it adds 0 instead
		// of dividing by zero; a crime buffer of 450 over 30 citizens adds 15.
		districtManager.m_districts.m_buffer[(int)district].m_playerData.m_tempCrimeRate += (uint)((citizenCount == 0) ? 0 : Mathf.Min(100, (int)buildingData.m_crimeBuffer / citizenCount));
	}
}
