using System;
using ColossalFramework;
using ColossalFramework.IO;
using UnityEngine;

/// <summary>
/// Effects that buildings and parks spread over the map (health care, land value, entertainment)
/// and the city-wide attractiveness. What is added during a 256-frame cycle becomes the final
/// value at its end.
/// </summary>
public class ImmaterialResourceManager : Singleton<ImmaterialResourceManager>, ISimulationManager
{
	public enum Resource
	{
		None = -1,
		HealthCare,
		LandValue,
		Attractiveness,
		Entertainment,
		Count
	}

	public const int RESOURCEGRID_RESOLUTION = 128;

	public const float RESOURCEGRID_CELL_SIZE = 76.8f;

	private int[] m_localTempResources;

	private int[] m_localFinalResources;

	private int[] m_globalTempResources;

	private int[] m_globalFinalResources;

	private ThreadProfiler m_simulationProfiler;

	private void Awake()
	{
		int count = (int)Resource.Count;
		this.m_localTempResources = new int[RESOURCEGRID_RESOLUTION * RESOURCEGRID_RESOLUTION * count];
		this.m_localFinalResources = new int[RESOURCEGRID_RESOLUTION * RESOURCEGRID_RESOLUTION * count];
		this.m_globalTempResources = new int[count];
		this.m_globalFinalResources = new int[count];
		this.m_simulationProfiler = new ThreadProfiler();
		SimulationManager.RegisterManager(this);
	}

	private static Vector3 CellCenter(int x, int z)
	{
		return new Vector3(((float)x + 0.5f - RESOURCEGRID_RESOLUTION * 0.5f) * RESOURCEGRID_CELL_SIZE, 0f, ((float)z + 0.5f - RESOURCEGRID_RESOLUTION * 0.5f) * RESOURCEGRID_CELL_SIZE);
	}

	private static int CellIndex(int x, int z, Resource resource)
	{
		return (z * RESOURCEGRID_RESOLUTION + x) * (int)Resource.Count + (int)resource;
	}

	/// <summary>
	/// Adds the amount to every cell whose centre lies within the radius.
	/// </summary>
	public void AddResource(Resource resource, int amount, Vector3 position, float radius)
	{
		int minX = Mathf.Max(0, (int)((position.x - radius) / RESOURCEGRID_CELL_SIZE + RESOURCEGRID_RESOLUTION * 0.5f));
		int minZ = Mathf.Max(0, (int)((position.z - radius) / RESOURCEGRID_CELL_SIZE + RESOURCEGRID_RESOLUTION * 0.5f));
		int maxX = Mathf.Min(RESOURCEGRID_RESOLUTION - 1, (int)((position.x + radius) / RESOURCEGRID_CELL_SIZE + RESOURCEGRID_RESOLUTION * 0.5f));
		int maxZ = Mathf.Min(RESOURCEGRID_RESOLUTION - 1, (int)((position.z + radius) / RESOURCEGRID_CELL_SIZE + RESOURCEGRID_RESOLUTION * 0.5f));
		for (int z = minZ; z <= maxZ; z++)
		{
			for (int x = minX; x <= maxX; x++)
			{
				Vector3 center = CellCenter(x, z);
				float dx = center.x - position.x;
				float dz = center.z - position.z;
				if (dx * dx + dz * dz <= radius * radius)
				{
					this.m_localTempResources[CellIndex(x, z, resource)] += amount;
				}
			}
		}
	}

	/// <summary>
	/// Adds the amount to every cell inside the park area and gives back the total placed.
	/// </summary>
	public int AddParkResource(Resource resource, int amount, byte park, float radius)
	{
		DistrictManager districtManager = Singleton<DistrictManager>.instance;
		int total = 0;
		for (int z = 0; z < RESOURCEGRID_RESOLUTION; z++)
		{
			for (int x = 0; x < RESOURCEGRID_RESOLUTION; x++)
			{
				if (districtManager.GetPark(CellCenter(x, z)) == park)
				{
					this.m_localTempResources[CellIndex(x, z, resource)] += amount;
					total += amount;
				}
			}
		}
		return total;
	}

	public void AddResource(Resource resource, int amount)
	{
		this.m_globalTempResources[(int)resource] += amount;
	}

	/// <summary>
	/// The city's attractiveness at the end of the last cycle, which draws the tourists.
	/// </summary>
	public float CheckActualTourismResource()
	{
		return (float)this.m_globalFinalResources[(int)Resource.Attractiveness];
	}

	/// <summary>
	/// The share of tourists that come as exchange students: the exchange student attractiveness
	/// of the campus areas, as a fraction, at most one.
	/// </summary>
	public float CheckExchangeStudentAttractivenessBonus()
	{
		DistrictManager districtManager = Singleton<DistrictManager>.instance;
		if (districtManager.m_properties == null)
		{
			return 0f;
		}
		int percent = 0;
		for (int i = 1; i < DistrictManager.MAX_DISTRICT_COUNT; i++)
		{
			if ((districtManager.m_parks.m_buffer[i].m_flags & DistrictPark.Flags.Created) != DistrictPark.Flags.None && districtManager.m_parks.m_buffer[i].IsCampus)
			{
				percent += districtManager.m_parks.m_buffer[i].CalculateExchangeStudentAttractiveness();
			}
		}
		return Mathf.Min(1f, (float)percent * 0.01f);
	}

	public string GetName()
	{
		return base.gameObject.name;
	}

	public ThreadProfiler GetSimulationProfiler()
	{
		return this.m_simulationProfiler;
	}

	public void SimulationStep(int subStep)
	{
		this.m_simulationProfiler.BeginStep();
		if (subStep != 0 && (Singleton<SimulationManager>.instance.m_currentFrameIndex & 255u) == 255u)
		{
			this.FinalizeResources();
		}
		this.m_simulationProfiler.EndStep();
	}

	private void FinalizeResources()
	{
		Array.Copy(this.m_localTempResources, this.m_localFinalResources, this.m_localTempResources.Length);
		Array.Clear(this.m_localTempResources, 0, this.m_localTempResources.Length);
		Array.Copy(this.m_globalTempResources, this.m_globalFinalResources, this.m_globalTempResources.Length);
		Array.Clear(this.m_globalTempResources, 0, this.m_globalTempResources.Length);
	}

	public void EarlyUpdateData()
	{
	}

	public void UpdateData(SimulationManager.UpdateMode mode)
	{
	}

	public void LateUpdateData(SimulationManager.UpdateMode mode)
	{
	}

	public void GetData(FastList<IDataContainer> data)
	{
	}
}
