/*
 * Loads the city, advances it FRAMES frames, then reads the simulation, economy, district and
 * building singletons to print one status report. The report ends with one line per simulation
 * manager giving its step count, and the method returns 0 when done.
 */
using System;
using ColossalFramework;

/// <summary>
/// The start: loads a new city, runs the simulation for a number of frames and prints its status.
/// </summary>
public static class Program
{
	public const int FRAMES = 16384;

	public static int Main(string[] args)
	{
		City.Load();
		City.Run(FRAMES);
		SimulationManager simulation = Singleton<SimulationManager>.instance;
		DistrictManager districts = Singleton<DistrictManager>.instance;
		Console.WriteLine("City:      " + simulation.m_metaData.m_CityName);
		Console.WriteLine("Date:      " + simulation.m_currentGameTime.ToString("yyyy-MM-dd HH:mm") + " (frame " + simulation.m_currentFrameIndex + ")");
		// Cash is divided by 100 with integer division before formatting, so 1234567 prints as
		// 12,345 in the current culture's grouping.
		Console.WriteLine("Money:     " + (Singleton<EconomyManager>.instance.m_cashAmount / 100L).ToString("N0"));
		Console.WriteLine("Districts: " + districts.m_districtCount);
		Console.WriteLine("Parks:     " + districts.m_parkCount);
		Console.WriteLine("Buildings: " + Singleton<BuildingManager>.instance.m_buildingCount);
		foreach (ISimulationManager manager in SimulationManager.GetManagers())
		{
			Console.WriteLine("Stepped:   " + manager.GetName() + " x" + manager.GetSimulationProfiler().m_stepCount);
		}
		return 0;
	}
}
