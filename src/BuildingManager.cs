/*
 * Draws colored highlight overlays over service buildings for the active info view, and queues
 * loading-time work. BeginOverlayImpl turns the current info mode and sub-mode into a service, an
 * optional sub-service to require, a sub-service to exclude and a level bitmask. It then hands
 * each matching building list to DrawHighlightMeshes. That method filters each building, builds a
 * bounding box clamped to the footprint and widened by any chained sub-buildings, and draws a
 * highlight mesh tinted by the building AI's color. CheckReferences and InitRenderData run their
 * base versions, then queue a coroutine with LoadingManager instead of doing the work inline.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ColossalFramework;
using ColossalFramework.IO;
using ColossalFramework.Math;
using ColossalFramework.Threading;
using UnityEngine;

public partial class BuildingManager : SimulationManagerBase<BuildingManager, BuildingProperties>, ISimulationManager, IRenderableManager, IAudibleManager, ITerrainManager
{
	protected override void BeginOverlayImpl(RenderManager.CameraInfo cameraInfo)
	{
		InfoManager.InfoMode currentMode = Singleton<InfoManager>.instance.CurrentMode;
		// Nothing can be drawn without an active info view and both the highlight mesh and
		// material, so the method stops here.
		if (currentMode == InfoManager.InfoMode.None || this.m_highlightMesh == null || this.m_highlightMaterial == null)
		{
			return;
		}
		InfoManager.SubInfoMode currentSubMode = Singleton<InfoManager>.instance.CurrentSubMode;
		// These defaults mean: with service None nothing is drawn, levels 0 means no level filter,
		// and specificSubService forces an exact sub-service match even when subService is None.
		ItemClass.Service service = ItemClass.Service.None;
		ItemClass.SubService subService = ItemClass.SubService.None;
		ItemClass.SubService disableSubService = ItemClass.SubService.None;
		int levels = 0;
		bool specificSubService = false;
		switch (currentMode)
		{
		case InfoManager.InfoMode.CrimeRate:
			service = ItemClass.Service.PoliceDepartment;
			subService = ItemClass.SubService.None;
			levels = 0;
			break;
		case InfoManager.InfoMode.Education:
			service = ItemClass.Service.Education;
			subService = ItemClass.SubService.None;
			// Any sub-mode not listed keeps levels at 0, so every level passes; PipeWater swaps to
			// the PlayerEducation list, also with no level filter.
			switch (currentSubMode)
			{
			case InfoManager.SubInfoMode.Default:
				levels = 17;
				break;
			case InfoManager.SubInfoMode.WaterPower:
				levels = 18;
				break;
			case InfoManager.SubInfoMode.WindPower:
				levels = 20;
				break;
			case InfoManager.SubInfoMode.LibraryEducation:
				levels = 24;
				break;
			case InfoManager.SubInfoMode.PipeWater:
				service = ItemClass.Service.PlayerEducation;
				break;
			}
			break;
		case InfoManager.InfoMode.Electricity:
			service = ItemClass.Service.Electricity;
			subService = ItemClass.SubService.None;
			levels = 0;
			break;
		case InfoManager.InfoMode.FireSafety:
			service = ItemClass.Service.FireDepartment;
			subService = ItemClass.SubService.None;
			levels = 1;
			break;
		case InfoManager.InfoMode.Garbage:
			service = ItemClass.Service.Garbage;
			subService = ItemClass.SubService.None;
			levels = 3;
			break;
		case InfoManager.InfoMode.Health:
			service = ItemClass.Service.HealthCare;
			subService = ItemClass.SubService.None;
			switch (currentSubMode)
			{
			case InfoManager.SubInfoMode.Default:
				levels = 5;
				break;
			case InfoManager.SubInfoMode.WaterPower:
				levels = 2;
				break;
			}
			break;
		case InfoManager.InfoMode.Transport:
			service = ItemClass.Service.PublicTransport;
			subService = ItemClass.SubService.None;
			disableSubService = ItemClass.SubService.PublicTransportTours;
			levels = 0;
			break;
		case InfoManager.InfoMode.Water:
			service = ItemClass.Service.Water;
			subService = ItemClass.SubService.None;
			levels = 1;
			break;
		case InfoManager.InfoMode.Heating:
			service = ItemClass.Service.Water;
			subService = ItemClass.SubService.None;
			levels = 2;
			break;
		case InfoManager.InfoMode.Wind:
			service = ItemClass.Service.Electricity;
			subService = ItemClass.SubService.None;
			levels = 2;
			break;
		case InfoManager.InfoMode.Entertainment:
			// No service is set before this switch, so an unlisted sub-mode leaves service None
			// and draws nothing.
			switch (currentSubMode)
			{
			case InfoManager.SubInfoMode.WaterPower:
				service = ItemClass.Service.Beautification;
				subService = ItemClass.SubService.None;
				// Combined with subService None, this keeps only Beautification buildings whose
				// own sub-service is None.
				specificSubService = true;
				break;
			case InfoManager.SubInfoMode.Default:
				service = ItemClass.Service.Monument;
				subService = ItemClass.SubService.None;
				break;
			case InfoManager.SubInfoMode.LibraryEducation:
				service = ItemClass.Service.VarsitySports;
				subService = ItemClass.SubService.None;
				break;
			case InfoManager.SubInfoMode.WindPower:
				service = ItemClass.Service.Beautification;
				subService = ItemClass.SubService.BeautificationParks;
				break;
			case InfoManager.SubInfoMode.PipeWater:
				service = ItemClass.Service.Education;
				subService = ItemClass.SubService.None;
				// 24 is binary 11000, so only level indices 3 and 4 pass the bitmask test.
				levels = 24;
				break;
			}
			break;
		case InfoManager.InfoMode.Maintenance:
			service = ItemClass.Service.Road;
			subService = ItemClass.SubService.None;
			switch (currentSubMode)
			{
			case InfoManager.SubInfoMode.Default:
				levels = 2;
				break;
			case InfoManager.SubInfoMode.WaterPower:
				levels = 1;
				break;
			}
			break;
		case InfoManager.InfoMode.Snow:
			service = ItemClass.Service.Road;
			subService = ItemClass.SubService.None;
			switch (currentSubMode)
			{
			case InfoManager.SubInfoMode.Default:
				levels = 8;
				break;
			case InfoManager.SubInfoMode.WaterPower:
				levels = 1;
				break;
			}
			break;
		case InfoManager.InfoMode.EscapeRoutes:
			service = ItemClass.Service.Disaster;
			subService = ItemClass.SubService.None;
			levels = 8;
			break;
		case InfoManager.InfoMode.Radio:
			service = ItemClass.Service.Disaster;
			subService = ItemClass.SubService.None;
			levels = 16;
			break;
		case InfoManager.InfoMode.Destruction:
			service = ItemClass.Service.Disaster;
			subService = ItemClass.SubService.None;
			levels = 2;
			break;
		case InfoManager.InfoMode.DisasterDetection:
			service = ItemClass.Service.Disaster;
			subService = ItemClass.SubService.None;
			levels = 4;
			break;
		case InfoManager.InfoMode.DisasterHazard:
			service = ItemClass.Service.Disaster;
			subService = ItemClass.SubService.None;
			levels = 8;
			break;
		case InfoManager.InfoMode.Tours:
			service = ItemClass.Service.PublicTransport;
			subService = ItemClass.SubService.PublicTransportTours;
			levels = 0;
			break;
		case InfoManager.InfoMode.ParkMaintenance:
			service = ItemClass.Service.Beautification;
			subService = ItemClass.SubService.BeautificationParks;
			levels = 2;
			break;
		case InfoManager.InfoMode.Post:
			service = ItemClass.Service.PublicTransport;
			subService = ItemClass.SubService.PublicTransportPost;
			levels = 0;
			break;
		case InfoManager.InfoMode.Industry:
			service = ItemClass.Service.PlayerIndustry;
			// An unlisted sub-mode leaves subService None here, so every PlayerIndustry building
			// is drawn.
			switch (currentSubMode)
			{
			case InfoManager.SubInfoMode.WaterPower:
				subService = ItemClass.SubService.PlayerIndustryFarming;
				break;
			case InfoManager.SubInfoMode.Default:
				subService = ItemClass.SubService.PlayerIndustryForestry;
				break;
			case InfoManager.SubInfoMode.WindPower:
				subService = ItemClass.SubService.PlayerIndustryOre;
				break;
			case InfoManager.SubInfoMode.PipeWater:
				subService = ItemClass.SubService.PlayerIndustryOil;
				break;
			}
			break;
		}
		if (service != ItemClass.Service.None)
		{
			FastList<ushort> serviceBuildings = this.GetServiceBuildings(service);
			// Exception with WindPower
			if (currentMode == InfoManager.InfoMode.Education && currentSubMode == InfoManager.SubInfoMode.WindPower)
			{
				// The PlayerEducation list is drawn with the same filters as the main list, so
				// levels 20 (binary 10100) keeps only level indices 2 and 4 there as well.
				FastList<ushort> playerSchoolBuildings = this.GetServiceBuildings(ItemClass.Service.PlayerEducation);
				if (playerSchoolBuildings != null)
				{
					this.DrawHighlightMeshes(currentMode, subService, disableSubService, levels, specificSubService, playerSchoolBuildings);
				}
				
			}
			// The lookup can return null, and then nothing is drawn for this service.
			if (serviceBuildings != null)
			{
				this.DrawHighlightMeshes(currentMode, subService, disableSubService, levels, specificSubService, serviceBuildings);
			}
		}
	}
	
	private void DrawHighlightMeshes(InfoManager.InfoMode infoMode, ItemClass.SubService subService, ItemClass.SubService disableSubService, int levels, bool specificSubService, FastList<ushort> buildings)
	{
		for (int i = 0; i < buildings.m_size; i++)
		{
			ushort building = buildings.m_buffer[i];
			BuildingInfo info = this.m_buildings.m_buffer[building].Info;
			// A sub-service filter applies when one was chosen or when specificSubService demands
			// an exact match.
			if ((subService != ItemClass.SubService.None || specificSubService) && info.m_class.m_subService != subService)
			{
				continue;
			}
			if (disableSubService != ItemClass.SubService.None && info.m_class.m_subService == disableSubService)
			{
				continue;
			}
			// Each set bit allows one level index. For example, Education's default 17 is binary
			// 10001, so a level 4 building gives 17 & 16 = 16 and is drawn, while a level 1
			// building gives 17 & 2 = 0 and is skipped.
			if (levels != 0 && (levels & 1 << (int)info.m_class.m_level) == 0)
			{
				continue;
			}
			// The color goes on the shared material per building, before SetPass, so each draw
			// picks up its own building's tint.
			this.m_highlightMaterial.color = info.m_buildingAI.GetColor(building, ref this.m_buildings.m_buffer[building], infoMode);
			int width = this.m_buildings.m_buffer[building].Width;
			int length = this.m_buildings.m_buffer[building].Length;
			Vector3 position;
			Quaternion rotation;
			this.m_buildings.m_buffer[building].CalculateMeshPosition(out position, out rotation);
			Vector3 max = info.m_generatedInfo.m_max;
			Vector3 min = info.m_generatedInfo.m_min;
			// Each footprint cell counts 4 units from the center, so a 3-cell-wide building gives
			// halfWidth 12 and a 24-unit span. The next two lines keep the mesh bounds inside that
			// footprint in x and z.
			float halfWidth = width * 4f;
			float halfLength = length * 4f;
			min = Vector3.Max(min, new Vector3(-halfWidth, 0f, -halfLength));
			max = Vector3.Min(max, new Vector3(halfWidth, 0f, halfLength));
			ushort subBuilding = this.m_buildings.m_buffer[building].m_subBuilding;
			if (subBuilding != 0)
			{
				// Sub-building corners are moved into the parent's local space, so the enlarged
				// box stays aligned with the parent's rotation.
				Quaternion inverseRotation = Quaternion.Inverse(rotation);
				int itemCount = 0;
				while (subBuilding != 0)
				{
					BuildingInfo subInfo = this.m_buildings.m_buffer[subBuilding].Info;
					int subWidth = this.m_buildings.m_buffer[subBuilding].Width;
					int subLength = this.m_buildings.m_buffer[subBuilding].Length;
					Vector3 subPosition;
					Quaternion subRotation;
					this.m_buildings.m_buffer[subBuilding].CalculateMeshPosition(out subPosition, out subRotation);
					Vector3 subMax = subInfo.m_generatedInfo.m_max;
					Vector3 subMin = subInfo.m_generatedInfo.m_min;
					float subHalfWidth = subWidth * 4f;
					float subHalfLength = subLength * 4f;
					subMin = Vector3.Max(subMin, new Vector3(-subHalfWidth, 0f, -subHalfLength));
					subMax = Vector3.Min(subMax, new Vector3(subHalfWidth, 0f, subHalfLength));
					Vector3 corner1 = inverseRotation * (subPosition + subRotation * new Vector3(subMin.x, 0f, subMin.z) - position);
					Vector3 corner2 = inverseRotation * (subPosition + subRotation * new Vector3(subMin.x, 0f, subMax.z) - position);
					Vector3 corner3 = inverseRotation * (subPosition + subRotation * new Vector3(subMax.x, 0f, subMin.z) - position);
					Vector3 corner4 = inverseRotation * (subPosition + subRotation * new Vector3(subMax.x, 0f, subMax.z) - position);
					min = Vector3.Min(min, corner1);
					min = Vector3.Min(min, corner2);
					min = Vector3.Min(min, corner3);
					min = Vector3.Min(min, corner4);
					max = Vector3.Max(max, corner1);
					max = Vector3.Max(max, corner2);
					max = Vector3.Max(max, corner3);
					max = Vector3.Max(max, corner4);
					subBuilding = this.m_buildings.m_buffer[subBuilding].m_subBuilding;
					// This caps the walk along the m_subBuilding chain, so a looped chain logs an
					// error and stops instead of spinning forever.
					if (++itemCount > MAX_BUILDING_COUNT)
					{
						CODebugBase<LogChannel>.Error(LogChannel.Core, "Invalid list detected!\n" + Environment.StackTrace);
						break;
					}
				}
			}
			// The Vector3 difference becomes a Vector4 with w = 0 until the circular flag is
			// written below.
			Vector4 size = max - min;
			if (info.m_circular)
			{
				// A circular building gets a square box sized by its larger horizontal extent.
				size.x = Mathf.Max(size.x, size.z);
				size.z = size.x;
			}
			// The box center is local, so it is rotated into world space; y is zeroed so the shift
			// only moves the mesh sideways from the mesh position.
			Vector3 center = (max + min) * 0.5f;
			center = rotation * center;
			center.y = 0f;
			position += center;
			// A box that is too small falls back to the whole footprint. For a 2x2 building the
			// threshold is 24, against a full footprint of 256. A 4 by 5 box (20) falls back to
			// the building position, a 16 by 16 size and the prefab height.
			if (size.x * size.z < width * length * 6f)
			{
				position = this.m_buildings.m_buffer[building].m_position;
				size = new Vector4(width * 8f, info.m_size.y, length * 8f);
			}
			// w carries a 1 or 0 flag for the shader, telling it whether the building is circular.
			size.w = (float)((!info.m_circular) ? 0 : 1);
			this.m_highlightMaterial.SetVector(this.ID_BuildingSize, size);
			// When SetPass fails the building is skipped and not counted as an overlay call.
			if (this.m_highlightMaterial.SetPass(0))
			{
				Singleton<BuildingManager>.instance.m_drawCallData.m_overlayCalls++;
				if (info.m_circular)
				{
					// Circular buildings use the second highlight mesh; all others use the first.
					Graphics.DrawMeshNow(this.m_highlightMesh2, position, rotation);
				}
				else
				{
					Graphics.DrawMeshNow(this.m_highlightMesh, position, rotation);
				}
			}
		}
	}
	public override void CheckReferences()
	{
		base.CheckReferences();
		// The check runs as a queued loading coroutine, not during this call.
		Singleton<LoadingManager>.instance.QueueLoadingAction(this.CheckReferencesImpl());
	}
	private IEnumerator CheckReferencesImpl()
	{
		Singleton<LoadingManager>.instance.m_loadingProfilerMain.BeginLoading("BuildingManager.CheckReferences");
		int loadedCount = PrefabCollection<BuildingInfo>.LoadedCount();
		for (int i = 0; i < loadedCount; i++)
		{
			BuildingInfo loaded = PrefabCollection<BuildingInfo>.GetLoaded((uint)i);
			// Empty prefab slots are skipped.
			if ((object)loaded != null)
			{
				try
				{
					loaded.CheckReferences();
				}
				catch (PrefabException ex)
				{
					// Only PrefabException is caught. It is logged against the prefab's object and
					// appended to the broken-asset text, and the loop goes on to the next prefab;
					// any other exception propagates.
					CODebugBase<LogChannel>.Error(LogChannel.Core, ex.m_prefabInfo.gameObject.name + ": " + ex.Message + "\n" + ex.StackTrace, ex.m_prefabInfo.gameObject);
					Singleton<LoadingManager>.instance.m_brokenAssets += "\n" + ex.m_prefabInfo.gameObject.name + ": " + ex.Message;
				}
			}
		}
		Singleton<LoadingManager>.instance.m_loadingProfilerMain.EndLoading();
		// The whole loop runs in a single step; the coroutine yields once, only after every prefab
		// has been checked.
		yield return 0;
	}
	public override void InitRenderData()
	{
		base.InitRenderData();
		// As with CheckReferences, the render data work is queued as a loading coroutine after the
		// base setup.
		Singleton<LoadingManager>.instance.QueueLoadingAction(this.InitRenderDataImpl());
	}
}
