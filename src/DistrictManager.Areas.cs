/*
 * Keeps district and park records in the m_districts and m_parks arrays and maps each map cell to
 * an id on two 512 by 512 cell grids, m_districtGrid and m_parkGrid. Slot 0 of each array holds
 * the city-wide policies: city policy calls write every slot, and new districts and parks copy
 * their policies from slot 0. Each policy change marks the affected grid box as modified and then
 * recomputes label positions. The label pass walks the grid inward from each area's border to
 * place a name, and RayCast later hit-tests the placed names. Achievement unlocks run through the
 * thread dispatcher and are skipped when the city has achievements disabled.
 */
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.Math;
using ColossalFramework.PlatformServices;
using ColossalFramework.Threading;
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class DistrictManager : SimulationManagerBase<DistrictManager, DistrictProperties>, ISimulationManager, IRenderableManager
{
	/// <summary>
	/// Hit-tests the ray against the district and park name labels, not the ground. For each label
	/// it finds where the ray crosses the label's height and tests that point against a box sized
	/// by the label and the view distance. The nearest hit along the segment is kept, and hit
	/// returns the label's location rather than the ray point.
	/// </summary>
	public bool RayCast(Segment3 ray, Vector3 rayRight, out Vector3 hit, out byte district, out byte park)
	{
		// right is flattened onto the ground plane and normalized, and forward is right turned 90
		// degrees in XZ, so the hit box lies flat and lines up with the screen's horizontal axis.
		Vector3 right = new Vector3(rayRight.x, 0f, rayRight.z).normalized;
		Vector3 forward = new Vector3(0f - right.z, 0f, right.x);
		float rayLength = ray.Length();
		district = 0;
		park = 0;
		hit = Vector3.zero;
		// Starting at 1 keeps only crossings inside the segment; each accepted hit then lowers
		// bestT so later labels must be nearer.
		float bestT = 1f;
		for (int i = 1; i < MAX_DISTRICT_COUNT; i++)
		{
			if (m_districts.m_buffer[i].m_flags != 0)
			{
				Vector3 nameLocation = m_districts.m_buffer[i].m_nameLocation;
				// t is the ray parameter at the label's height, as ray.Position(t) uses it next;
				// labels crossed at or beyond bestT are skipped.
				if (!Segment1.Intersect(ray.a.y, ray.b.y, nameLocation.y, out var t) || !(t < bestT))
				{
					continue;
				}
				Vector3 offset = ray.Position(t) - nameLocation;
				// 122500 is 350 squared, a coarse cull that drops labels more than 350 units from
				// the crossing before the finer box test.
				if (offset.sqrMagnitude < 122500f)
				{
					Vector2 nameSize = m_districts.m_buffer[i].m_nameSize;
					// Ten units of padding on both axes make short names easier to hit.
					nameSize.x += 10f;
					nameSize.y += 10f;
					float distance = t * rayLength;
					// The box grows with distance so it follows the label's on-screen size. At
					// distance 0 scale is 0.1, and at distance 1000 it is 0.45 + 0.1 / 2 = 0.5. A
					// 100 by 20 name padded to 110 by 30 then accepts offsets under 27.5 across
					// and 7.5 along.
					float scale = distance * 0.00045f + 0.1f / (1f + distance * 0.001f);
					float rightDistance = Mathf.Abs(Vector3.Dot(right, offset));
					float forwardDistance = Mathf.Abs(Vector3.Dot(forward, offset));
					if (rightDistance < nameSize.x * scale * 0.5f && forwardDistance < nameSize.y * scale * 0.5f)
					{
						district = (byte)i;
						park = 0;
						hit = nameLocation;
						bestT = t;
					}
				}
			}
		}
		// bestT carries over from the district pass, so a park label replaces a district hit only
		// when strictly nearer. The outputs never name both.
		for (int j = 1; j < MAX_DISTRICT_COUNT; j++)
		{
			// Unused park slots have no flags and are skipped, as in the district pass.
			if (m_parks.m_buffer[j].m_flags == DistrictPark.Flags.None)
			{
				continue;
			}
			Vector3 nameLocation2 = m_parks.m_buffer[j].m_nameLocation;
			if (!Segment1.Intersect(ray.a.y, ray.b.y, nameLocation2.y, out var t2) || !(t2 < bestT))
			{
				continue;
			}
			// The same 350-unit cull, padding and distance scale apply to park labels.
			Vector3 offset2 = ray.Position(t2) - nameLocation2;
			if (offset2.sqrMagnitude < 122500f)
			{
				Vector2 nameSize2 = m_parks.m_buffer[j].m_nameSize;
				nameSize2.x += 10f;
				nameSize2.y += 10f;
				float distance2 = t2 * rayLength;
				float scale2 = distance2 * 0.00045f + 0.1f / (1f + distance2 * 0.001f);
				float rightDistance2 = Mathf.Abs(Vector3.Dot(right, offset2));
				float forwardDistance2 = Mathf.Abs(Vector3.Dot(forward, offset2));
				if (rightDistance2 < nameSize2.x * scale2 * 0.5f && forwardDistance2 < nameSize2.y * scale2 * 0.5f)
				{
					district = 0;
					park = (byte)j;
					hit = nameLocation2;
					bestT = t2;
				}
			}
		}
		// A failed test returns false with both ids 0 and hit at Vector3.zero.
		return district != 0 || park != 0;
	}

	/// <summary>
	/// Recomputes every district's label position from the district grid and sets m_namesModified
	/// so the change can be picked up.
	/// </summary>
	public void NamesModified()
	{
		NamesModified(m_districtGrid);
		for (int i = 0; i < MAX_DISTRICT_COUNT; i++)
		{
			// m_bestLocation is a sample index on the 256 by 256 sampled grid, with x in the low
			// byte and z in the high byte.
			ushort bestLocation = m_tempData[i].m_bestLocation;
			Vector3 location = default(Vector3);
			// Each sample spans two 19.2-unit cells, so x = 38.4 * sx - 4915.2. Sample 0 gives
			// -4915.2 and sample 128 gives 0. A slot with no border samples keeps index 0 and so
			// gets that corner.
			location.x = 19.2f * (float)(bestLocation & 0xFF) * 2f - 4915.2f;
			location.y = 0f;
			location.z = 19.2f * (float)(bestLocation >> 8) * 2f - 4915.2f;
			// The label sits on the smoothed terrain or water height at that point.
			location.y = Singleton<TerrainManager>.instance.SampleRawHeightSmoothWithWater(location, timeLerp: false, 0f);
			m_districts.m_buffer[i].m_nameLocation = location;
		}
		m_namesModified = true;
	}

	/// <summary>
	/// Same as NamesModified, but it reads the park grid and writes park label positions.
	/// m_tempData is shared scratch, so the two passes must not overlap.
	/// </summary>
	public void ParkNamesModified()
	{
		NamesModified(m_parkGrid);
		for (int i = 0; i < MAX_DISTRICT_COUNT; i++)
		{
			ushort bestLocation = m_tempData[i].m_bestLocation;
			Vector3 location = default(Vector3);
			location.x = 19.2f * (float)(bestLocation & 0xFF) * 2f - 4915.2f;
			location.y = 0f;
			location.z = 19.2f * (float)(bestLocation >> 8) * 2f - 4915.2f;
			location.y = Singleton<TerrainManager>.instance.SampleRawHeightSmoothWithWater(location, timeLerp: false, 0f);
			m_parks.m_buffer[i].m_nameLocation = location;
		}
		m_namesModified = true;
	}

	/// <summary>
	/// Scores every sampled cell of each area by its depth from the area's border. The depth is
	/// found by a breadth-first walk from the border inward. The winning sample per id is left in
	/// m_tempData[id].m_bestLocation for the caller to turn into a world position.
	/// </summary>
	private void NamesModified(Cell[] grid)
	{
		// Distance 0 marks a sample as not yet reached, so the buffer is cleared before seeding.
		for (int i = 0; i < m_distanceBuffer.Length; i++)
		{
			m_distanceBuffer[i] = 0;
		}
		for (int j = 0; j < MAX_DISTRICT_COUNT; j++)
		{
			m_tempData[j] = default(TempDistrictData);
		}
		// The 512x512 grid is sampled every second cell in both axes (256x256). rowStep = 1024
		// steps one sampled row.
		int step = 2;
		int rowStep = 512 * step;
		int readIndex = 0;
		int writeIndex = 0;
		for (int k = 0; k < 256; k++)
		{
			for (int l = 0; l < 256; l++)
			{
				int cellIndex = k * rowStep + l * step;
				byte district = grid[cellIndex].m_district1;
				// A non-zero sample seeds the walk when it is on the sampled grid's edge or
				// differs from any of its four sampled neighbours. The edge tests come first in
				// the chain so the neighbour reads never go outside the grid. For example, at l ==
				// 255, cellIndex + step would land on the next row.
				if (district != 0 && (l == 0 || k == 0 || l == 255 || k == 255 || grid[cellIndex - rowStep].m_district1 != district || grid[cellIndex - step].m_district1 != district || grid[cellIndex + step].m_district1 != district || grid[cellIndex + rowStep].m_district1 != district))
				{
					int sampleIndex = (k << 8) + l;
					// Border samples get distance 1 and are queued once. m_indexBuffer is a ring
					// of 65536 entries indexed with & 0xFFFF.
					m_distanceBuffer[sampleIndex] = 1;
					m_indexBuffer[writeIndex] = (ushort)sampleIndex;
					writeIndex = (writeIndex + 1) & 0xFFFF;
					// Border sample coordinates are summed per id to find a centre that pulls the
					// label toward the middle of the area.
					m_tempData[district].m_averageX += l;
					m_tempData[district].m_averageZ += k;
					m_tempData[district].m_divider++;
				}
			}
		}
		for (int m = 0; m < MAX_DISTRICT_COUNT; m++)
		{
			int divider = m_tempData[m].m_divider;
			if (divider != 0)
			{
				// Adding half the divider rounds to nearest. With a sum of 5 over 2 samples, (5 +
				// 1) / 2 = 3.
				m_tempData[m].m_averageX = (m_tempData[m].m_averageX + (divider >> 1)) / divider;
				m_tempData[m].m_averageZ = (m_tempData[m].m_averageZ + (divider >> 1)) / divider;
			}
		}
		// The queue is FIFO, so samples come out in order of rising distance and each neighbour
		// gets its parent's distance plus one.
		while (readIndex != writeIndex)
		{
			int sample = m_indexBuffer[readIndex];
			readIndex = (readIndex + 1) & 0xFFFF;
			int sampleX = sample & 0xFF;
			int sampleZ = sample >> 8;
			int cellIndex = sampleZ * rowStep + sampleX * step;
			byte district = grid[cellIndex].m_district1;
			int dx = sampleX - m_tempData[district].m_averageX;
			int dz = sampleZ - m_tempData[district].m_averageZ;
			// Depth dominates and distance from the centre trims it. At distance 1 the base is
			// 131072, at distance 2 it is 196608, and at distance 4 it is 229376. Offsets are at
			// most 255 per axis, so at least 130050 is subtracted and the score stays above 0. Any
			// id with a border sample therefore beats the initial best of 0.
			int score = 262144 - 131072 / m_distanceBuffer[sample] - dx * dx - dz * dz;
			if (score > m_tempData[district].m_bestScore)
			{
				m_tempData[district].m_bestScore = score;
				m_tempData[district].m_bestLocation = (ushort)sample;
			}
			int neighbour = sample - 1;
			// Only unreached neighbours with the same id are enqueued, so the walk never crosses
			// into another area or into id 0.
			if (sampleX > 0 && m_distanceBuffer[neighbour] == 0 && grid[cellIndex - step].m_district1 == district)
			{
				m_distanceBuffer[neighbour] = (ushort)(m_distanceBuffer[sample] + 1);
				m_indexBuffer[writeIndex] = (ushort)neighbour;
				writeIndex = (writeIndex + 1) & 0xFFFF;
			}
			neighbour = sample + 1;
			if (sampleX < 255 && m_distanceBuffer[neighbour] == 0 && grid[cellIndex + step].m_district1 == district)
			{
				m_distanceBuffer[neighbour] = (ushort)(m_distanceBuffer[sample] + 1);
				m_indexBuffer[writeIndex] = (ushort)neighbour;
				writeIndex = (writeIndex + 1) & 0xFFFF;
			}
			neighbour = sample - 256;
			if (sampleZ > 0 && m_distanceBuffer[neighbour] == 0 && grid[cellIndex - rowStep].m_district1 == district)
			{
				m_distanceBuffer[neighbour] = (ushort)(m_distanceBuffer[sample] + 1);
				m_indexBuffer[writeIndex] = (ushort)neighbour;
				writeIndex = (writeIndex + 1) & 0xFFFF;
			}
			neighbour = sample + 256;
			if (sampleZ < 255 && m_distanceBuffer[neighbour] == 0 && grid[cellIndex + rowStep].m_district1 == district)
			{
				m_distanceBuffer[neighbour] = (ushort)(m_distanceBuffer[sample] + 1);
				m_indexBuffer[writeIndex] = (ushort)neighbour;
				writeIndex = (writeIndex + 1) & 0xFFFF;
			}
		}
	}

	/// <summary>
	/// The policy group is the value shifted right by 5, giving 32 policies per group. Group 6 is
	/// read from the park records and every other group from the district records, in both cases
	/// from slot 0.
	/// </summary>
	public bool IsCityPolicySet(DistrictPolicies.Policies policy)
	{
		if ((int)policy >> 5 == 6)
		{
			return m_parks.m_buffer[0].IsPolicySet(policy);
		}
		return m_districts.m_buffer[0].IsPolicySet(policy);
	}

	/// <summary>
	/// Sets the policy on every slot, used or not, so later CreateDistrict and CreatePark copies
	/// from slot 0 pick it up. The whole grid, 0 to 511 on both axes, is then marked modified.
	/// </summary>
	public void SetCityPolicy(DistrictPolicies.Policies policy)
	{
		if ((int)policy >> 5 == 6)
		{
			for (int i = 0; i < MAX_DISTRICT_COUNT; i++)
			{
				m_parks.m_buffer[i].SetPolicy(policy);
			}
			ParksAreaModified(0, 0, 511, 511, fullUpdate: false);
			ParkNamesModified();
			return;
		}
		for (int j = 0; j < MAX_DISTRICT_COUNT; j++)
		{
			m_districts.m_buffer[j].SetPolicy(policy);
		}
		AreaModified(0, 0, 511, 511, fullUpdate: false);
		NamesModified();
		// Group 0 leaves m_policiesNotUsed and the unique-policy check alone.
		if ((int)policy >> 5 != 0)
		{
			m_policiesNotUsed.Disable();
			CheckUniquePolicies();
		}
	}

	/// <summary>
	/// Mirror of SetCityPolicy. Unsetting does not touch m_policiesNotUsed but still rechecks the
	/// unique-policy achievement.
	/// </summary>
	public void UnsetCityPolicy(DistrictPolicies.Policies policy)
	{
		if ((int)policy >> 5 == 6)
		{
			for (int i = 0; i < MAX_DISTRICT_COUNT; i++)
			{
				m_parks.m_buffer[i].UnsetPolicy(policy);
			}
			ParksAreaModified(0, 0, 511, 511, fullUpdate: false);
			ParkNamesModified();
			return;
		}
		for (int j = 0; j < MAX_DISTRICT_COUNT; j++)
		{
			m_districts.m_buffer[j].UnsetPolicy(policy);
		}
		AreaModified(0, 0, 511, 511, fullUpdate: false);
		NamesModified();
		if ((int)policy >> 5 != 0)
		{
			CheckUniquePolicies();
		}
	}

	public bool IsDistrictPolicySet(DistrictPolicies.Policies policy, byte district)
	{
		return m_districts.m_buffer[district].IsPolicySet(policy);
	}

	public bool IsParkPolicySet(DistrictPolicies.Policies policy, byte park)
	{
		return m_parks.m_buffer[park].IsPolicySet(policy);
	}

	/// <summary>
	/// Only the district's bounding box of grid cells is marked modified; GetDistrictArea finds
	/// that box by scanning the full grid.
	/// </summary>
	public void SetDistrictPolicy(DistrictPolicies.Policies policy, byte district)
	{
		m_districts.m_buffer[district].SetPolicy(policy);
		GetDistrictArea(district, out var minX, out var minZ, out var maxX, out var maxZ);
		AreaModified(minX, minZ, maxX, maxZ, fullUpdate: false);
		NamesModified();
		if ((int)policy >> 5 != 0)
		{
			m_policiesNotUsed.Disable();
			// m_districtPoliciesSet is incremented even when achievements are disabled, so only
			// the first non-group-0 policy ever set can dispatch Lawmaker.
			if ((m_districtPoliciesSet += 1u) == 1 && Singleton<SimulationManager>.instance.m_metaData.m_disableAchievements != SimulationMetaData.MetaBool.True)
			{
				ThreadHelper.dispatcher.Dispatch(delegate
				{
					// The delegate runs through the dispatcher and checks achieved again before
					// unlocking.
					if (!PlatformService.achievements["Lawmaker"].achieved)
					{
						PlatformService.achievements["Lawmaker"].Unlock();
					}
				});
			}
			CheckUniquePolicies();
		}
	}

	/// <summary>
	/// Park policies refresh only the park grid box and park labels; they do not touch
	/// m_policiesNotUsed or the unique-policy check.
	/// </summary>
	public void SetParkPolicy(DistrictPolicies.Policies policy, byte park)
	{
		m_parks.m_buffer[park].SetPolicy(policy);
		GetParkArea(park, out var minX, out var minZ, out var maxX, out var maxZ);
		ParksAreaModified(minX, minZ, maxX, maxZ, fullUpdate: false);
		ParkNamesModified();
	}

	public void UnsetDistrictPolicy(DistrictPolicies.Policies policy, byte district)
	{
		m_districts.m_buffer[district].UnsetPolicy(policy);
		GetDistrictArea(district, out var minX, out var minZ, out var maxX, out var maxZ);
		AreaModified(minX, minZ, maxX, maxZ, fullUpdate: false);
		NamesModified();
		if ((int)policy >> 5 != 0)
		{
			CheckUniquePolicies();
		}
	}

	public void UnsetParkPolicy(DistrictPolicies.Policies policy, byte park)
	{
		m_parks.m_buffer[park].UnsetPolicy(policy);
		GetParkArea(park, out var minX, out var minZ, out var maxX, out var maxZ);
		ParksAreaModified(minX, minZ, maxX, maxZ, fullUpdate: false);
		ParkNamesModified();
	}

	/// <summary>
	/// Counts the policies of the Services, Taxation, CityPlanning, Special and Event groups that
	/// are set in at least one district, the city included (specialization and park policies are
	/// left out, as the callers skip them). When every one of them is in force at once, the
	/// UniquePolicies achievement is unlocked, unless the city has achievements disabled.
	/// </summary>
	public void CheckUniquePolicies()
	{
		uint services = 0u;
		uint taxation = 0u;
		uint cityPlanning = 0u;
		uint special = 0u;
		uint events = 0u;
		// The union is taken over every slot with flags, including slot 0, so the policies may be
		// spread across different districts.
		for (int i = 0; i < MAX_DISTRICT_COUNT; i++)
		{
			if (m_districts.m_buffer[i].m_flags != District.Flags.None)
			{
				services |= (uint)m_districts.m_buffer[i].m_servicePolicies;
				taxation |= (uint)m_districts.m_buffer[i].m_taxationPolicies;
				cityPlanning |= (uint)m_districts.m_buffer[i].m_cityPlanningPolicies;
				special |= (uint)m_districts.m_buffer[i].m_specialPolicies;
				events |= (uint)m_districts.m_buffer[i].m_eventPolicies;
			}
		}
		// Each group is masked to its defined count before bits are counted, so unused high bits
		// never add to the total. For a count of 3 the mask is 0b111.
		int count = System.Numerics.BitOperations.PopCount(services & ((1u << DistrictPolicies.SERVICE_POLICY_COUNT) - 1u))
			+ System.Numerics.BitOperations.PopCount(taxation & ((1u << DistrictPolicies.TAXATION_POLICY_COUNT) - 1u))
			+ System.Numerics.BitOperations.PopCount(cityPlanning & ((1u << DistrictPolicies.CITYPLANNING_POLICY_COUNT) - 1u))
			+ System.Numerics.BitOperations.PopCount(special & ((1u << DistrictPolicies.SPECIAL_POLICY_COUNT) - 1u))
			+ System.Numerics.BitOperations.PopCount(events & ((1u << DistrictPolicies.EVENT_POLICY_COUNT) - 1u));
		if (count == DistrictPolicies.SERVICE_POLICY_COUNT + DistrictPolicies.TAXATION_POLICY_COUNT + DistrictPolicies.CITYPLANNING_POLICY_COUNT + DistrictPolicies.SPECIAL_POLICY_COUNT + DistrictPolicies.EVENT_POLICY_COUNT && Singleton<SimulationManager>.instance.m_metaData.m_disableAchievements != SimulationMetaData.MetaBool.True)
		{
			ThreadHelper.dispatcher.Dispatch(delegate
			{
				if (!PlatformService.achievements["UniquePolicies"].achieved)
				{
					PlatformService.achievements["UniquePolicies"].Unlock();
				}
			});
		}
	}

	/// <summary>
	/// The district of the grid cell under a world position (the cell's heaviest slot). The grid is
	/// centred on the origin; positions off the map give the nearest edge cell.
	/// </summary>
	public byte GetDistrict(Vector3 worldPos)
	{
		// The 256 is added before the cast, so truncation lands on the right cell for any position
		// inside the map. Position 0 maps to cell 256.
		int x = Mathf.Clamp((int)(worldPos.x / DISTRICTGRID_CELL_SIZE + 256f), 0, 511);
		int z = Mathf.Clamp((int)(worldPos.z / DISTRICTGRID_CELL_SIZE + 256f), 0, 511);
		return m_districtGrid[z * 512 + x].m_district1;
	}

	/// <summary>
	/// Same lookup as GetDistrict, on the park grid.
	/// </summary>
	public byte GetPark(Vector3 worldPos)
	{
		int x = Mathf.Clamp((int)(worldPos.x / DISTRICTGRID_CELL_SIZE + 256f), 0, 511);
		int z = Mathf.Clamp((int)(worldPos.z / DISTRICTGRID_CELL_SIZE + 256f), 0, 511);
		return m_parkGrid[z * 512 + x].m_district1;
	}

	/// <summary>
	/// Returns the inclusive cell-index box of every cell where any of the four slots has non-zero
	/// alpha and names this district. If no cell matches, the 10000 and -10000 starting values
	/// stay, leaving minX greater than maxX.
	/// </summary>
	public void GetDistrictArea(byte district, out int minX, out int minZ, out int maxX, out int maxZ)
	{
		minX = 10000;
		minZ = 10000;
		maxX = -10000;
		maxZ = -10000;
		for (int i = 0; i < 512; i++)
		{
			for (int j = 0; j < 512; j++)
			{
				Cell cell = m_districtGrid[i * 512 + j];
				// The else-if chain only stops a cell from being tested twice; any matching slot
				// adds the cell's full coordinates.
				if (cell.m_alpha1 != 0 && cell.m_district1 == district)
				{
					if (j < minX)
					{
						minX = j;
					}
					if (i < minZ)
					{
						minZ = i;
					}
					if (j > maxX)
					{
						maxX = j;
					}
					if (i > maxZ)
					{
						maxZ = i;
					}
				}
				else if (cell.m_alpha2 != 0 && cell.m_district2 == district)
				{
					if (j < minX)
					{
						minX = j;
					}
					if (i < minZ)
					{
						minZ = i;
					}
					if (j > maxX)
					{
						maxX = j;
					}
					if (i > maxZ)
					{
						maxZ = i;
					}
				}
				else if (cell.m_alpha3 != 0 && cell.m_district3 == district)
				{
					if (j < minX)
					{
						minX = j;
					}
					if (i < minZ)
					{
						minZ = i;
					}
					if (j > maxX)
					{
						maxX = j;
					}
					if (i > maxZ)
					{
						maxZ = i;
					}
				}
				else if (cell.m_alpha4 != 0 && cell.m_district4 == district)
				{
					if (j < minX)
					{
						minX = j;
					}
					if (i < minZ)
					{
						minZ = i;
					}
					if (j > maxX)
					{
						maxX = j;
					}
					if (i > maxZ)
					{
						maxZ = i;
					}
				}
			}
		}
	}

	/// <summary>
	/// Same scan as GetDistrictArea, over m_parkGrid; it also returns the same reversed box when
	/// the park has no cells.
	/// </summary>
	public void GetParkArea(byte park, out int minX, out int minZ, out int maxX, out int maxZ)
	{
		minX = 10000;
		minZ = 10000;
		maxX = -10000;
		maxZ = -10000;
		for (int i = 0; i < 512; i++)
		{
			for (int j = 0; j < 512; j++)
			{
				Cell cell = m_parkGrid[i * 512 + j];
				if (cell.m_alpha1 != 0 && cell.m_district1 == park)
				{
					if (j < minX)
					{
						minX = j;
					}
					if (i < minZ)
					{
						minZ = i;
					}
					if (j > maxX)
					{
						maxX = j;
					}
					if (i > maxZ)
					{
						maxZ = i;
					}
				}
				else if (cell.m_alpha2 != 0 && cell.m_district2 == park)
				{
					if (j < minX)
					{
						minX = j;
					}
					if (i < minZ)
					{
						minZ = i;
					}
					if (j > maxX)
					{
						maxX = j;
					}
					if (i > maxZ)
					{
						maxZ = i;
					}
				}
				else if (cell.m_alpha3 != 0 && cell.m_district3 == park)
				{
					if (j < minX)
					{
						minX = j;
					}
					if (i < minZ)
					{
						minZ = i;
					}
					if (j > maxX)
					{
						maxX = j;
					}
					if (i > maxZ)
					{
						maxZ = i;
					}
				}
				else if (cell.m_alpha4 != 0 && cell.m_district4 == park)
				{
					if (j < minX)
					{
						minX = j;
					}
					if (i < minZ)
					{
						minZ = i;
					}
					if (j > maxX)
					{
						maxX = j;
					}
					if (i > maxZ)
					{
						maxZ = i;
					}
				}
			}
		}
	}

	/// <summary>
	/// Takes a free slot from m_districts and resets it field by field. The slot is not cleared as
	/// a whole, so every kept field must be set here. Returns false with district 0 when no slot is
	/// free.
	/// </summary>
	public bool CreateDistrict(out byte district)
	{
		if (m_districts.CreateItem(out district))
		{
			m_districts.m_buffer[district].m_flags = District.Flags.Created;
			m_districts.m_buffer[district].m_totalAlpha = 0u;
			// Policies come from slot 0 so city-wide policies apply at once. Every policy effect
			// mask starts at None.
			m_districts.m_buffer[district].m_specializationPolicies = m_districts.m_buffer[0].m_specializationPolicies;
			m_districts.m_buffer[district].m_specializationPoliciesEffect = DistrictPolicies.Specialization.None;
			m_districts.m_buffer[district].m_servicePolicies = m_districts.m_buffer[0].m_servicePolicies;
			m_districts.m_buffer[district].m_servicePoliciesEffect = DistrictPolicies.Services.None;
			m_districts.m_buffer[district].m_taxationPolicies = m_districts.m_buffer[0].m_taxationPolicies;
			m_districts.m_buffer[district].m_taxationPoliciesEffect = DistrictPolicies.Taxation.None;
			m_districts.m_buffer[district].m_cityPlanningPolicies = m_districts.m_buffer[0].m_cityPlanningPolicies;
			m_districts.m_buffer[district].m_cityPlanningPoliciesEffect = DistrictPolicies.CityPlanning.None;
			m_districts.m_buffer[district].m_specialPolicies = m_districts.m_buffer[0].m_specialPolicies;
			m_districts.m_buffer[district].m_specialPoliciesEffect = DistrictPolicies.Special.None;
			m_districts.m_buffer[district].m_eventPolicies = m_districts.m_buffer[0].m_eventPolicies;
			m_districts.m_buffer[district].m_eventPoliciesEffect = DistrictPolicies.Event.None;
			m_districts.m_buffer[district].m_randomSeed = Singleton<SimulationManager>.instance.m_randomizer.ULong64();
			m_districts.m_buffer[district].m_populationData = default(DistrictPopulationData);
			m_districts.m_buffer[district].m_populationData.m_tempCount = 10000000u;
			m_districts.m_buffer[district].m_finalHappiness = 0;
			m_districts.m_buffer[district].m_finalCrimeRate = 0;
			m_districts.m_buffer[district].m_Style = 0;
			m_districts.m_buffer[district].m_nameLocation = Vector3.zero;
			m_districts.m_buffer[district].m_nameSize = Vector2.zero;
			m_districts.m_buffer[district].m_productionData = default(DistrictProductionData);
			m_districts.m_buffer[district].m_groundData = default(DistrictGroundData);
			m_districts.m_buffer[district].m_childData = default(DistrictAgeData);
			m_districts.m_buffer[district].m_teenData = default(DistrictAgeData);
			m_districts.m_buffer[district].m_youngData = default(DistrictAgeData);
			m_districts.m_buffer[district].m_adultData = default(DistrictAgeData);
			m_districts.m_buffer[district].m_seniorData = default(DistrictAgeData);
			m_districts.m_buffer[district].m_elementaryEligibleData = default(DistrictAgeData);
			m_districts.m_buffer[district].m_highschoolEligibleData = default(DistrictAgeData);
			m_districts.m_buffer[district].m_universityEligibleData = default(DistrictAgeData);
			m_districts.m_buffer[district].m_birthData = default(DistrictAgeData);
			m_districts.m_buffer[district].m_deathData = default(DistrictAgeData);
			m_districts.m_buffer[district].m_educated0Data = default(DistrictEducationData);
			m_districts.m_buffer[district].m_educated1Data = default(DistrictEducationData);
			m_districts.m_buffer[district].m_educated2Data = default(DistrictEducationData);
			m_districts.m_buffer[district].m_educated3Data = default(DistrictEducationData);
			m_districts.m_buffer[district].m_education1Data = default(DistrictAgeData);
			m_districts.m_buffer[district].m_education2Data = default(DistrictAgeData);
			m_districts.m_buffer[district].m_education3Data = default(DistrictAgeData);
			m_districts.m_buffer[district].m_student1Data = default(DistrictAgeData);
			m_districts.m_buffer[district].m_student2Data = default(DistrictAgeData);
			m_districts.m_buffer[district].m_student3Data = default(DistrictAgeData);
			m_districts.m_buffer[district].m_libraryVisitorData = default(DistrictAgeData);
			m_districts.m_buffer[district].m_residentialData = default(DistrictPrivateData);
			m_districts.m_buffer[district].m_commercialData = default(DistrictPrivateData);
			m_districts.m_buffer[district].m_visitorData = default(DistrictPrivateData);
			m_districts.m_buffer[district].m_industrialData = default(DistrictPrivateData);
			m_districts.m_buffer[district].m_officeData = default(DistrictPrivateData);
			m_districts.m_buffer[district].m_playerData = default(DistrictPrivateData);
			m_districts.m_buffer[district].m_farmingData = default(DistrictSpecializationData);
			m_districts.m_buffer[district].m_forestryData = default(DistrictSpecializationData);
			m_districts.m_buffer[district].m_oreData = default(DistrictSpecializationData);
			m_districts.m_buffer[district].m_oilData = default(DistrictSpecializationData);
			m_districts.m_buffer[district].m_leisureData = default(DistrictSpecializationData);
			m_districts.m_buffer[district].m_touristData = default(DistrictSpecializationData);
			m_districts.m_buffer[district].m_organicData = default(DistrictSpecializationData);
			m_districts.m_buffer[district].m_selfsufficientData = default(DistrictSpecializationData);
			m_districts.m_buffer[district].m_hightechData = default(DistrictSpecializationData);
			m_districts.m_buffer[district].m_playerConsumption = default(DistrictConsumptionData);
			m_districts.m_buffer[district].m_residentialConsumption = default(DistrictConsumptionData);
			m_districts.m_buffer[district].m_commercialConsumption = default(DistrictConsumptionData);
			m_districts.m_buffer[district].m_industrialConsumption = default(DistrictConsumptionData);
			m_districts.m_buffer[district].m_officeConsumption = default(DistrictConsumptionData);
			m_districts.m_buffer[district].m_usageData = default(DistrictUsageData);
			m_districts.m_buffer[district].m_importData = default(DistrictResourceData);
			m_districts.m_buffer[district].m_exportData = default(DistrictResourceData);
			m_districts.m_buffer[district].m_tourist1Data = default(DistrictTouristData);
			m_districts.m_buffer[district].m_tourist2Data = default(DistrictTouristData);
			m_districts.m_buffer[district].m_tourist3Data = default(DistrictTouristData);
			m_districts.m_buffer[district].m_hippieData = default(DistrictSubCultureData);
			m_districts.m_buffer[district].m_hipsterData = default(DistrictSubCultureData);
			m_districts.m_buffer[district].m_redneckData = default(DistrictSubCultureData);
			m_districts.m_buffer[district].m_gangstaData = default(DistrictSubCultureData);
			// ItemCount less one, as for m_parkCount. CityPlanner is dispatched only by a creation
			// that brings the count to exactly 3.
			m_districtCount = (int)m_districts.ItemCount() - 1;
			if (m_districtCount == 3 && Singleton<SimulationManager>.instance.m_metaData.m_disableAchievements != SimulationMetaData.MetaBool.True)
			{
				ThreadHelper.dispatcher.Dispatch(delegate
				{
					if (!PlatformService.achievements["CityPlanner"].achieved)
					{
						PlatformService.achievements["CityPlanner"].Unlock();
					}
				});
			}
			return true;
		}
		// Reset to 0 so a failed call never hands back a slot index.
		district = 0;
		return false;
	}

	public bool CreatePark(out byte park, DistrictPark.ParkType type, DistrictPark.ParkLevel level)
	{
		if (m_parks.CreateItem(out park))
		{
			// A released slot keeps its old values, so it is cleared first. As for districts, the
			// park policies are copied from slot 0, the city-wide record.
			m_parks.m_buffer[park] = default(DistrictPark);
			m_parks.m_buffer[park].m_flags = DistrictPark.Flags.Created;
			m_parks.m_buffer[park].m_parkPolicies = m_parks.m_buffer[0].m_parkPolicies;
			m_parks.m_buffer[park].m_randomSeed = Singleton<SimulationManager>.instance.m_randomizer.ULong64();
			// Ticket prices count in tenths of the level's default price; campus prices use the
			// varsity scale of DistrictPark.ResetVarsity.
			m_parks.m_buffer[park].m_ticketPrice = (ushort)(DistrictPark.IsCampusType(type) ? 3000 : 10);
			// The ledger, arrays and dictionaries are created new for each park, so no two parks
			// share these objects.
			m_parks.m_buffer[park].m_ledger = new DistrictYearReportLedger();
			m_parks.m_buffer[park].m_coachHireTimes = new DateTime[25];
			m_parks.m_buffer[park].m_awayMatchesDone = new bool[5];
			m_parks.m_buffer[park].m_varsityColor = Color.white;
			m_parks.m_buffer[park].m_arenas = new Dictionary<DistrictPark.SportIndex, FastList<ushort>>();
			m_parks.m_buffer[park].m_activeArenas = new Dictionary<DistrictPark.SportIndex, FastList<ushort>>();
			// The type and level are set through SetParkTypeLevel so the level milestone unlocks.
			SetParkTypeLevel(park, type, level);
			// Updated after SetParkTypeLevel, from the array's item count less one.
			m_parkCount = (int)m_parks.ItemCount() - 1;
			return true;
		}
		park = 0;
		return false;
	}
}
