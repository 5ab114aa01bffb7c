using System.Collections;
using ColossalFramework;
using ColossalFramework.Math;
using ColossalFramework.Threading;
using UnityEngine;

/// <summary>
/// Places a building of m_prefab where the mouse points, or, with m_relocate set and no prefab,
/// moves that building there. A left click places; the placement runs as a simulation action.
/// </summary>
public class BuildingTool : ToolBase
{
	public delegate void RelocateCompleted(InstanceID newID);

	public BuildingInfo m_prefab;

	/// <summary>
	/// The building being moved, or 0 when placing new buildings.
	/// </summary>
	public int m_relocate;

	public float m_angle;

	public RelocateCompleted m_relocateCompleted;

	private Vector3 m_mousePosition;
	private float m_mouseAngle;
	private Ray m_mouseRay;
	private float m_mouseRayLength;
	private bool m_mouseRayValid;
	private int m_constructionCost;
	private ToolErrors m_placementErrors;

	protected override void OnToolGUI(Event e)
	{
		if (!m_toolController.IsInsideUI && e.type == EventType.MouseDown && e.button == 0)
		{
			Singleton<SimulationManager>.instance.AddAction(CreateBuilding());
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		m_placementErrors = ToolErrors.Pending;
	}

	/// <summary>
	/// Leaving the tool takes the previewed station out of the coverage, which goes back to what the
	/// info view asks for.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable();
		m_placementErrors = ToolErrors.Pending;
		m_mouseRayValid = false;
		Singleton<CoverageManager>.instance.SetBuilding(null, new Vector3(-1000000f, -1000000f, -1000000f), 0f, 0);
		Singleton<InfoManager>.instance.RefreshCoverage();
	}

	protected override void OnToolLateUpdate()
	{
		Camera camera = Camera.main;
		m_mouseRayValid = camera != null && !m_toolController.IsInsideUI && Cursor.visible;
		if (camera != null)
		{
			m_mouseRay = camera.ScreenPointToRay(Input.mousePosition);
			m_mouseRayLength = camera.farClipPlane;
		}
	}

	public override ToolErrors GetErrors()
	{
		return m_placementErrors;
	}

	private BuildingInfo GetInfo()
	{
		if (m_relocate != 0)
		{
			return Singleton<BuildingManager>.instance.m_buildings.m_buffer[m_relocate].Info;
		}
		return m_prefab;
	}

	/// <summary>
	/// Finds the point under the mouse and checks the building there: the AI's checks, the city's
	/// area in the game, and the money for the construction or relocation.
	/// </summary>
	public override void SimulationStep()
	{
		BuildingInfo info = GetInfo();
		RaycastOutput output;
		if (info == null || !m_mouseRayValid || !RayCast(new RaycastInput(m_mouseRay, m_mouseRayLength), out output))
		{
			m_placementErrors = ToolErrors.RaycastFailed;
			return;
		}
		Vector3 position = output.m_hitPos;
		float angle = m_angle * Mathf.Deg2Rad;
		Segment3 connectionSegment = default(Segment3);
		int productionRate;
		int constructionCost;
		ToolErrors errors = info.m_buildingAI.CheckBuildPosition((ushort)m_relocate, ref position, ref angle, 0f, 0f, ref connectionSegment, out productionRate, out constructionCost);
		if ((m_toolController.m_mode & ItemClass.Availability.Game) != ItemClass.Availability.None)
		{
			if (Singleton<GameAreaManager>.instance.PointOutOfArea(position, Mathf.Max(info.m_cellWidth, info.m_cellLength) * 4f))
			{
				errors |= ToolErrors.OutOfArea;
			}
			if (Singleton<EconomyManager>.instance.PeekResource(EconomyManager.Resource.Construction, constructionCost) != constructionCost)
			{
				errors |= ToolErrors.NotEnoughMoney;
			}
		}
		m_mousePosition = position;
		m_mouseAngle = angle;
		m_constructionCost = constructionCost;
		m_placementErrors = errors;
		// A police or fire station shows its service's coverage with the station where it would stand.
		ItemClass.Service service = info.m_class.m_service;
		if (service == ItemClass.Service.PoliceDepartment || service == ItemClass.Service.FireDepartment)
		{
			Singleton<CoverageManager>.instance.SetMode(service, ItemClass.SubService.None, ItemClass.Level.None, 100f, false);
			Singleton<CoverageManager>.instance.SetBuilding(info, position, angle, (ushort)m_relocate);
		}
	}

	private IEnumerator CreateBuilding()
	{
		BuildingInfo info = GetInfo();
		if (info != null && m_placementErrors == ToolErrors.None)
		{
			bool game = (m_toolController.m_mode & ItemClass.Availability.Game) != ItemClass.Availability.None;
			if (!game || Singleton<EconomyManager>.instance.FetchResource(EconomyManager.Resource.Construction, m_constructionCost, info.m_class) == m_constructionCost)
			{
				BuildingManager buildingManager = Singleton<BuildingManager>.instance;
				SimulationManager simulationManager = Singleton<SimulationManager>.instance;
				InstanceID id = default(InstanceID);
				if (m_relocate != 0)
				{
					id.Building = (ushort)m_relocate;
					buildingManager.RelocateBuilding((ushort)m_relocate, m_mousePosition, m_mouseAngle);
					m_relocate = 0;
					RaiseRelocateCompleted(id);
				}
				else
				{
					ushort building;
					if (buildingManager.CreateBuilding(out building, ref simulationManager.m_randomizer, info, m_mousePosition, m_mouseAngle, 0, simulationManager.m_currentBuildIndex))
					{
						simulationManager.m_currentBuildIndex++;
						id.Building = building;
					}
				}
				if (!id.IsEmpty)
				{
					Singleton<CoverageManager>.instance.CoverageUpdated(info.m_class.m_service, info.m_class.m_subService, info.m_class.m_level);
					DispatchPlacementEffect(info, id.Building, m_mousePosition, m_mouseAngle, info.m_cellWidth, info.m_cellLength, false, false);
				}
			}
		}
		yield return 0;
	}

	/// <summary>
	/// Stops moving the building; the panel that asked for the move hears of it with an empty id.
	/// </summary>
	public void CancelRelocate()
	{
		if (m_relocate != 0)
		{
			m_relocate = 0;
			RaiseRelocateCompleted(InstanceID.Empty);
		}
	}

	/// <summary>
	/// The handlers run on the main thread.
	/// </summary>
	private void RaiseRelocateCompleted(InstanceID id)
	{
		ThreadHelper.dispatcher.Dispatch(() =>
		{
			if (m_relocateCompleted != null)
			{
				m_relocateCompleted(id);
			}
		});
	}

	/// <summary>
	/// Plays the placement (or bulldozing) effect over the building's lot of width by length cells
	/// of 8 units.
	/// </summary>
	public static void DispatchPlacementEffect(BuildingInfo info, ushort buildingID, Vector3 pos, float angle, int width, int length, bool bulldozing, bool collapsed)
	{
		PropProperties properties = Singleton<PropManager>.instance.m_properties;
		EffectInfo effect = (properties == null) ? null : (bulldozing ? properties.m_bulldozeEffect : properties.m_placementEffect);
		if (effect != null)
		{
			InstanceID id = default(InstanceID);
			id.Building = buildingID;
			EffectInfo.SpawnArea spawnArea = new EffectInfo.SpawnArea(pos, Vector3.up, Mathf.Max(width, length) * 4f);
			Singleton<EffectManager>.instance.DispatchEffect(effect, id, spawnArea, Vector3.zero, 0f, 1f, Singleton<AudioManager>.instance.DefaultGroup);
		}
	}
}
