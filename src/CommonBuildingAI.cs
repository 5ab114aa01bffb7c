using System;
using ColossalFramework;
using UnityEngine;

/// <summary>
/// Behaviour shared by the buildings that consume services: electricity, heating, water, sewage,
/// garbage and mail buffers, crime, the dead, fire and flood parameters.
/// </summary>
public class CommonBuildingAI : BuildingAI
{
	public int m_fireHazard = 1;

	public int m_fireTolerance = 20;

	public static Color GetNoisePollutionColor(float noise)
	{
		return CommonBuildingAI.ScaleColor(InfoManager.InfoMode.NoisePollution, noise * 0.01f);
	}

	public static Color GetAttractivenessColor(int attractiveness)
	{
		return CommonBuildingAI.ScaleColor(InfoManager.InfoMode.Tourism, (float)attractiveness * 0.001f);
	}

	public static Color GetTourismColor(int tourists)
	{
		return CommonBuildingAI.ScaleColor(InfoManager.InfoMode.Tourism, (float)tourists * 0.01f);
	}

	// From the neutral colour (nothing) to the mode's active colour (full).
	private static Color ScaleColor(InfoManager.InfoMode mode, float amount)
	{
		InfoProperties properties = Singleton<InfoManager>.instance.m_properties;
		return Color.Lerp(properties.m_neutralColor, properties.m_modeProperties[(int)mode].m_activeColor, Mathf.Clamp01(amount));
	}

	public virtual string GetTitle(Citizen.Gender gender, Citizen.Education education, ushort buildingID, uint citizenID)
	{
		return string.Empty;
	}

	protected virtual bool CanStockpileElectricity(ushort buildingID, ref Building data, out int stockpileRate, out int stockpileAmount)
	{
		stockpileAmount = 0;
		stockpileRate = 0;
		return false;
	}

	protected virtual bool CanStockpileWater(ushort buildingID, ref Building data, out int stockpileRate, out int stockpileAmount)
	{
		stockpileAmount = 0;
		stockpileRate = 0;
		return false;
	}

	protected virtual bool CanSufferFromFlood(out bool onlyCollapse)
	{
		onlyCollapse = false;
		return true;
	}

	/// <summary>
	/// Steps a collapse takes (construct state 255 down to 0, in 1088 / time a step).
	/// </summary>
	protected virtual int GetCollapseTime()
	{
		return 16;
	}

	// One more short step: from 3 in a row the building runs at half, from 65 it stops.
	private static int Shortage(ref byte timer, int isActive, ref Notification.Problem problems, Notification.Problem problem)
	{
		timer = (byte)Mathf.Min(255, (int)timer + 1);
		if (timer >= 65)
		{
			problems = Notification.AddProblems(problems, problem | Notification.Problem.MajorProblem);
			return 0;
		}
		if (timer >= 3)
		{
			problems = Notification.AddProblems(problems, problem);
			return isActive / 2;
		}
		return isActive;
	}

	/// <summary>
	/// Fetches the step's electricity, heating and water into the buffers (two steps' worth),
	/// dumps sewage, fills the garbage and mail buffers, and adds what was delivered to the
	/// district. Returns how active the building can be, 0 to 100.
	/// </summary>
	protected virtual int HandleCommonConsumption(ushort buildingID, ref Building data, ref Building.Frame frameData, ref int electricityConsumption, ref int heatingConsumption, ref int waterConsumption, ref int sewageAccumulation, ref int garbageAccumulation, ref int mailAccumulation, int maxMail, DistrictPolicies.Services policies)
	{
		int isActive = 100;
		Notification.Problem problems = Notification.RemoveProblems(data.m_problems, Notification.Problem.Electricity | Notification.Problem.Water | Notification.Problem.Sewage | Notification.Problem.Heating);
		bool electricityProblemOld = data.m_electricityProblemTimer != 0;
		int electricity = 0;
		int heating = 0;
		int water = 0;
		int sewage = 0;
		if (electricityConsumption != 0)
		{
			// Heating is asked for below 20 degrees, 8 points a degree, capped at four times the base.
			int temperatureFactor = Mathf.Clamp(Mathf.RoundToInt((20f - Singleton<WeatherManager>.instance.SampleTemperature(data.m_position, false)) * 8f), 0, 400);
			heatingConsumption = (heatingConsumption * temperatureFactor + Singleton<SimulationManager>.instance.m_randomizer.Int32(100u)) / 100;
			if ((policies & DistrictPolicies.Services.PowerSaving) != DistrictPolicies.Services.None)
			{
				electricityConsumption = Mathf.Max(1, electricityConsumption * 90 / 100);
				Singleton<EconomyManager>.instance.FetchResource(EconomyManager.Resource.PolicyCost, 32, this.m_info.m_class);
			}
			int space = heatingConsumption * 2 - data.m_heatingBuffer;
			if (space > 0)
			{
				bool connected;
				data.m_heatingBuffer += (ushort)Singleton<WaterManager>.instance.TryFetchHeating(data.m_position, heatingConsumption, space, out connected);
			}
			if (data.m_heatingBuffer < heatingConsumption)
			{
				// Heat that can't be had is made with electricity.
				electricityConsumption += heatingConsumption - data.m_heatingBuffer;
				heating = data.m_heatingBuffer;
				data.m_heatingBuffer = 0;
			}
			else
			{
				heating = heatingConsumption;
				data.m_heatingBuffer -= (ushort)heatingConsumption;
			}
			space = electricityConsumption * 2 - data.m_electricityBuffer;
			if (space > 0)
			{
				data.m_electricityBuffer += (ushort)Singleton<ElectricityManager>.instance.TryFetchElectricity(data.m_position, electricityConsumption, space);
			}
			if (data.m_electricityBuffer < electricityConsumption)
			{
				isActive = CommonBuildingAI.Shortage(ref data.m_electricityProblemTimer, isActive, ref problems, Notification.Problem.Electricity);
				electricity = data.m_electricityBuffer;
				data.m_electricityBuffer = 0;
			}
			else
			{
				data.m_electricityProblemTimer = 0;
				electricity = electricityConsumption;
				data.m_electricityBuffer -= (ushort)electricityConsumption;
			}
		}
		else
		{
			heatingConsumption = 0;
			data.m_electricityProblemTimer = 0;
		}
		if (electricityProblemOld != (data.m_electricityProblemTimer != 0))
		{
			Singleton<BuildingManager>.instance.UpdateBuildingColors(buildingID);
		}
		data.m_heatingProblemTimer = 0;
		if (waterConsumption != 0)
		{
			if ((policies & DistrictPolicies.Services.WaterSaving) != DistrictPolicies.Services.None)
			{
				waterConsumption = Mathf.Max(1, waterConsumption * 85 / 100);
				sewageAccumulation = (sewageAccumulation == 0) ? 0 : Mathf.Max(1, sewageAccumulation * 85 / 100);
				Singleton<EconomyManager>.instance.FetchResource(EconomyManager.Resource.PolicyCost, 32, this.m_info.m_class);
			}
			int space = waterConsumption * 2 - data.m_waterBuffer;
			if (space > 0)
			{
				data.m_waterBuffer += (ushort)Singleton<WaterManager>.instance.TryFetchWater(data.m_position, waterConsumption, space, ref data.m_waterPollution);
			}
			if (data.m_waterBuffer < waterConsumption)
			{
				isActive = CommonBuildingAI.Shortage(ref data.m_waterProblemTimer, isActive, ref problems, Notification.Problem.Water);
				// Less water in, less sewage out: half of it with no water at all.
				sewageAccumulation = sewageAccumulation * (waterConsumption + data.m_waterBuffer) / (waterConsumption << 1);
				water = data.m_waterBuffer;
				data.m_waterBuffer = 0;
			}
			else
			{
				data.m_waterProblemTimer = 0;
				water = waterConsumption;
				data.m_waterBuffer -= (ushort)waterConsumption;
			}
		}
		else
		{
			data.m_waterProblemTimer = 0;
		}
		if (sewageAccumulation != 0)
		{
			data.m_sewageBuffer = (ushort)Mathf.Min(65535, data.m_sewageBuffer + sewageAccumulation);
			int amount = Mathf.Min(sewageAccumulation * 2, (int)data.m_sewageBuffer);
			int dumped = Singleton<WaterManager>.instance.TryDumpSewage(data.m_position, sewageAccumulation * 2, amount);
			data.m_sewageBuffer -= (ushort)dumped;
			sewage = dumped;
			if (data.m_sewageBuffer > sewageAccumulation * 2 && data.m_waterProblemTimer == 0)
			{
				problems = Notification.AddProblems(problems, Notification.Problem.Sewage);
				isActive /= 2;
			}
		}
		if (garbageAccumulation != 0)
		{
			if (65535 - data.m_garbageBuffer <= garbageAccumulation)
			{
				isActive /= 2;
				data.m_garbageBuffer = 65535;
			}
			else
			{
				data.m_garbageBuffer += (ushort)garbageAccumulation;
			}
		}
		if (mailAccumulation != 0)
		{
			data.m_mailBuffer = (ushort)Mathf.Min(Mathf.Min(maxMail, 65535), data.m_mailBuffer + mailAccumulation);
		}
		DistrictManager districtManager = Singleton<DistrictManager>.instance;
		byte district = districtManager.GetDistrict(data.m_position);
		districtManager.m_districts.m_buffer[(int)district].AddUsageData(electricity, heating, water, sewage);
		data.m_problems = problems;
		return isActive;
	}

	/// <summary>
	/// Adds the step's crime to the buffer, at most 100 a citizen, with the crime problem above 60
	/// (major above 90) a citizen.
	/// </summary>
	protected virtual void HandleCrime(ushort buildingID, ref Building data, int crimeAccumulation, int citizenCount)
	{
		if (crimeAccumulation != 0)
		{
			if (Singleton<SimulationManager>.instance.m_isNightTime)
			{
				crimeAccumulation = crimeAccumulation * 5 >> 2;
			}
			crimeAccumulation = Singleton<SimulationManager>.instance.m_randomizer.Int32((uint)crimeAccumulation);
			crimeAccumulation = UniqueFacultyAI.DecreaseByBonus(UniqueFacultyAI.FacultyBonus.Law, crimeAccumulation);
			if (!Singleton<UnlockManager>.instance.Unlocked(ItemClass.Service.PoliceDepartment))
			{
				crimeAccumulation = 0;
			}
		}
		data.m_crimeBuffer = (ushort)Mathf.Min(citizenCount * 100, (int)data.m_crimeBuffer + crimeAccumulation);
		Notification.Problem problems = Notification.RemoveProblems(data.m_problems, Notification.Problem.Crime);
		if (data.m_crimeBuffer > citizenCount * 90)
		{
			problems = Notification.AddProblems(problems, Notification.Problem.Crime | Notification.Problem.MajorProblem);
		}
		else if (data.m_crimeBuffer > citizenCount * 60)
		{
			problems = Notification.AddProblems(problems, Notification.Problem.Crime);
		}
		data.m_problems = problems;
	}

	/// <summary>
	/// The dead wait in the building for death care; after 3 steps the building shows the death
	/// problem, after 65 the major one.
	/// </summary>
	protected void HandleDead(ushort buildingID, ref Building buildingData, ref Citizen.BehaviourData behaviour, int citizenCount)
	{
		Notification.Problem problems = Notification.RemoveProblems(buildingData.m_problems, Notification.Problem.Death);
		if (behaviour.m_deadCount != 0 && Singleton<UnlockManager>.instance.Unlocked(UnlockManager.Feature.DeathCare))
		{
			CommonBuildingAI.Shortage(ref buildingData.m_deathProblemTimer, 100, ref problems, Notification.Problem.Death);
		}
		else
		{
			buildingData.m_deathProblemTimer = 0;
		}
		buildingData.m_problems = problems;
	}

	/// <summary>
	/// Sends away the citizens that came out of the building (a collapse takes them).
	/// </summary>
	protected void RemovePeople(ushort buildingID, ref Building data, int killPercentage)
	{
		CitizenManager citizenManager = Singleton<CitizenManager>.instance;
		ushort instance = data.m_sourceCitizens;
		int count = 0;
		while (instance != 0)
		{
			ushort next = citizenManager.m_instances.m_buffer[(int)instance].m_nextSourceInstance;
			citizenManager.ReleaseCitizenInstance(instance);
			instance = next;
			if (++count > 65536)
			{
				CODebugBase<LogChannel>.Error(LogChannel.Core, "Invalid list detected!\n" + Environment.StackTrace);
				break;
			}
		}
	}

	/// <summary>
	/// The citizens on their way to a building that stopped working turn back.
	/// </summary>
	protected void BuildingDeactivated(ushort buildingID, ref Building data)
	{
		CitizenManager citizenManager = Singleton<CitizenManager>.instance;
		ushort instance = data.m_targetCitizens;
		int count = 0;
		while (instance != 0)
		{
			ushort next = citizenManager.m_instances.m_buffer[(int)instance].m_nextTargetInstance;
			citizenManager.ReleaseCitizenInstance(instance);
			instance = next;
			if (++count > 65536)
			{
				CODebugBase<LogChannel>.Error(LogChannel.Core, "Invalid list detected!\n" + Environment.StackTrace);
				break;
			}
		}
	}

	/// <summary>
	/// Counts the service vehicles on their way to the building. The vehicle system is a plain
	/// stand-in that runs no vehicles, so there are none to add.
	/// </summary>
	protected void CalculateGuestVehicles(ushort buildingID, ref Building data, TransferManager.TransferReason material, ref int count, ref int cargo, ref int capacity, ref int outside)
	{
	}
}
