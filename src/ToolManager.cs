using ColossalFramework;
using UnityEngine;

/// <summary>
/// Runs the current tool's simulation step once a simulation frame (also while paused). Its
/// properties object is the tool controller.
/// </summary>
public class ToolManager : SimulationManagerBase<ToolManager, ToolController>, ISimulationManager
{
	protected override void SimulationStepImpl(int subStep)
	{
		if (subStep <= 1 && m_properties != null && m_properties.CurrentTool != null)
		{
			m_properties.CurrentTool.SimulationStep();
		}
	}

	string ISimulationManager.GetName()
	{
		return base.GetName();
	}

	ThreadProfiler ISimulationManager.GetSimulationProfiler()
	{
		return base.GetSimulationProfiler();
	}

	void ISimulationManager.SimulationStep(int subStep)
	{
		base.SimulationStep(subStep);
	}
}
