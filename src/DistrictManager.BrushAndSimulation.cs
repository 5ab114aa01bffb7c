/*
 * Maintains two 512-by-512 cell grids, one for districts and one for parks, where each cell holds
 * up to four areas with byte weights, and runs the manager's per-frame simulation and park gate
 * checks. A brush stroke goes from ApplyBrush to ModifyCell for each cell it reaches. ModifyCell
 * uses FindIndex and AddAlpha to rewrite the cell's slots and keeps each area's m_totalAlpha in
 * step through EraseDistrict and ErasePark, which release areas whose total runs out; Exchange
 * then puts the heaviest slot first. When a cell's main park changes, prop and tree counts move
 * between parks. Park changes set m_parkGateCheckNeeded, and SimulationStepImpl answers it by
 * calling CheckParkGates, whose gate changes feed SetParkTypeLevel, milestones and the hidden city
 * ad policies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ColossalFramework;
using ColossalFramework.Threading;
using ColossalFramework.PlatformServices;

public partial class DistrictManager : SimulationManagerBase<DistrictManager, DistrictProperties>, ISimulationManager, IRenderableManager
{
	/// <summary>
	/// Moves the prop counts of one grid cell from park src to park dest. The cell's span is turned
	/// into indexes of the 270-by-270 prop grid, whose squares are 64 units wide. For cellX 256,
	/// minX and maxX both come out as 135, because the cell's 19.2 units cover only 0.3 of a prop
	/// square. Only props whose own position maps back to exactly this cell are counted, so props
	/// elsewhere in shared squares stay with their parks.
	/// </summary>
	private void MoveParkProps(int cellX, int cellZ, byte src, byte dest)
	{
		// Clamping to 0..269 keeps a cell at the map edge from indexing past the prop grid.
		int minX = Mathf.Max((int)(((float)cellX - 256f) * 19.2f / 64f + 135f), 0);
		int minZ = Mathf.Max((int)(((float)cellZ - 256f) * 19.2f / 64f + 135f), 0);
		int maxX = Mathf.Min((int)(((float)(cellX - 256 + 1) * 19.2f) / 64f + 135f), 269);
		int maxZ = Mathf.Min((int)(((float)(cellZ - 256 + 1) * 19.2f) / 64f + 135f), 269);

		PropManager propManager = Singleton<PropManager>.instance;
		Array16<PropInstance> props = propManager.m_props;
		ushort[] propGrid = propManager.m_propGrid;
		for (int i = minZ; i <= maxZ; i++)
		{
			for (int j = minX; j <= maxX; j++)
			{
				// Each prop grid square heads a singly linked list through m_nextGridProp, ended
				// by 0.
				ushort propID = propGrid[i * 270 + j];
				int count = 0;
				while (propID != 0)
				{
					// Blocked props are skipped, so they never move between parks.
					if (!props.m_buffer[propID].Blocked)
					{
						Vector3 position = props.m_buffer[propID].Position;
						// Uses the same cell mapping as the district grid, clamped to 0..511, so
						// only props inside this one cell shift.
						int propCellX = Mathf.Clamp((int)(position.x / 19.2f + 256f), 0, 511);
						int propCellZ = Mathf.Clamp((int)(position.z / 19.2f + 256f), 0, 511);
						if (propCellX == cellX && propCellZ == cellZ)
						{
							m_parks.m_buffer[src].m_propCount -= 1;
							m_parks.m_buffer[dest].m_propCount += 1;
						}
					}
					propID = props.m_buffer[propID].m_nextGridProp;
					// Stops a corrupted, looping list: after 65536 steps the walk logs an error
					// and breaks instead of hanging.
					if (++count >= 65536)
					{
						CODebugBase<LogChannel>.Error(LogChannel.Core, "Invalid list detected!\n" + System.Environment.StackTrace);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Does the same as MoveParkProps, for tree counts. The tree grid is 540 by 540 with 32-unit
	/// squares, so cellX 256 gives minX 270 and maxX 270, since 19.2 / 32 = 0.6.
	/// </summary>
	private void MoveParkTrees(int cellX, int cellZ, byte src, byte dest)
	{
		int minX = Mathf.Max((int)(((float)cellX - 256f) * 19.2f / 32f + 270f), 0);
		int minZ = Mathf.Max((int)(((float)cellZ - 256f) * 19.2f / 32f + 270f), 0);
		int maxX = Mathf.Min((int)(((float)(cellX - 256 + 1) * 19.2f) / 32f + 270f), 539);
		int maxZ = Mathf.Min((int)(((float)(cellZ - 256 + 1) * 19.2f) / 32f + 270f), 539);

		TreeManager treeManager = Singleton<TreeManager>.instance;
		Array32<TreeInstance> trees = treeManager.m_trees;
		uint[] treeGrid = treeManager.m_treeGrid;
		for (int i = minZ; i <= maxZ; i++)
		{
			for (int j = minX; j <= maxX; j++)
			{
				uint treeID = treeGrid[i * 540 + j];
				int count = 0;
				while (treeID != 0u)
				{
					// Trees with a GrowState of 0 are not counted.
					if (trees.m_buffer[treeID].GrowState != 0)
					{
						Vector3 position = trees.m_buffer[treeID].Position;
						int treeCellX = Mathf.Clamp((int)(position.x / 19.2f + 256f), 0, 511);
						int treeCellZ = Mathf.Clamp((int)(position.z / 19.2f + 256f), 0, 511);
						if (treeCellX == cellX && treeCellZ == cellZ)
						{
							m_parks.m_buffer[src].m_treeCount -= 1;
							m_parks.m_buffer[dest].m_treeCount += 1;
						}
					}
					treeID = trees.m_buffer[treeID].m_nextGridTree;
					// Loop guard as for props, with a bound of 262144 steps.
					if (++count >= 262144)
					{
						CODebugBase<LogChannel>.Error(LogChannel.Core, "Invalid list detected!\n" + System.Environment.StackTrace);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Picks the slot (1 to 4) that district should use in the cell: the slot already holding it,
	/// or else the slot with the lowest weight, which will be overwritten. Weights are bytes below
	/// the starting 256, so some slot always wins and 0 is never returned. Ties go to the earlier
	/// slot, so weights 200, 55, 0, 0 give slot 3. Callers must check whether the slot really holds
	/// district.
	/// </summary>
	private static int FindIndex(ref DistrictManager.Cell cell, byte district)
	{
		if (cell.m_district1 == district)
			return 1;
		else if (cell.m_district2 == district)
			return 2;
		else if (cell.m_district3 == district)
			return 3;
		else if (cell.m_district4 == district)
			return 4;
		int alpha = 256;
		int result = 0;
		if (cell.m_alpha1 < alpha)
		{
			alpha = (int)cell.m_alpha1;
			result = 1;
		}
		if (cell.m_alpha2 < alpha)
		{
			alpha = (int)cell.m_alpha2;
			result = 2;
		}
		if (cell.m_alpha3 < alpha)
		{
			alpha = (int)cell.m_alpha3;
			result = 3;
		}
		if (cell.m_alpha4 < alpha)
		{
			alpha = (int)cell.m_alpha4;
			result = 4;
		}
		return result;
	}

	private static void AddAlpha(ref DistrictManager.Cell cell, int index, byte district, int alpha, ref int extra1, ref int extra2, ref int extra3, ref int extra4)
	{
		// Routes to the single-slot overload with that slot's own extra counter; an index outside
		// 1..4 changes nothing.
		switch (index)
		{
			case 1:
				DistrictManager.AddAlpha(ref cell.m_district1, ref cell.m_alpha1, district, alpha, ref extra1);
				break;
			case 2:
				DistrictManager.AddAlpha(ref cell.m_district2, ref cell.m_alpha2, district, alpha, ref extra2);
				break;
			case 3:
				DistrictManager.AddAlpha(ref cell.m_district3, ref cell.m_alpha3, district, alpha, ref extra3);
				break;
			case 4:
				DistrictManager.AddAlpha(ref cell.m_district4, ref cell.m_alpha4, district, alpha, ref extra4);
				break;
		}
	}

	/// <summary>
	/// Sets one slot to district at weight alpha and reports in extra how much weight the slot's
	/// existing district lost. If the slot already held that district, extra is the drop, floored
	/// at 0: lowering 200 to 99 gives 101, and a raise gives 0. If the slot is retaken for another
	/// district, extra is 0 and the caller must count the old district's loss itself.
	/// </summary>
	private static void AddAlpha(ref byte cellDistrict, ref byte cellAlpha, byte district, int alpha, ref int extra)
	{
		if ((int)cellDistrict == (int)district)
		{
			extra = Mathf.Max(0, (int)cellAlpha - alpha);
		}
		else
		{
			cellDistrict = district;
			extra = 0;
		}
		cellAlpha = (byte)alpha;
	}

	/// <summary>
	/// Swaps two slots' weights and districts together, so each weight stays with its area.
	/// </summary>
	private static void Exchange(ref byte alpha1, ref byte alpha2, ref byte district1, ref byte district2)
	{
		byte tempAlpha = alpha2;
		byte tempDistrict = district2;
		alpha2 = alpha1;
		district2 = district1;
		alpha1 = tempAlpha;
		district1 = tempDistrict;
	}

	/// <summary>
	/// Takes amount off a district's total weight. A district whose total would reach or pass zero
	/// is released, except district 0, which is never released and only has its total set to 0.
	/// </summary>
	private void EraseDistrict(byte district, ref District data, uint amount)
	{
		if (amount >= data.m_totalAlpha)
		{
			if (district == 0)
			{
				data.m_totalAlpha = 0u;
			}
			else
			{
				this.ReleaseDistrictImplementation(district, ref this.m_districts.m_buffer[(int)district]);
			}
		}
		else
		{
			data.m_totalAlpha -= amount;
		}
	}

	/// <summary>
	/// Works as EraseDistrict does, for park totals and park 0.
	/// </summary>
	private void ErasePark(byte park, ref DistrictPark data, uint amount)
	{
		if (amount >= data.m_totalAlpha)
		{
			if (park == 0)
			{
				data.m_totalAlpha = 0u;
			}
			else
			{
				this.ReleaseParkImplementation(park, ref this.m_parks.m_buffer[(int)park]);
			}
		}
		else
		{
			data.m_totalAlpha -= amount;
		}
	}

	/// <summary>
	/// Applies one brush stroke to the district grid, or to the park grid when parks is true: every
	/// cell whose centre lies within radius of position (on the ground plane) is painted with area,
	/// at full weight inside and fading out over one cell at the edge. Area 0 is the empty area, so
	/// painting it erases. An area emptied by the stroke is released, and the overlay, the labels
	/// and (for parks) the gates and the buildings whose park changed are refreshed.
	/// </summary>
	public void ApplyBrush(bool parks, Vector3 position, float radius, byte area)
	{
		// Painting an area slot that is not in use (flags None) does nothing; area 0 always passes
		// this check.
		if (area != 0 && (parks ? (this.m_parks.m_buffer[(int)area].m_flags == DistrictPark.Flags.None) : (this.m_districts.m_buffer[(int)area].m_flags == District.Flags.None)))
		{
			return;
		}
		// Bounding square of the brush in grid cells, clamped to the 512-by-512 grid; world
		// coordinate 0 maps to cell 256.
		int minX = Mathf.Max((int)((position.x - radius) / DISTRICTGRID_CELL_SIZE + 256f), 0);
		int minZ = Mathf.Max((int)((position.z - radius) / DISTRICTGRID_CELL_SIZE + 256f), 0);
		int maxX = Mathf.Min((int)((position.x + radius) / DISTRICTGRID_CELL_SIZE + 256f), 511);
		int maxZ = Mathf.Min((int)((position.z + radius) / DISTRICTGRID_CELL_SIZE + 256f), 511);
		// For park strokes, buildings and their parks are captured before any cell changes, so
		// ParkAreaChanged can compare them afterwards.
		List<KeyValuePair<ushort, byte>> buildings = parks ? this.FindParkBuildings(minX, minZ, maxX, maxZ) : null;
		bool modified = false;
		for (int z = minZ; z <= maxZ; z++)
		{
			for (int x = minX; x <= maxX; x++)
			{
				// Offset from the brush centre to this cell's centre, which sits half a cell past
				// the cell's lower corner.
				float dx = ((float)x - 256f + 0.5f) * DISTRICTGRID_CELL_SIZE - position.x;
				float dz = ((float)z - 256f + 0.5f) * DISTRICTGRID_CELL_SIZE - position.z;
				float distance = Mathf.Sqrt(dx * dx + dz * dz);
				// Weight falls from 255 to 0 as distance goes from half a cell inside the radius
				// to half a cell outside it. At distance equal to radius the term is 127.5, which
				// rounds to 128. A quarter cell inside gives 63.75 + 127.5 = 191.25, so 191.
				int alpha = Mathf.Clamp(Mathf.RoundToInt((radius - distance) / DISTRICTGRID_CELL_SIZE * 255f + 127.5f), 0, 255);
				// Cells the brush does not reach are skipped; ModifyCell returns true only when it
				// changed the cell.
				if (alpha != 0 && this.ModifyCell(parks, x, z, area, alpha))
				{
					modified = true;
				}
			}
		}
		if (modified)
		{
			if (parks)
			{
				// Only the touched rectangle is marked as modified. Park strokes also flag a gate
				// recheck for SimulationStepImpl and tell buildings whose park changed.
				this.ParksAreaModified(minX, minZ, maxX, maxZ, true);
				this.ParkNamesModified();
				this.m_parkGateCheckNeeded = true;
				this.ParkAreaChanged(buildings);
			}
			else
			{
				this.AreaModified(minX, minZ, maxX, maxZ, true);
				this.NamesModified();
			}
		}
	}

	/// <summary>
	/// The buildings standing on the cells of the rectangle, each with the park it is in.
	/// </summary>
	private List<KeyValuePair<ushort, byte>> FindParkBuildings(int minX, int minZ, int maxX, int maxZ)
	{
		List<KeyValuePair<ushort, byte>> result = new List<KeyValuePair<ushort, byte>>();
		Building[] buildings = Singleton<BuildingManager>.instance.m_buildings.m_buffer;
		// Starts at 1 because this code uses building id 0 as "no building". Every building is
		// scanned, and only those created, not deleted, and on a cell inside the rectangle are
		// kept.
		for (int i = 1; i < buildings.Length; i++)
		{
			Vector3 position = buildings[i].m_position;
			int x = Mathf.Clamp((int)(position.x / DISTRICTGRID_CELL_SIZE + 256f), 0, 511);
			int z = Mathf.Clamp((int)(position.z / DISTRICTGRID_CELL_SIZE + 256f), 0, 511);
			if ((buildings[i].m_flags & (Building.Flags.Created | Building.Flags.Deleted)) == Building.Flags.Created && x >= minX && x <= maxX && z >= minZ && z <= maxZ)
			{
				result.Add(new KeyValuePair<ushort, byte>((ushort)i, this.GetPark(position)));
			}
		}
		return result;
	}

	/// <summary>
	/// Tells each of the buildings found before a change of the park grid whose park changed.
	/// </summary>
	private void ParkAreaChanged(List<KeyValuePair<ushort, byte>> found)
	{
		Building[] buildings = Singleton<BuildingManager>.instance.m_buildings.m_buffer;
		foreach (KeyValuePair<ushort, byte> item in found)
		{
			// The park is looked up again now that the grid has changed; only a difference from
			// the stored park reaches the building's AI, old park first.
			byte park = this.GetPark(buildings[item.Key].m_position);
			if (park != item.Value)
			{
				buildings[item.Key].Info.m_buildingAI.ParkAreaChanged(item.Key, ref buildings[item.Key], item.Value, park);
			}
		}
	}

	/// <summary>
	/// Raises the weight of area in one cell to at least alpha. The other slots give up weight in
	/// proportion to what they hold, so the four weights still add up to 255; a slot retaken for the
	/// area loses its old area's whole weight. The totals follow, and the heaviest slot is moved
	/// first, since it is the cell's area. Returns false when the cell already had that weight.
	/// </summary>
	private bool ModifyCell(bool parks, int x, int z, byte area, int alpha)
	{
		// Works on a reference into the chosen grid, so every AddAlpha below writes the live cell
		// at index z * 512 + x.
		ref DistrictManager.Cell cell = ref (parks ? ref this.m_parkGrid[z * 512 + x] : ref this.m_districtGrid[z * 512 + x]);
		// The cell's main area before the change, compared at the end to decide whether prop and
		// tree counts move.
		byte oldArea = cell.m_district1;
		int index = DistrictManager.FindIndex(ref cell, area);
		// Snapshots of the slots before any writes; later steps read these old values, not the
		// updated cell.
		byte[] areas = new byte[] { cell.m_district1, cell.m_district2, cell.m_district3, cell.m_district4 };
		int[] alphas = new int[] { cell.m_alpha1, cell.m_alpha2, cell.m_alpha3, cell.m_alpha4 };
		// current is the area's present weight, or 0 when FindIndex handed back a slot belonging
		// to another area.
		int current = (areas[index - 1] == area) ? alphas[index - 1] : 0;
		// A stroke only ever raises an area's weight, never lowers it.
		if (alpha <= current)
		{
			return false;
		}
		// rest is the weight held by the three other slots.
		int rest = 0;
		for (int i = 0; i < 4; i++)
		{
			if (i != index - 1)
			{
				rest += alphas[i];
			}
		}
		int[] extra = new int[4];
		// When the other slots hold more than is left after alpha, each nonzero one is scaled down
		// to target in proportion, rounding down. Example: painting area C at 128 into a cell
		// holding A 200, B 55 and an empty slot. Target is 127, A becomes 200 * 127 / 255 = 99, B
		// becomes 55 * 127 / 255 = 27, and kept is 126.
		if (rest > 255 - alpha)
		{
			int target = 255 - alpha;
			int kept = 0;
			for (int i = 0; i < 4; i++)
			{
				if (i != index - 1 && alphas[i] != 0)
				{
					int newAlpha = alphas[i] * target / rest;
					// The slot keeps its area, so extra[i] records what it lost; for A that is 200
					// - 99 = 101.
					DistrictManager.AddAlpha(ref cell, i + 1, areas[i], newAlpha, ref extra[0], ref extra[1], ref extra[2], ref extra[3]);
					kept += newAlpha;
				}
			}
			rest = kept;
		}
		// The area takes all the weight left, which is never less than alpha. In the example, slot
		// 3 becomes C at 255 - 126 = 129, absorbing the rounding loss.
		DistrictManager.AddAlpha(ref cell, index, area, 255 - rest, ref extra[0], ref extra[1], ref extra[2], ref extra[3]);
		if (parks)
		{
			// The area's total grows by its gain in this cell, 129 - 0 in the example.
			this.m_parks.m_buffer[(int)area].m_totalAlpha += (uint)(255 - rest - current);
		}
		else
		{
			this.m_districts.m_buffer[(int)area].m_totalAlpha += (uint)(255 - rest - current);
		}
		for (int i = 0; i < 4; i++)
		{
			// The retaken slot's old area loses all it had there; the others lose what AddAlpha
			// took from them.
			int amount = (i == index - 1) ? ((areas[i] != area) ? alphas[i] : 0) : extra[i];
			// Any nonzero loss goes to ErasePark or EraseDistrict, which may release the losing
			// area.
			if (amount != 0)
			{
				if (parks)
				{
					this.ErasePark(areas[i], ref this.m_parks.m_buffer[(int)areas[i]], (uint)amount);
				}
				else
				{
					this.EraseDistrict(areas[i], ref this.m_districts.m_buffer[(int)areas[i]], (uint)amount);
				}
			}
		}
		// Brings the heaviest slot into slot 1, the slot read as the cell's area; slots 2 to 4 are
		// not sorted among themselves. In the example, C at 129 in slot 3 outweighs A at 99, so
		// the two swap.
		if (cell.m_alpha2 > cell.m_alpha1)
		{
			DistrictManager.Exchange(ref cell.m_alpha1, ref cell.m_alpha2, ref cell.m_district1, ref cell.m_district2);
		}
		if (cell.m_alpha3 > cell.m_alpha1)
		{
			DistrictManager.Exchange(ref cell.m_alpha1, ref cell.m_alpha3, ref cell.m_district1, ref cell.m_district3);
		}
		if (cell.m_alpha4 > cell.m_alpha1)
		{
			DistrictManager.Exchange(ref cell.m_alpha1, ref cell.m_alpha4, ref cell.m_district1, ref cell.m_district4);
		}
		// When the cell's main park changed, props and trees in the cell are recounted from the
		// old park to the new one.
		if (parks && cell.m_district1 != oldArea)
		{
			this.MoveParkProps(x, z, oldArea, cell.m_district1);
			this.MoveParkTrees(x, z, oldArea, cell.m_district1);
		}
		return true;
	}

	/// <summary>
	/// Frees a district slot that is in use. Its instance is released, its flags and total are
	/// cleared and the slot is returned to the array. m_districtCount is then set to one less than
	/// the array's in-use count.
	/// </summary>
	private void ReleaseDistrictImplementation(byte district, ref District data)
	{
		if (data.m_flags != District.Flags.None)
		{
			InstanceID id = default(InstanceID);
			id.District = district;
			Singleton<InstanceManager>.instance.ReleaseInstance(id);
			data.m_flags = District.Flags.None;
			data.m_totalAlpha = 0u;
			this.m_districts.ReleaseItem(district);
			this.m_districtCount = (int)(this.m_districts.ItemCount() - 1u);
		}
	}

	/// <summary>
	/// Hands every cell weight of the park to park 0 and frees the slot. Park 0 is never released.
	/// </summary>
	public void ReleasePark(byte park)
	{
		if (park == 0 || this.m_parks.m_buffer[(int)park].m_flags == DistrictPark.Flags.None)
		{
			return;
		}
		int extra = 0;
		// Buildings are captured over the whole grid before any cell changes, for ParkAreaChanged.
		List<KeyValuePair<ushort, byte>> buildings = this.FindParkBuildings(0, 0, 511, 511);
		for (int i = 0; i < this.m_parkGrid.Length; i++)
		{
			// FindIndex may hand back a slot of another area, so the area == park test below
			// filters those out.
			int index = DistrictManager.FindIndex(ref this.m_parkGrid[i], park);
			DistrictManager.Cell cell = this.m_parkGrid[i];
			byte alpha = (index == 1) ? cell.m_alpha1 : ((index == 2) ? cell.m_alpha2 : ((index == 3) ? cell.m_alpha3 : cell.m_alpha4));
			byte area = (index == 1) ? cell.m_district1 : ((index == 2) ? cell.m_district2 : ((index == 3) ? cell.m_district3 : cell.m_district4));
			if (area == park && alpha != 0)
			{
				// Retags the slot to area 0 at the same weight. AddAlpha with a different district
				// leaves extra at 0, so the shared scratch variable is simply discarded.
				DistrictManager.AddAlpha(ref this.m_parkGrid[i], index, 0, alpha, ref extra, ref extra, ref extra, ref extra);
				// Park 0's total grows by this weight; the released park's own total is cleared
				// later by ReleaseParkImplementation.
				this.m_parks.m_buffer[0].m_totalAlpha += alpha;
				// Only slot 1 is the cell's main park, so only then do props and trees change
				// park; i & 511 is x and i >> 9 is z.
				if (index == 1)
				{
					this.MoveParkProps(i & 511, i >> 9, park, 0);
					this.MoveParkTrees(i & 511, i >> 9, park, 0);
				}
			}
		}
		this.ParkAreaChanged(buildings);
		this.ReleaseParkImplementation(park, ref this.m_parks.m_buffer[(int)park]);
		this.ParksAreaModified(0, 0, 511, 511, true);
		this.ParkNamesModified();
		this.m_parkGateCheckNeeded = true;
	}

	/// <summary>
	/// Frees a park slot that is in use. Its type and level are first set to None, which relocks
	/// its milestone and refreshes hidden policies. Then its instance, flags and total are cleared
	/// and the slot is returned, leaving m_parkCount one less than the in-use count.
	/// </summary>
	private void ReleaseParkImplementation(byte park, ref DistrictPark data)
	{
		if (data.m_flags != DistrictPark.Flags.None)
		{
			this.SetParkTypeLevel(park, DistrictPark.ParkType.None, DistrictPark.ParkLevel.None);

			InstanceID id = default(InstanceID);
			id.Park = park;
			Singleton<InstanceManager>.instance.ReleaseInstance(id);
			data.m_flags = DistrictPark.Flags.None;
			data.m_totalAlpha = 0u;
			this.m_parks.ReleaseItem(park);
			this.m_parkCount = (int)(this.m_parks.ItemCount() - 1u);
		}
	}

	protected override void SimulationStepImpl(int subStep)
	{
		if (subStep != 0)
		{
			// Districts are stepped in 256 slices, one per frame, chosen by the low 8 bits of the
			// frame index. With N = MAX_DISTRICT_COUNT, frame f covers f * N >> 8 up to (f + 1) *
			// N >> 8, exclusive, so every index is stepped once every 256 frames. If N were 512,
			// frame 3 would cover 6 and 7. Substep 0 skips this.
			int districtFrame = (int)(Singleton<SimulationManager>.instance.m_currentFrameIndex & 255u);
			int districtFrameStart = districtFrame * MAX_DISTRICT_COUNT >> 8;
			int districtFrameEnd = (districtFrame + 1) * MAX_DISTRICT_COUNT >> 8;
			for (int i = districtFrameStart; i < districtFrameEnd; i++)
			{
				if ((m_districts.m_buffer[i].m_flags & District.Flags.Created) != District.Flags.None)
				{
					m_districts.m_buffer[i].SimulationStep((byte)i);
				}
			}
		}

		if (subStep != 0)
		{
			// Parks use the same slicing as districts.
			int parkFrame = (int)(Singleton<SimulationManager>.instance.m_currentFrameIndex & 255u);
			int parkFrameStart = parkFrame * MAX_DISTRICT_COUNT >> 8;
			int parkFrameEnd = (parkFrame + 1) * MAX_DISTRICT_COUNT >> 8;
			for (int i = parkFrameStart; i < parkFrameEnd; i++)
			{
				if ((m_parks.m_buffer[i].m_flags & DistrictPark.Flags.Created) != DistrictPark.Flags.None)
				{
					m_parks.m_buffer[i].SimulationStep((byte)i);
				}
			}

			// Once per 256-frame cycle, on frame 1, student and academic works counts of all
			// created campus parks are summed for the achievement checks.
			if (parkFrame == 1)
			{
				uint campusStudents = 0u;
				int campusWorks = 0;
				for (int p = 0; p < MAX_DISTRICT_COUNT; p++)
				{
					if ((this.m_parks.m_buffer[p].m_flags & DistrictPark.Flags.Created) != DistrictPark.Flags.None && this.m_parks.m_buffer[p].IsCampus)
					{
						campusStudents += this.m_parks.m_buffer[p].m_studentCount;
						campusWorks += this.m_parks.m_buffer[p].m_academicWorksData.m_worksCount;
					}
				}

				if (campusStudents >= 15000u && Singleton<SimulationManager>.instance.m_metaData.m_disableAchievements != SimulationMetaData.MetaBool.True)
				{
					// The unlock is posted through ThreadHelper.dispatcher rather than run in this
					// step, and only unlocks an achievement not yet achieved.
					ThreadHelper.dispatcher.Dispatch(delegate {
							if (!PlatformService.achievements["GraduationNation"].achieved)
							{
								PlatformService.achievements["GraduationNation"].Unlock();
							}
						}
					);
				}
				// Same check for a total of 100 or more academic works.
				if (campusWorks >= 100 && Singleton<SimulationManager>.instance.m_metaData.m_disableAchievements != SimulationMetaData.MetaBool.True)
				{
					ThreadHelper.dispatcher.Dispatch(delegate {
							if (!PlatformService.achievements["AcademicScholar"].achieved)
							{
								PlatformService.achievements["AcademicScholar"].Unlock();
							}
						}
					);
				}
			}
		}

		// Deferred gate check requested by brush strokes and park releases; CheckParkGates clears
		// the flag when it finishes.
		if (m_parkGateCheckNeeded)
		{
			CheckParkGates();
		}

		GuideController properties = Singleton<GuideManager>.instance.m_properties;
		// Guide hints run on substeps 0 and 1 only and are keyed to the low 8 bits of the tick
		// index, so each hint below is considered once per 256 ticks at its own tick. Hints for
		// expansions also need the expansion to be supported.
		if (subStep <= 1 && properties != null)
		{
			int tickIndex = (int)(Singleton<SimulationManager>.instance.m_currentTickIndex & 255u);
			switch (tickIndex)
			{
				case 75:
					if (Singleton<UnlockManager>.instance.Unlocked(UnlockManager.Feature.Districts))
					{
						m_districtsNotUsed.Activate(properties.m_districtsNotUsed);
					}
					break;
				case 141:
					if (Singleton<LoadingManager>.instance.SupportsExpansion(ICities.Expansion.Parks) && Singleton<UnlockManager>.instance.Unlocked(UnlockManager.Feature.ParkAreas))
					{
						m_parkAreasNotUsed.Activate(properties.m_parkAreasNotUsed);
					}
					break;
				case 193:
					if (Singleton<LoadingManager>.instance.SupportsExpansion(ICities.Expansion.Industry) && Singleton<UnlockManager>.instance.Unlocked(UnlockManager.Feature.IndustryAreas))
					{
						m_industryAreasNotUsed.Activate(properties.m_industryAreasNotUsed);
					}
					break;
				case 215:
					if (Singleton<LoadingManager>.instance.SupportsExpansion(ICities.Expansion.Campuses) && Singleton<UnlockManager>.instance.Unlocked(UnlockManager.Feature.CampusAreas))
					{
						m_campusAreasNotUsed.Activate(properties.m_campusAreaNotUsed);
					}
					break;
				case 231:
					if (Singleton<UnlockManager>.instance.Unlocked(UnlockManager.Feature.Policies))
					{
						m_policiesNotUsed.Activate(properties.m_policiesNotUsed);
					}
					break;
			}

			// Uses the same slicing as above, written with an inclusive end so the slots match.
			// Parks with any flags set, not only Created, get their guide updated.
			int frameStart = tickIndex * MAX_DISTRICT_COUNT >> 8;
			int frameEnd = ((tickIndex + 1) * MAX_DISTRICT_COUNT >> 8) - 1;
			for (int i = frameStart; i <= frameEnd; i++)
			{
				if (this.m_parks.m_buffer[i].m_flags != DistrictPark.Flags.None)
				{
					this.m_parks.m_buffer[i].UpdateGuide(properties);
				}
			}
		}
	}

	/// <summary>
	/// Rechecks park gates and dependent buildings against the current park grid. First, a park
	/// drops a main gate that is gone or no longer inside it and falls back to level 1 of its
	/// category, a campus also being reset; lost random gates are dropped too. Next, main gates and
	/// main buildings claim their parks before the ordinary gates and buildings of the same
	/// service, which read the park's main gate and type. Last, museums and campus arenas are
	/// refreshed, the flag is cleared, and names are redrawn if a main gate changed.
	/// </summary>
	public void CheckParkGates()
	{
		BuildingManager buildingManager = Singleton<BuildingManager>.instance;

		bool namesUpdated = false;

		for (int i = 0; i < MAX_DISTRICT_COUNT; i++)
		{
			if ((this.m_parks.m_buffer[i].m_flags & DistrictPark.Flags.Created) != DistrictPark.Flags.None)
			{
				ushort mainGate = this.m_parks.m_buffer[i].m_mainGate;
				if (mainGate != 0)
				{
					// A gate building that is not created, or is deleted, no longer counts.
					if ((buildingManager.m_buildings.m_buffer[mainGate].m_flags & (Building.Flags.Created | Building.Flags.Deleted)) != Building.Flags.Created)
					{
						this.m_parks.m_buffer[i].m_mainGate = 0;
						namesUpdated = true;
						if (m_parks.m_buffer[i].IsIndustry)
							this.SetParkTypeLevel((byte)i, DistrictPark.ParkType.Industry, DistrictPark.ParkLevel.Level1);
						else if (m_parks.m_buffer[i].IsCampus)
						{
							this.SetParkTypeLevel((byte)i, DistrictPark.ParkType.GenericCampus, DistrictPark.ParkLevel.Level1);
							this.m_parks.m_buffer[i].ResetCampus((byte)i);
                        }
						else
							this.SetParkTypeLevel((byte)i, DistrictPark.ParkType.Generic, DistrictPark.ParkLevel.Level1);
					}
					else
					{
						// A gate still standing but now painted out of its park is dropped as
						// well.
						byte park = this.GetPark(buildingManager.m_buildings.m_buffer[mainGate].m_position);
						if (park != i)
						{
							this.m_parks.m_buffer[i].m_mainGate = 0;
							namesUpdated = true;
							if (m_parks.m_buffer[i].IsIndustry)
								this.SetParkTypeLevel((byte)i, DistrictPark.ParkType.Industry, DistrictPark.ParkLevel.Level1);
							else if (m_parks.m_buffer[i].IsCampus)
							{
								this.SetParkTypeLevel((byte)i, DistrictPark.ParkType.GenericCampus, DistrictPark.ParkLevel.Level1);
								this.m_parks.m_buffer[i].ResetCampus((byte)i);
                            }
							else
								this.SetParkTypeLevel((byte)i, DistrictPark.ParkType.Generic, DistrictPark.ParkLevel.Level1);
						}
					}
				}

				ushort randomGate = this.m_parks.m_buffer[i].m_randomGate;
				if (randomGate != 0)
				{
					// Losing a random gate only clears it; the park's type stays.
					if ((buildingManager.m_buildings.m_buffer[randomGate].m_flags & (Building.Flags.Created | Building.Flags.Deleted)) != Building.Flags.Created)
					{
						this.m_parks.m_buffer[i].m_randomGate = 0;
					}
					else
					{
						byte randomGatePark = this.GetPark(buildingManager.m_buildings.m_buffer[randomGate].m_position);
						if (randomGatePark != i)
						{
							this.m_parks.m_buffer[i].m_randomGate = 0;
						}
					}
				}
			}
		}

		FastList<ushort> beautificationBuildings = buildingManager.GetServiceBuildings(ItemClass.Service.Beautification);
		for (int i = 0; i < beautificationBuildings.m_size; i++)
		{
			ushort buildingID = beautificationBuildings.m_buffer[i];
			BuildingInfo info = buildingManager.m_buildings.m_buffer[buildingID].Info;
			if (info != null)
			{
				ParkGateAI parkGateAI = info.m_buildingAI as ParkGateAI;
				if (parkGateAI != null && parkGateAI.m_mainGate)
				{
					this.CheckParkGate(buildingID, ref buildingManager.m_buildings.m_buffer[buildingID], parkGateAI.m_parkType, parkGateAI.m_mainGate, ref namesUpdated);
				}
			}
		}
		// Second pass: ordinary gates and park buildings now see the main gates set in the first
		// pass.
		for (int j = 0; j < beautificationBuildings.m_size; j++)
		{
			ushort buildingID = beautificationBuildings.m_buffer[j];
			BuildingInfo info = buildingManager.m_buildings.m_buffer[buildingID].Info;
			if (info != null)
			{
				ParkGateAI parkGateAI = info.m_buildingAI as ParkGateAI;
				if (parkGateAI != null && !parkGateAI.m_mainGate)
				{
					this.CheckParkGate(buildingID, ref buildingManager.m_buildings.m_buffer[buildingID], parkGateAI.m_parkType, parkGateAI.m_mainGate, ref namesUpdated);
				}
				ParkBuildingAI parkBuildingAI = info.m_buildingAI as ParkBuildingAI;
				if (parkBuildingAI != null)
				{
					this.CheckParkBuilding(buildingID, ref buildingManager.m_buildings.m_buffer[buildingID]);
				}
			}
		}

		FastList<ushort> industryBuildings = buildingManager.GetServiceBuildings(ItemClass.Service.PlayerIndustry);
		for (int k = 0; k < industryBuildings.m_size; k++)
		{
			ushort buildingID = industryBuildings.m_buffer[k];
			BuildingInfo info = buildingManager.m_buildings.m_buffer[buildingID].Info;
			if (info != null)
			{
				MainIndustryBuildingAI mainIndustryBuildingAI = info.m_buildingAI as MainIndustryBuildingAI;
				if (mainIndustryBuildingAI != null)
				{
					// Main industry buildings act as the main gates of industry areas and set the
					// area's type.
					this.CheckParkGate(buildingID, ref buildingManager.m_buildings.m_buffer[buildingID], mainIndustryBuildingAI.m_industryType, true, ref namesUpdated);
				}
			}
		}
		for (int l = 0; l < industryBuildings.m_size; l++)
		{
			ushort buildingID = industryBuildings.m_buffer[l];
			BuildingInfo info = buildingManager.m_buildings.m_buffer[buildingID].Info;
			if (info != null)
			{
				IndustryBuildingAI industryBuildingAI = info.m_buildingAI as IndustryBuildingAI;
				if (industryBuildingAI != null)
				{
					// Runs after the main buildings so the area type it compares against is
					// current.
					this.CheckIndustryBuilding(buildingID, ref buildingManager.m_buildings.m_buffer[buildingID], industryBuildingAI.m_industryType);
				}
			}
		}

		FastList<ushort> educationBuildings = buildingManager.GetServiceBuildings(ItemClass.Service.PlayerEducation);
		for (int m = 0; m < educationBuildings.m_size; m++)
		{
			ushort buildingID = educationBuildings.m_buffer[m];
			BuildingInfo info = buildingManager.m_buildings.m_buffer[buildingID].Info;
			if (info != null)
			{
				MainCampusBuildingAI mainCampusBuildingAI = info.m_buildingAI as MainCampusBuildingAI;
				if (mainCampusBuildingAI != null)
				{
					// Main campus buildings act as the main gates of campus areas.
					this.CheckParkGate(buildingID, ref buildingManager.m_buildings.m_buffer[buildingID], mainCampusBuildingAI.m_campusType, true, ref namesUpdated);
				}
			}
		}
		for (int n = 0; n < educationBuildings.m_size; n++)
		{
			ushort buildingID = educationBuildings.m_buffer[n];
			BuildingInfo info = buildingManager.m_buildings.m_buffer[buildingID].Info;
			if (info != null)
			{
				CampusBuildingAI campusBuildingAI = info.m_buildingAI as CampusBuildingAI;
				if (campusBuildingAI != null)
				{
					this.CheckCampusBuilding(buildingID, ref buildingManager.m_buildings.m_buffer[buildingID], campusBuildingAI.m_campusType);
				}
			}
		}

		FastList<ushort> monumentBuildings = buildingManager.GetServiceBuildings(ItemClass.Service.Monument);
		for (int index = 0; index < monumentBuildings.m_size; index++)
		{
			ushort buildingID = monumentBuildings.m_buffer[index];
			BuildingInfo info = buildingManager.m_buildings.m_buffer[buildingID].Info;
			if (info != null)
			{
				MuseumAI museumAI = info.m_buildingAI as MuseumAI;
				if (museumAI != null)
				{
					museumAI.CheckRoadAccess(buildingID, ref buildingManager.m_buildings.m_buffer[buildingID]);
				}
			}
		}

		FastList<ushort> varsityBuildings = buildingManager.GetServiceBuildings(ItemClass.Service.VarsitySports);
		for (int index = 0; index < varsityBuildings.m_size; index++)
		{
			ushort buildingID = varsityBuildings.m_buffer[index];
			BuildingInfo info = buildingManager.m_buildings.m_buffer[buildingID].Info;
			Vector3 position = buildingManager.m_buildings.m_buffer[buildingID].m_position;
			// Only arenas standing in a campus area are updated.
			byte arenaPark = this.GetPark(position);
			if (info != null && this.m_parks.m_buffer[arenaPark].IsCampus)
			{
				VarsitySportsArenaAI varsitySportsArenaAI = info.m_buildingAI as VarsitySportsArenaAI;
				if (varsitySportsArenaAI != null)
				{
					varsitySportsArenaAI.AreaUpdated(arenaPark, buildingID, ref buildingManager.m_buildings.m_buffer[buildingID]);
				}
			}
		}

		this.m_parkGateCheckNeeded = false;

		if (namesUpdated)
		{
			this.ParkNamesModified();
		}
	}

	/// <summary>
	/// Matches one gate-like building to the park under it and sets its problems. The park is
	/// treated as none when its park-or-not kind differs from the building type's. A main gate
	/// claims the park when the park has no main gate or already has this one, and then sets the
	/// park's type at its current level. When another building holds the main gate, this one is
	/// treated as outside any park.
	/// </summary>
	private void CheckParkGate(ushort buildingID, ref Building buildingData, DistrictPark.ParkType type, bool isMainGate, ref bool namesUpdated)
	{
		if ((buildingData.m_flags & (Building.Flags.Created | Building.Flags.Deleted)) != Building.Flags.Created)
			return;
		byte park = this.GetPark(buildingData.m_position);
		ushort mainGate = 0;
		if (park != 0 && DistrictPark.IsParkType(type) != this.m_parks.m_buffer[(int)park].IsPark)
		{
			park = 0;
		}
		if (park != 0)
		{
			mainGate = this.m_parks.m_buffer[(int)park].m_mainGate;
			if (isMainGate)
			{
				if (mainGate == 0 || mainGate == buildingID)
				{
					mainGate = buildingID;
					// For a nonzero buildingID this is true exactly when the park had no main gate
					// yet.
					if ((this.m_parks.m_buffer[(int)park].m_mainGate == 0) != (buildingID == 0))
					{
						namesUpdated = true;
					}
					this.m_parks.m_buffer[(int)park].m_mainGate = buildingID;
					if (this.m_parks.m_buffer[(int)park].m_parkType != type)
					{
						namesUpdated = true;
						this.SetParkTypeLevel(park, type, this.m_parks.m_buffer[(int)park].m_parkLevel);
					}
				}
				else if (mainGate != buildingID)
				{
					park = 0;
				}
			}
		}
		Notification.Problem problems = buildingData.m_problems;
		// Park gates: inside a park with a main gate both problems clear, in a park without one
		// only NoMainGate shows, and outside any park only NoPark shows.
		if (DistrictPark.IsParkType(type))
		{
			if (park != 0 && mainGate != 0)
			{
				buildingData.m_problems = Notification.RemoveProblems(buildingData.m_problems, Notification.Problem.NoPark | Notification.Problem.NoMainGate);
			}
			else if (park != 0)
			{
				buildingData.m_problems = Notification.AddProblems(Notification.RemoveProblems(buildingData.m_problems, Notification.Problem.NoPark), Notification.Problem.NoMainGate);
			}
			else
			{
				buildingData.m_problems = Notification.AddProblems(Notification.RemoveProblems(buildingData.m_problems, Notification.Problem.NoMainGate), Notification.Problem.NoPark);
			}
		}
		else
		{
			// Industry and campus main buildings carry one problem, NoIndustryArea or
			// NoCampusArea, which is set exactly when no matching area was found.
			Notification.Problem problem = (!DistrictPark.IsIndustryType(type)) ? Notification.Problem.NoCampusArea : Notification.Problem.NoIndustryArea;
			if (park != 0)
			{
				buildingData.m_problems = Notification.RemoveProblems(buildingData.m_problems, problem);
			}
			else
			{
				buildingData.m_problems = Notification.AddProblems(buildingData.m_problems, problem);
			}
		}
		if (buildingData.m_problems != problems)
		{
			// Notifications are refreshed only when the problem flags changed, passing old and new
			// flags.
			Singleton<BuildingManager>.instance.UpdateNotifications(buildingID, problems, buildingData.m_problems);
		}
	}

	/// <summary>
	/// Asks for a road check on a park building in three cases. If it lacks a road connection, only
	/// when it is inside a park. If only its path is unconnected, when it is outside any park or
	/// its park has a gate. If it has neither problem, when no gate is found. The park's random
	/// gate is preferred over its main gate.
	/// </summary>
	private void CheckParkBuilding(ushort buildingID, ref Building buildingData)
	{
		byte park = this.GetPark(buildingData.m_position);
		if (park != 0 && !this.m_parks.m_buffer[(int)park].IsPark)
		{
			park = 0;
		}
		if ((buildingData.m_problems & Notification.Problem.RoadNotConnected) != Notification.Problem.None)
		{
			if (park != 0)
			{
				Singleton<BuildingManager>.instance.RoadCheckNeeded(buildingID);
			}
		}
		else if ((buildingData.m_problems & Notification.Problem.PathNotConnected) != Notification.Problem.None)
		{
			ushort gate = 0;
			if (park != 0)
			{
				gate = this.m_parks.m_buffer[(int)park].m_randomGate;
				if (gate == 0)
				{
					gate = this.m_parks.m_buffer[(int)park].m_mainGate;
				}
			}
			if (park == 0 || gate != 0)
			{
				Singleton<BuildingManager>.instance.RoadCheckNeeded(buildingID);
			}
		}
		else
		{
			ushort gate = 0;
			if (park != 0)
			{
				gate = this.m_parks.m_buffer[(int)park].m_randomGate;
				if (gate == 0)
				{
					gate = this.m_parks.m_buffer[(int)park].m_mainGate;
				}
			}
			if (gate == 0)
			{
				Singleton<BuildingManager>.instance.RoadCheckNeeded(buildingID);
			}
		}
	}

	/// <summary>
	/// Sets WrongAreaType when the building stands in an industry area of another type. A building
	/// of the general Industry type fits any industry area, and outside an industry area the
	/// problem is cleared.
	/// </summary>
	private void CheckIndustryBuilding(ushort buildingID, ref Building buildingData, DistrictPark.ParkType type)
	{
		byte park = this.GetPark(buildingData.m_position);
		if (park != 0 && !this.m_parks.m_buffer[(int)park].IsIndustry)
		{
			park = 0;
		}
		Notification.Problem problems = buildingData.m_problems;
		if (park != 0 && type != DistrictPark.ParkType.Industry && type != this.m_parks.m_buffer[(int)park].m_parkType)
		{
			buildingData.m_problems = Notification.AddProblems(buildingData.m_problems, Notification.Problem.WrongAreaType);
		}
		else
		{
			buildingData.m_problems = Notification.RemoveProblems(buildingData.m_problems, Notification.Problem.WrongAreaType);
		}
		if (buildingData.m_problems != problems)
		{
			Singleton<BuildingManager>.instance.UpdateNotifications(buildingID, problems, buildingData.m_problems);
		}
	}

	/// <summary>
	/// Sets NotInCampusArea outside a campus area, and WrongCampusAreaType inside a campus area of
	/// another type, clearing the other flag each time; the building AI's road access check then
	/// always runs.
	/// </summary>
	private void CheckCampusBuilding(ushort buildingID, ref Building buildingData, DistrictPark.ParkType type)
	{
		byte park = this.GetPark(buildingData.m_position);
		if (park != 0 && !this.m_parks.m_buffer[(int)park].IsCampus)
		{
			park = 0;
		}
		Notification.Problem problems = buildingData.m_problems;
		if (park != 0)
		{
			buildingData.m_problems = Notification.RemoveProblems(buildingData.m_problems, Notification.Problem.NotInCampusArea);
			if (type != this.m_parks.m_buffer[(int)park].m_parkType)
			{
				buildingData.m_problems = Notification.AddProblems(buildingData.m_problems, Notification.Problem.WrongCampusAreaType);
			}
			else
			{
				buildingData.m_problems = Notification.RemoveProblems(buildingData.m_problems, Notification.Problem.WrongCampusAreaType);
			}
		}
		else
		{
			buildingData.m_problems = Notification.AddProblems(buildingData.m_problems, Notification.Problem.NotInCampusArea);
			buildingData.m_problems = Notification.RemoveProblems(buildingData.m_problems, Notification.Problem.WrongCampusAreaType);
		}
		if (buildingData.m_problems != problems)
		{
			Singleton<BuildingManager>.instance.UpdateNotifications(buildingID, problems, buildingData.m_problems);
		}
		buildingData.Info.m_buildingAI.CheckRoadAccess(buildingID, ref buildingData);
	}

	/// <summary>
	/// Changes a park's type and level and keeps milestones and hidden policies in step. A park
	/// with no main gate has its visitor, ticket income and production counters reset even when
	/// type and level stay the same. On a change, the milestone for the old pair is relocked and
	/// the one for the new pair unlocked. Both are read from a table at type * 6 + level, so type 2
	/// at level 3 reads entry 15.
	/// </summary>
	public void SetParkTypeLevel(byte park, DistrictPark.ParkType newType, DistrictPark.ParkLevel newLevel)
	{
		DistrictPark.ParkType parkType = this.m_parks.m_buffer[(int)park].m_parkType;
		DistrictPark.ParkLevel parkLevel = this.m_parks.m_buffer[(int)park].m_parkLevel;
		if (m_parks.m_buffer[(int)park].m_mainGate == 0)
		{
			m_parks.m_buffer[(int)park].m_tempResidentCount = 0;
			m_parks.m_buffer[(int)park].m_finalResidentCount = 0;
			m_parks.m_buffer[(int)park].m_tempTouristCount = 0;
			m_parks.m_buffer[(int)park].m_finalTouristCount = 0;
			m_parks.m_buffer[(int)park].m_totalVisitorCount = 0;
			m_parks.m_buffer[(int)park].m_lastVisitorCount = 0;
			m_parks.m_buffer[(int)park].m_tempTicketIncome = 0;
			m_parks.m_buffer[(int)park].m_finalTicketIncome = 0;
			m_parks.m_buffer[(int)park].m_totalProductionAmount = 0;
		}
		if (parkType != newType || parkLevel != newLevel)
		{
			if (m_properties != null)
			{
				ManualMilestone manualMilestone = m_properties.m_parkProperties.m_parkLevelMilestones[(byte)parkType * 6 + (byte)parkLevel];
				if (manualMilestone != null)
				{
					manualMilestone.Relock();
				}
			}
			m_parks.m_buffer[(int)park].m_parkType = newType;
			m_parks.m_buffer[(int)park].m_parkLevel = newLevel;
			if (m_properties != null)
			{
				int milestoneIndex = (byte)newType * 6 + (byte)newLevel;
				ManualMilestone manualMilestone = m_properties.m_parkProperties.m_parkLevelMilestones[milestoneIndex];
				if (manualMilestone != null)
				{
					// Campus parks also write a not-yet-passed milestone into their ledger before
					// it is unlocked.
					if (m_parks.m_buffer[(int)park].IsCampus && !manualMilestone.IsPassed())
					{
						m_parks.m_buffer[(int)park].m_ledger.WriteUnlockedMilestone(manualMilestone.m_name);
					}
					manualMilestone.Unlock();
				}
			}
			// Hidden policies depend on park types, so both are refreshed after any change.
			this.RefreshHiddenParkPolicies();
			this.RefreshHiddenCampusPolicies();
		}
	}

	/// <summary>
	/// Mirrors park advertisement policies onto the city. Each created park with the advertisement
	/// policy adds the ad event of its type, and other park types add none. The hidden event
	/// policies of district 0 are then set or unset one bit at a time to match, but only when the
	/// two sets differ.
	/// </summary>
	public void RefreshHiddenParkPolicies()
	{
		DistrictPolicies.Event activeParkAds = DistrictPolicies.Event.None;
		for (int i = 0; i < MAX_DISTRICT_COUNT; i++)
		{
			if ((this.m_parks.m_buffer[i].m_flags & DistrictPark.Flags.Created) != DistrictPark.Flags.None && (this.m_parks.m_buffer[i].m_parkPolicies & DistrictPolicies.Park.ParkAdvertisement) != DistrictPolicies.Park.None)
			{
				switch (this.m_parks.m_buffer[i].m_parkType)
				{
					case DistrictPark.ParkType.Generic:
						activeParkAds |= DistrictPolicies.Event.CityParkAd;
						break;
					case DistrictPark.ParkType.AmusementPark:
						activeParkAds |= DistrictPolicies.Event.AmusementParkAd;
						break;
					case DistrictPark.ParkType.NatureReserve:
						activeParkAds |= DistrictPolicies.Event.NatureReserveAd;
						break;
					case DistrictPark.ParkType.Zoo:
						activeParkAds |= DistrictPolicies.Event.ZooAd;
						break;
				}
			}
		}
		// Compares only the hidden events, so the city's other event policies are left untouched.
		if (activeParkAds != (m_districts.m_buffer[0].m_eventPolicies & DistrictPolicies.HiddenEventPolicies))
		{
			for (int i = 0; i < DistrictPolicies.EVENT_POLICY_COUNT; i++)
			{
				// Bit i of the event flags; for each hidden bit, the city policy numbered 160 | i
				// is set or unset, so bit 3 gives 163.
				DistrictPolicies.Event singleEvent = (DistrictPolicies.Event)(1 << i);
				if ((singleEvent & DistrictPolicies.HiddenEventPolicies) != DistrictPolicies.Event.None)
				{
					if ((activeParkAds & singleEvent) != DistrictPolicies.Event.None && (m_districts.m_buffer[0].m_eventPolicies & singleEvent) == DistrictPolicies.Event.None)
					{
						this.SetCityPolicy((DistrictPolicies.Policies)(160 | i));
					}
					else if ((activeParkAds & singleEvent) == DistrictPolicies.Event.None && (m_districts.m_buffer[0].m_eventPolicies & singleEvent) != DistrictPolicies.Event.None)
					{
						this.UnsetCityPolicy((DistrictPolicies.Policies)(160 | i));
					}
				}
			}
		}
	}
}
