/*
 * Contract a simulation manager exposes: a name, a thread profiler, per-substep stepping, early,
 * normal and late data updates taking an update mode, and collection into a FastList of data
 * containers.
 */
using ColossalFramework.IO;

public interface ISimulationManager
{
    string GetName();
    ThreadProfiler GetSimulationProfiler();
    void SimulationStep(int subStep);
    void EarlyUpdateData();
    void UpdateData(SimulationManager.UpdateMode mode);
    void LateUpdateData(SimulationManager.UpdateMode mode);
    void GetData(FastList<IDataContainer> data);
}
