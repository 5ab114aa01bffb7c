using System;
using System.IO;
using System.Runtime.CompilerServices;
using ColossalFramework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The tests keep their settings in a fresh folder of their own, so no earlier run's saved values decide a result.
/// </summary>
internal static class FreshSettings
{
	[ModuleInitializer]
	internal static void Use()
	{
		Environment.SetEnvironmentVariable("GAME_SETTINGS_DIR", Directory.CreateTempSubdirectory("GameSettings").FullName);
	}
}

/// <summary>
/// The start: a new city is loaded and the simulation runs through the engine's frames.
/// </summary>
public class StartTests
{
	[Fact]
	public void NewCityRunsAndTheDateAdvances()
	{
		City.Load();
		SimulationManager simulation = Singleton<SimulationManager>.instance;
		Assert.True(Singleton<LoadingManager>.instance.m_loadingComplete);
		Assert.NotNull(Singleton<DistrictManager>.instance.m_properties);
		uint frame = simulation.m_currentFrameIndex;
		System.DateTime date = simulation.m_currentGameTime;
		ISimulationManager district = Singleton<DistrictManager>.instance;
		int steps = district.GetSimulationProfiler().m_stepCount;
		City.Run(4096);
		Assert.Equal(frame + 4096u, simulation.m_currentFrameIndex);
		Assert.Equal(date.AddDays(1), simulation.m_currentGameTime);
		Assert.Equal(steps + 4096, district.GetSimulationProfiler().m_stepCount);
		Assert.Contains(Singleton<BuildingManager>.instance, SimulationManager.GetManagers());
		Assert.Contains(Singleton<EventManager>.instance, SimulationManager.GetManagers());
		Assert.Contains(Singleton<CoverageManager>.instance, SimulationManager.GetManagers());
	}

	[Fact]
	public void QueuedActionRunsOnTheNextStep()
	{
		City.Load();
		SimulationManager simulation = Singleton<SimulationManager>.instance;
		bool ran = false;
		ColossalFramework.Threading.AsyncAction action = simulation.AddAction(() => ran = true);
		Assert.False(ran);
		City.Run(1);
		Assert.True(ran);
		Assert.True(action.completed);
	}
}
