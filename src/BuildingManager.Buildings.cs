/*
 * Owns the building array and runs each building's lifecycle. Slot 0 is reserved so that 0 can
 * mean no building. Creation fills a record and its chain of citizen units before the AI's
 * CreateBuilding sees it. Each frame steps a fixed 192-slot slice of buildings and then empties
 * the road-check queue. Release cancels events, sub-buildings, citizen units and the instance
 * entry before the slot is freed. Per-service lists index live buildings by their prefab's service
 * and must follow every change of prefab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ColossalFramework;
using ColossalFramework.IO;
using ColossalFramework.Math;
using UnityEngine;

public partial class BuildingManager
{
	/// <summary>
	/// A city-wide factor that the standing monuments give (index 1: the bands' popularity).
	/// </summary>
	public struct MonumentEffect
	{
		/// <summary>
		/// Holds two entries, sized in Awake.
		/// </summary>
		public int m_factor;
	}

	/// <summary>
	/// 256 frames times 192 slots per frame equals 49152, so the stepping slices cover the whole
	/// array.
	/// </summary>
	public const int MAX_BUILDING_COUNT = 49152;

	public Array16<Building> m_buildings;

	public int m_buildingCount;

	public MonumentEffect[] m_finalMonumentEffect;

	public BuildingInstanceGuide m_buildingFlooded;

	public BuildingInstanceGuide m_buildingFlooded2;

	public BuildingInstanceGuide m_vsArenaBuilt;

	[NonSerialized]
	public Mesh m_highlightMesh;

	[NonSerialized]
	public Mesh m_highlightMesh2;

	[NonSerialized]
	public Material m_highlightMaterial;

	[NonSerialized]
	public int ID_BuildingSize;

	/// <summary>
	/// Created lazily per service by GetServiceBuildings and kept in step on create, upgrade and
	/// release.
	/// </summary>
	private Dictionary<ItemClass.Service, FastList<ushort>> m_serviceBuildings;

	/// <summary>
	/// Holds each building at most once; it is emptied on each simulation step that runs past
	/// substep 0.
	/// </summary>
	private FastList<ushort> m_roadCheckNeeded;

	protected override void Awake()
	{
		base.Awake();
		this.m_buildings = new Array16<Building>(MAX_BUILDING_COUNT);
		// Slot 0 is "no building" and is never handed out.
		ushort none;
		// Taking slot 0 here keeps every later ID nonzero. Its flags stay default, so the Created
		// checks skip it.
		this.m_buildings.CreateItem(out none);
		this.m_serviceBuildings = new Dictionary<ItemClass.Service, FastList<ushort>>();
		this.m_roadCheckNeeded = new FastList<ushort>();
		this.m_finalMonumentEffect = new MonumentEffect[2];
		this.m_buildingFlooded = new BuildingInstanceGuide();
		this.m_buildingFlooded2 = new BuildingInstanceGuide();
		this.m_vsArenaBuilt = new BuildingInstanceGuide();
		// The shader property ID is cached once so render code needn't look up the name again.
		this.ID_BuildingSize = Shader.PropertyToID("_BuildingSize");
	}

	/// <summary>
	/// The created buildings of a service, in creation order.
	/// </summary>
	public FastList<ushort> GetServiceBuildings(ItemClass.Service service)
	{
		FastList<ushort> buildings;
		// Asking for a service with no buildings creates and keeps an empty list, so the caller
		// never gets null.
		if (!this.m_serviceBuildings.TryGetValue(service, out buildings))
		{
			buildings = new FastList<ushort>();
			this.m_serviceBuildings.Add(service, buildings);
		}
		return buildings;
	}

	public bool CreateBuilding(out ushort building, ref Randomizer randomizer, BuildingInfo info, Vector3 position, float angle, int length, uint buildIndex)
	{
		if (!this.m_buildings.CreateItem(out building))
		{
			building = 0;
			return false;
		}
		// ItemCount includes the reserved slot 0, hence the minus one.
		this.m_buildingCount = (int)this.m_buildings.ItemCount() - 1;
		Building data = default(Building);
		data.m_flags = Building.Flags.Created;
		data.Info = info;
		data.m_position = position;
		data.m_angle = angle;
		data.m_width = (byte)info.m_cellWidth;
		// A length of 0 means the prefab's own cell length is used.
		data.m_length = (byte)((length != 0) ? length : info.m_cellLength);
		data.m_buildIndex = buildIndex;
		int workCount;
		int visitCount;
		int studentCount;
		info.m_buildingAI.GetUnitCounts(out workCount, out visitCount, out studentCount);
		data.m_citizenUnits = this.CreateUnits(building, workCount, visitCount, studentCount);
		// The record is stored before the AI runs, so CreateBuilding works by reference on the
		// buffer slot and its changes stay.
		this.m_buildings.m_buffer[building] = data;
		info.m_buildingAI.CreateBuilding(building, ref this.m_buildings.m_buffer[building]);
		// Added after the AI call, so the building is listed even if the AI changes its flags.
		this.GetServiceBuildings(info.m_class.m_service).Add(building);
		this.RoadCheckNeeded(building);
		return true;
	}

	/// <summary>
	/// Releases the building and the sub-buildings chained under it. Its events are called off
	/// first, while the building's place is still known to them.
	/// </summary>
	public void ReleaseBuilding(ushort building)
	{
		// Only buildings that are Created and not yet Deleted go on. Setting Deleted first makes
		// repeated or re-entrant calls return at once.
		if ((this.m_buildings.m_buffer[building].m_flags & (Building.Flags.Created | Building.Flags.Deleted)) != Building.Flags.Created)
		{
			return;
		}
		this.m_buildings.m_buffer[building].m_flags |= Building.Flags.Deleted;
		EventManager eventManager = Singleton<EventManager>.instance;
		for (ushort eventIndex = this.m_buildings.m_buffer[building].m_eventIndex; eventIndex != 0; eventIndex = this.m_buildings.m_buffer[building].m_eventIndex)
		{
			// Each event's step is expected to detach it from the building. If the head index is
			// unchanged afterwards, the loop stops instead of spinning forever.
			eventManager.m_events.m_buffer[eventIndex].Info.m_eventAI.SimulationStep(eventIndex, ref eventManager.m_events.m_buffer[eventIndex]);
			if (this.m_buildings.m_buffer[building].m_eventIndex == eventIndex)
			{
				break;
			}
		}
		BuildingInfo info = this.m_buildings.m_buffer[building].Info;
		info.m_buildingAI.ReleaseBuilding(building, ref this.m_buildings.m_buffer[building]);
		this.GetServiceBuildings(info.m_class.m_service).Remove(building);
		this.m_roadCheckNeeded.Remove(building);
		ushort subBuilding = this.m_buildings.m_buffer[building].m_subBuilding;
		// A sub-building is released only when its parent link points back here, so a shared or
		// stale link can't free an unrelated building.
		if (subBuilding != 0 && this.m_buildings.m_buffer[subBuilding].m_parentBuilding == building)
		{
			this.ReleaseBuilding(subBuilding);
		}
		// Units go after the sub-buildings and before the slot is zeroed, because the chain head
		// is read from this record.
		this.ReleaseUnits(building, this.m_buildings.m_buffer[building].m_citizenUnits);
		InstanceID id = default(InstanceID);
		id.Building = building;
		Singleton<InstanceManager>.instance.ReleaseInstance(id);
		// Zeroing the record clears its flags, so the stepping, audio and load loops skip the slot
		// until it is reused.
		this.m_buildings.m_buffer[building] = default(Building);
		this.m_buildings.ReleaseItem(building);
		this.m_buildingCount = (int)this.m_buildings.ItemCount() - 1;
	}

	/// <summary>
	/// Moves the building; one that had collapsed stands again where it is put.
	/// </summary>
	public void RelocateBuilding(ushort building, Vector3 position, float angle)
	{
		BuildingInfo info = this.m_buildings.m_buffer[building].Info;
		// BeginRelocating and EndRelocating bracket the position change, so each AI sees the old
		// place first and the new one after.
		info.m_buildingAI.BeginRelocating(building, ref this.m_buildings.m_buffer[building]);
		this.m_buildings.m_buffer[building].m_position = position;
		this.m_buildings.m_buffer[building].m_angle = angle;
		if ((this.m_buildings.m_buffer[building].m_flags & Building.Flags.Collapsed) != Building.Flags.None)
		{
			this.m_buildings.m_buffer[building].m_flags &= ~Building.Flags.Collapsed;
			this.m_buildings.m_buffer[building].m_levelUpProgress = 0;
			Building.Frame frame = default(Building.Frame);
			// As in CreateBuilding, 255 marks the building as fully built again.
			frame.m_constructState = byte.MaxValue;
			this.m_buildings.m_buffer[building].SetFrameData(Singleton<SimulationManager>.instance.m_currentFrameIndex, frame);
		}
		info.m_buildingAI.EndRelocating(building, ref this.m_buildings.m_buffer[building]);
		// The new spot can reach different roads, so access is checked again on the next step.
		this.RoadCheckNeeded(building);
		this.UpdateBuildingRenderer(building, true);
	}

	/// <summary>
	/// Puts the building's upgrade (its AI's upgrade info) in its place; false when it has none.
	/// fullUpgrade also refits the lot to the upgrade's size.
	/// </summary>
	public bool UpgradeBuilding(ushort building, bool fullUpgrade)
	{
		BuildingInfo info = this.m_buildings.m_buffer[building].Info;
		BuildingInfo upgrade = info.m_buildingAI.GetUpgradeInfo(building, ref this.m_buildings.m_buffer[building]);
		// Returns false for no upgrade or for the same prefab, leaving the lists untouched.
		if (upgrade == null || upgrade == info)
		{
			return false;
		}
		// The building has to leave the old service's list before Info changes, because the list
		// is found through the prefab's class. Re-adding it puts the building at the end of the
		// new list.
		this.GetServiceBuildings(info.m_class.m_service).Remove(building);
		this.m_buildings.m_buffer[building].Info = upgrade;
		if (fullUpgrade)
		{
			// Without fullUpgrade the building keeps its current lot size.
			this.m_buildings.m_buffer[building].m_width = (byte)upgrade.m_cellWidth;
			this.m_buildings.m_buffer[building].m_length = (byte)upgrade.m_cellLength;
		}
		this.GetServiceBuildings(upgrade.m_class.m_service).Add(building);
		this.UpdateBuildingRenderer(building, true);
		return true;
	}

	/// <summary>
	/// A custom name given through the instance manager, or the name the building's AI makes.
	/// </summary>
	public string GetBuildingName(ushort building, InstanceID caller)
	{
		if ((this.m_buildings.m_buffer[building].m_flags & Building.Flags.CustomName) != Building.Flags.None)
		{
			InstanceID id = default(InstanceID);
			id.Building = building;
			string name = Singleton<InstanceManager>.instance.GetName(id);
			// A custom-name flag with no stored name falls back to the generated name.
			if (name != null)
			{
				return name;
			}
		}
		BuildingInfo info = this.m_buildings.m_buffer[building].Info;
		// Returns null for a slot without a prefab.
		return (info == null) ? null : info.m_buildingAI.GenerateName(building, caller);
	}

	/// <summary>
	/// The building's road access is checked again on the next simulation step.
	/// </summary>
	public void RoadCheckNeeded(ushort building)
	{
		// The Contains check keeps the queue free of duplicates, so a building is checked at most
		// once per step.
		if (!this.m_roadCheckNeeded.Contains(building))
		{
			this.m_roadCheckNeeded.Add(building);
		}
	}

	/// <summary>
	/// The problem icons are drawn from m_problems by the renderer; the problems that went away pop off the building's icon.
	/// </summary>
	public void UpdateNotifications(ushort building, Notification.Problem oldProblems, Notification.Problem newProblems)
	{
		// This yields the problems present before but not now; only those cause the removal
		// effect.
		Notification.Problem removed = Notification.RemoveProblems(oldProblems, newProblems);
		if (removed != Notification.Problem.None)
		{
			Vector3 position = this.m_buildings.m_buffer[building].m_position;
			// The effect is raised to the prefab's height, so it appears above the building.
			position.y += this.m_buildings.m_buffer[building].Info.m_size.y;
			Singleton<NotificationManager>.instance.AddEvent(NotificationEvent.Type.NotificationRemoval, removed, position, 1f);
		}
	}

	public void UpdateBuildingColors(ushort building)
	{
	}

	public void UpdateBuildingRenderer(ushort building, bool updateGroup)
	{
	}

	/// <summary>
	/// Parking spaces are for the vehicles, which the vehicle stand-in does not run.
	/// </summary>
	public void UpdateParkingSpaces(ushort buildingID, ref Building data)
	{
	}

	// Each building is stepped once every 256 frames: frame f steps slots f * 192 to f * 192 + 191.
	protected override void SimulationStepImpl(int subStep)
	{
		if (subStep == 0)
		{
			// Substep 0 steps no buildings and leaves the road-check queue untouched.
			return;
		}
		// For example, frame index 257 gives 257 & 255 = 1, which steps slots 192 to 383.
		int start = (int)(Singleton<SimulationManager>.instance.m_currentFrameIndex & 255u) * 192;
		for (int i = start; i < start + 192; i++)
		{
			if ((this.m_buildings.m_buffer[i].m_flags & (Building.Flags.Created | Building.Flags.Deleted)) == Building.Flags.Created)
			{
				this.m_buildings.m_buffer[i].Info.m_buildingAI.SimulationStep((ushort)i, ref this.m_buildings.m_buffer[i]);
			}
		}
		if (this.m_roadCheckNeeded.m_size != 0)
		{
			// The queue is copied and cleared before the checks run, so any building queued during
			// the checks waits for the next step.
			ushort[] buildings = this.m_roadCheckNeeded.ToArray();
			this.m_roadCheckNeeded.Clear();
			for (int j = 0; j < buildings.Length; j++)
			{
				ushort building = buildings[j];
				// Buildings released since they were queued are skipped.
				if ((this.m_buildings.m_buffer[building].m_flags & (Building.Flags.Created | Building.Flags.Deleted)) == Building.Flags.Created)
				{
					this.m_buildings.m_buffer[building].Info.m_buildingAI.CheckRoadAccess(building, ref this.m_buildings.m_buffer[building]);
				}
			}
		}
	}

	// The building's citizen units, chained: work, visit, then student units of five citizens each.
	private uint CreateUnits(ushort building, int workCount, int visitCount, int studentCount)
	{
		CitizenManager citizenManager = Singleton<CitizenManager>.instance;
		uint first = 0u;
		uint last = 0u;
		int total = workCount + visitCount + studentCount;
		// For example, work 2, visit 1 and student 0 give units flagged Work, Work, Visit in that
		// order. With a total of 0 the function returns 0.
		for (int i = 0; i < total; i++)
		{
			uint unit;
			if (!citizenManager.m_units.CreateItem(out unit))
			{
				// If the unit pool runs out, the building keeps the partial chain built so far.
				break;
			}
			citizenManager.m_units.m_buffer[unit] = default(CitizenUnit);
			citizenManager.m_units.m_buffer[unit].m_flags = CitizenUnit.Flags.Created | ((i < workCount) ? CitizenUnit.Flags.Work : ((i < workCount + visitCount) ? CitizenUnit.Flags.Visit : CitizenUnit.Flags.Student));
			citizenManager.m_units.m_buffer[unit].m_building = building;
			// The first unit created becomes the chain head; each later unit is linked from the
			// previous one.
			if (last == 0u)
			{
				first = unit;
			}
			else
			{
				citizenManager.m_units.m_buffer[last].m_nextUnit = unit;
			}
			last = unit;
		}
		citizenManager.m_unitCount = (int)citizenManager.m_units.ItemCount() - 1;
		return first;
	}

	// The citizens in the units lose the building as home, workplace or place they visit.
	private void ReleaseUnits(ushort building, uint unit)
	{
		CitizenManager citizenManager = Singleton<CitizenManager>.instance;
		int count = 0;
		while (unit != 0u)
		{
			// The next link is read before the unit is zeroed, which would otherwise lose it.
			uint next = citizenManager.m_units.m_buffer[unit].m_nextUnit;
			for (int i = 0; i < 5; i++)
			{
				uint citizen = citizenManager.m_units.m_buffer[unit].GetCitizen(i);
				if (citizen != 0u)
				{
					ref Citizen data = ref citizenManager.m_citizens.m_buffer[citizen];
					// Only references to this building are cleared; a citizen's links to other
					// buildings stay.
					data.m_homeBuilding = (data.m_homeBuilding == building) ? (ushort)0 : data.m_homeBuilding;
					data.m_workBuilding = (data.m_workBuilding == building) ? (ushort)0 : data.m_workBuilding;
					data.m_visitBuilding = (data.m_visitBuilding == building) ? (ushort)0 : data.m_visitBuilding;
				}
			}
			citizenManager.m_units.m_buffer[unit] = default(CitizenUnit);
			citizenManager.m_units.ReleaseItem(unit);
			unit = next;
			// Caps the walk, so a looped chain is logged and abandoned.
			if (++count > 524288)
			{
				CODebugBase<LogChannel>.Error(LogChannel.Core, "Invalid list detected!\n" + Environment.StackTrace);
				break;
			}
		}
		citizenManager.m_unitCount = (int)citizenManager.m_units.ItemCount() - 1;
	}

	private IEnumerator InitRenderDataImpl()
	{
		Singleton<LoadingManager>.instance.m_loadingProfilerMain.BeginLoading("BuildingManager.InitRenderData");
		// A 4-sided box for square lots and a 16-sided prism for round ones.
		this.m_highlightMesh = BuildingManager.CreateHighlightMesh(4);
		this.m_highlightMesh2 = BuildingManager.CreateHighlightMesh(16);
		// Without a highlight shader in the properties, the material stays null.
		if (this.m_properties != null && this.m_properties.m_highlightShader != null)
		{
			this.m_highlightMaterial = new Material(this.m_properties.m_highlightShader);
		}
		Singleton<LoadingManager>.instance.m_loadingProfilerMain.EndLoading();
		yield return 0;
	}

	// A unit prism (footprint within -0.5..0.5, height 0..1) with the given sides: 4 makes the
	// box of square lots, more the cylinder of round ones. The shader scales it by _BuildingSize.
	private static Mesh CreateHighlightMesh(int sides)
	{
		// 0.70710677 is the square root of 0.5, and with the 45-degree offset the square's corners
		// land at ±0.5. Round lots use radius 0.5. For sides = 4, i = 0 gives the vertex (0.5, 0,
		// 0.5).
		float radius = (sides == 4) ? 0.70710677f : 0.5f;
		float offset = (sides == 4) ? 0.7853982f : 0f;
		Vector3[] vertices = new Vector3[sides * 2];
		int[] triangles = new int[sides * 6];
		for (int i = 0; i < sides; i++)
		{
			float a = offset + (float)i * 6.2831855f / (float)sides;
			vertices[i * 2] = new Vector3(Mathf.Cos(a) * radius, 0f, Mathf.Sin(a) * radius);
			vertices[i * 2 + 1] = new Vector3(Mathf.Cos(a) * radius, 1f, Mathf.Sin(a) * radius);
			// Wraps the last side back to vertex pair 0, so the walls close.
			int next = (i + 1) % sides * 2;
			// Two triangles per side form the wall quad from bottom i, top i, bottom next and top
			// next. The mesh has no top or bottom caps.
			triangles[i * 6] = i * 2;
			triangles[i * 6 + 1] = i * 2 + 1;
			triangles[i * 6 + 2] = next;
			triangles[i * 6 + 3] = next;
			triangles[i * 6 + 4] = i * 2 + 1;
			triangles[i * 6 + 5] = next + 1;
		}
		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.RecalculateBounds();
		return mesh;
	}

	public void TerrainUpdated(TerrainArea heightArea, TerrainArea surfaceArea, TerrainArea zoneArea)
	{
	}

	public void AfterTerrainUpdate(TerrainArea heightArea, TerrainArea surfaceArea, TerrainArea zoneArea)
	{
	}

	public override void GetData(FastList<IDataContainer> data)
	{
		base.GetData(data);
		data.Add(new Data());
	}

	/// <summary>
	/// The buildings' load pass: the buildings stay in memory, and once the saved areas are read
	/// (the district data comes first), each building's AI is told that it was loaded.
	/// </summary>
	public class Data : IDataContainer
	{
		public void Serialize(DataSerializer s)
		{
		}

		public void Deserialize(DataSerializer s)
		{
		}

		public void AfterDeserialize(DataSerializer s)
		{
			Building[] buildings = Singleton<BuildingManager>.instance.m_buildings.m_buffer;
			// Starts at 1 to skip the reserved slot.
			for (int i = 1; i < MAX_BUILDING_COUNT; i++)
			{
				if ((buildings[i].m_flags & (Building.Flags.Created | Building.Flags.Deleted)) == Building.Flags.Created)
				{
					// Passes the save's version so each AI can adapt data written by older
					// formats.
					buildings[i].Info.m_buildingAI.BuildingLoaded((ushort)i, ref buildings[i], s.version);
				}
			}
		}
	}

	void IAudibleManager.PlayAudio(AudioManager.ListenerInfo listenerInfo)
	{
		// Visits every live building once per audio update, and each AI decides whether it plays
		// anything.
		for (int i = 1; i < MAX_BUILDING_COUNT; i++)
		{
			if ((this.m_buildings.m_buffer[i].m_flags & (Building.Flags.Created | Building.Flags.Deleted)) == Building.Flags.Created)
			{
				this.m_buildings.m_buffer[i].Info.m_buildingAI.PlayAudio(listenerInfo, (ushort)i, ref this.m_buildings.m_buffer[i]);
			}
		}
	}

	/// <summary>
	/// These explicit interface members only forward to the base manager's implementations.
	/// </summary>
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

	string IRenderableManager.GetName()
	{
		return base.GetName();
	}

	DrawCallData IRenderableManager.GetDrawCallData()
	{
		return base.GetDrawCallData();
	}

	void IRenderableManager.BeginRendering(RenderManager.CameraInfo cameraInfo)
	{
		base.BeginRendering(cameraInfo);
	}

	void IRenderableManager.EndRendering(RenderManager.CameraInfo cameraInfo)
	{
		base.EndRendering(cameraInfo);
	}

	void IRenderableManager.BeginOverlay(RenderManager.CameraInfo cameraInfo)
	{
		base.BeginOverlay(cameraInfo);
	}

	void IRenderableManager.EndOverlay(RenderManager.CameraInfo cameraInfo)
	{
		base.EndOverlay(cameraInfo);
	}

	void IRenderableManager.UndergroundOverlay(RenderManager.CameraInfo cameraInfo)
	{
		base.UndergroundOverlay(cameraInfo);
	}
}
