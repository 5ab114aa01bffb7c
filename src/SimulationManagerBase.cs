/*
 * Gives each simulated manager its shared plumbing: it registers itself with SimulationManager in
 * Awake, stores the properties object the scene passes in, and wraps the step, render and overlay
 * entry points in calls to protected virtual Impl methods that subclasses override. The step
 * wrapper also times each step with a per-manager profiler. Every data and render hook does
 * nothing by default.
 */
using ColossalFramework;
using ColossalFramework.IO;
using UnityEngine;

/// <summary>
/// Base of the managers that take part in the simulation loop: holds the properties object handed
/// in by the scene, registers the manager with SimulationManager and forwards the interface calls
/// to the overridable Impl methods.
/// </summary>
public class SimulationManagerBase<TManager, TProperties> : Singleton<TManager> where TManager : MonoBehaviour
{
	public TProperties m_properties;

	public DrawCallData m_drawCallData;

	private ThreadProfiler m_simulationProfiler;

	protected virtual void Awake()
	{
		this.m_drawCallData = new DrawCallData();
		this.m_simulationProfiler = new ThreadProfiler();
		// The order in which managers wake becomes the order of steps and of saved data; a manager
		// is kept only if it implements ISimulationManager.
		SimulationManager.RegisterManager(this);
	}

	public virtual void InitializeProperties(TProperties properties)
	{
		this.m_properties = properties;
	}

	public virtual void DestroyProperties(TProperties properties)
	{
		// Clears only when the same properties object is handed back, so destroying an older one
		// leaves newer properties in place.
		if (object.Equals(this.m_properties, properties))
		{
			this.m_properties = default(TProperties);
		}
	}

	protected string GetName()
	{
		return base.gameObject.name;
	}

	protected ThreadProfiler GetSimulationProfiler()
	{
		return this.m_simulationProfiler;
	}

	protected void SimulationStep(int subStep)
	{
		this.m_simulationProfiler.BeginStep();
		try
		{
			this.SimulationStepImpl(subStep);
		}
		finally
		{
			// Placed in finally, so the profiler step is closed even when the step throws.
			this.m_simulationProfiler.EndStep();
		}
	}

	protected virtual void SimulationStepImpl(int subStep)
	{
	}

	protected DrawCallData GetDrawCallData()
	{
		return this.m_drawCallData;
	}

	protected void BeginRendering(RenderManager.CameraInfo cameraInfo)
	{
		this.BeginRenderingImpl(cameraInfo);
	}

	protected void EndRendering(RenderManager.CameraInfo cameraInfo)
	{
		this.EndRenderingImpl(cameraInfo);
	}

	protected void BeginOverlay(RenderManager.CameraInfo cameraInfo)
	{
		this.BeginOverlayImpl(cameraInfo);
	}

	protected void EndOverlay(RenderManager.CameraInfo cameraInfo)
	{
		this.EndOverlayImpl(cameraInfo);
	}

	protected void UndergroundOverlay(RenderManager.CameraInfo cameraInfo)
	{
		this.UndergroundOverlayImpl(cameraInfo);
	}

	protected virtual void BeginRenderingImpl(RenderManager.CameraInfo cameraInfo)
	{
	}

	protected virtual void EndRenderingImpl(RenderManager.CameraInfo cameraInfo)
	{
	}

	protected virtual void BeginOverlayImpl(RenderManager.CameraInfo cameraInfo)
	{
	}

	protected virtual void EndOverlayImpl(RenderManager.CameraInfo cameraInfo)
	{
	}

	protected virtual void UndergroundOverlayImpl(RenderManager.CameraInfo cameraInfo)
	{
	}

	public virtual void EarlyUpdateData()
	{
	}

	public virtual void UpdateData(SimulationManager.UpdateMode mode)
	{
	}

	public virtual void LateUpdateData(SimulationManager.UpdateMode mode)
	{
	}

	/// <summary>
	/// A manager that adds nothing here writes nothing to a save.
	/// </summary>
	public virtual void GetData(FastList<IDataContainer> data)
	{
	}

	public virtual void CheckReferences()
	{
	}

	public virtual void InitRenderData()
	{
	}

	public virtual bool CalculateGroupData(int groupX, int groupZ, int layer, ref int vertexCount, ref int triangleCount, ref int objectCount, ref RenderGroup.VertexArrays vertexArrays)
	{
		// Returns false, so by default no render group gets geometry from this manager.
		return false;
	}

	public virtual void PopulateGroupData(int groupX, int groupZ, int layer, ref int vertexIndex, ref int triangleIndex, Vector3 groupPosition, RenderGroup.MeshData data, ref Vector3 min, ref Vector3 max, ref float maxRenderDistance, ref float maxInstanceDistance, ref bool requireSurfaceMaps)
	{
	}
}
