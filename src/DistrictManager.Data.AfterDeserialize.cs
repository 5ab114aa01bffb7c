/*
 * Rebuilds the district and park state that is derived from loaded data, after a saved game is
 * read. AfterDeserialize adds each grid cell's weights into the totals of the districts and parks
 * the cell names. It marks created parks whose expansion is unavailable as Invalid, removes those
 * parks from the park grid and merges the freed weight. It then resolves the saved style names
 * through FindStyleByName, recounts districts and parks, and marks the full 0 to 511 grid range as
 * modified. Cell is the record for each grid square: four id slots, each paired with an alpha
 * weight.
 */
using System;
using System.Collections.Generic;
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.IO;
using ColossalFramework.Math;
using ColossalFramework.Plugins;
using ColossalFramework.Steamworks;
using ColossalFramework.Threading;
using ICities;
using UnityEngine;

public partial class DistrictManager : SimulationManagerBase<DistrictManager, DistrictProperties>, ISimulationManager, IRenderableManager
{
	public partial class Data : IDataContainer
	{
		/// <summary>
		/// Maps a district index in m_districts.m_buffer to a style full name. AfterDeserialize
		/// iterates it, so it must be filled before that call.
		/// </summary>
		private Dictionary<int, string> m_TempStyleMap;

		/// <summary>
		/// Returns the 1-based position of the first style whose FullName matches exactly, so a
		/// match at array index 0 gives 1. If the style array is null or no name matches, it logs a
		/// warning and returns 0.
		/// </summary>
		private ushort FindStyleByName(string name)
		{
			DistrictManager districtManager = Singleton<DistrictManager>.instance;
			if (districtManager.m_Styles != null)
			{
				for (ushort index = 0; index < districtManager.m_Styles.Length; index++)
				{
					if (districtManager.m_Styles[index].FullName.Equals(name))
					{
						return (ushort)(index + 1);
					}
				}
			}
			CODebugBase<LogChannel>.Warn(LogChannel.Modding, "Warning: Unknown district style: " + name);
			return 0;
		}

		public void AfterDeserialize(DataSerializer s)
		{
			Singleton<LoadingManager>.instance.m_loadingProfilerSimulation.BeginAfterDeserialize(s, "DistrictManager");
			Singleton<LoadingManager>.instance.WaitUntilEssentialScenesLoaded();
			DistrictManager districtManager = Singleton<DistrictManager>.instance;
			District[] districts = districtManager.m_districts.m_buffer;
			DistrictPark[] parks = districtManager.m_parks.m_buffer;
			DistrictManager.Cell[] districtGrid = districtManager.m_districtGrid;
			DistrictManager.Cell[] parkGrid = districtManager.m_parkGrid;
			int districtGridLength = districtGrid.Length;
			int parkGridLength = parkGrid.Length;
			// Every cell adds all four of its alpha weights to the districts named in its slots,
			// including slot value 0. Each district's m_totalAlpha becomes the sum of its weight
			// over the grid.
			for (int i = 0; i < districtGridLength; i++)
			{
				DistrictManager.Cell cell = districtGrid[i];
				districts[cell.m_district1].m_totalAlpha += cell.m_alpha1;
				districts[cell.m_district2].m_totalAlpha += cell.m_alpha2;
				districts[cell.m_district3].m_totalAlpha += cell.m_alpha3;
				districts[cell.m_district4].m_totalAlpha += cell.m_alpha4;
			}
			// Starts at 1 because park 0 is the id that cleared cells fall back to. Park types not
			// listed in the switch are never marked Invalid here.
			for (int j = 1; j < MAX_DISTRICT_COUNT; j++)
			{
				if ((parks[j].m_flags & DistrictPark.Flags.Created) != DistrictPark.Flags.None)
				{
					switch (parks[j].m_parkType)
					{
						case DistrictPark.ParkType.Generic:
						case DistrictPark.ParkType.AmusementPark:
						case DistrictPark.ParkType.Zoo:
						case DistrictPark.ParkType.NatureReserve:
						{
							if (!Singleton<LoadingManager>.instance.SupportsExpansion(Expansion.Parks))
							{
								parks[j].m_flags |= DistrictPark.Flags.Invalid;
							}
							break;
						}
						case DistrictPark.ParkType.Industry:
						case DistrictPark.ParkType.Farming:
						case DistrictPark.ParkType.Forestry:
						case DistrictPark.ParkType.Ore:
						case DistrictPark.ParkType.Oil:
						{
							if (!Singleton<LoadingManager>.instance.SupportsExpansion(Expansion.Industry))
							{
								parks[j].m_flags |= DistrictPark.Flags.Invalid;
							}
							break;
						}
						case DistrictPark.ParkType.GenericCampus:
						case DistrictPark.ParkType.TradeSchool:
						case DistrictPark.ParkType.LiberalArts:
						case DistrictPark.ParkType.University:
						{
							if (!Singleton<LoadingManager>.instance.SupportsExpansion(Expansion.Campuses))
							{
								parks[j].m_flags |= DistrictPark.Flags.Invalid;
							}
							break;
						}
					}
				}
			}
			// Each park cell has every slot that refers to an Invalid park reset to 0. Only a
			// changed cell is rewritten.
			for (int k = 0; k < parkGridLength; k++)
			{
				bool cleared = false;
				DistrictManager.Cell value = parkGrid[k];
				if ((parks[value.m_district1].m_flags & DistrictPark.Flags.Invalid) != DistrictPark.Flags.None)
				{
					value.m_district1 = 0;
					cleared = true;
				}
				if ((parks[value.m_district2].m_flags & DistrictPark.Flags.Invalid) != DistrictPark.Flags.None)
				{
					value.m_district2 = 0;
					cleared = true;
				}
				if ((parks[value.m_district3].m_flags & DistrictPark.Flags.Invalid) != DistrictPark.Flags.None)
				{
					value.m_district3 = 0;
					cleared = true;
				}
				if ((parks[value.m_district4].m_flags & DistrictPark.Flags.Invalid) != DistrictPark.Flags.None)
				{
					value.m_district4 = 0;
					cleared = true;
				}
				// Weights of all slots now holding park 0 collect into the first such slot, capped
				// at 255. For example, if slots 2 and 4 are 0 with alphas 40 and 30, alpha2
				// becomes 70 and alpha4 becomes 0.
				if (cleared)
				{
					// zeroSlot records which slot (1 to 4) first holds park 0. It stays 0 while no
					// such slot has been seen. Slots that were already 0 before this pass are
					// merged the same way.
					int zeroSlot = 0;
					if (value.m_district1 == 0)
					{
						zeroSlot = 1;
					}
					if (value.m_district2 == 0)
					{
						if (zeroSlot == 1)
						{
							value.m_alpha1 = (byte)Mathf.Min(255, value.m_alpha1 + value.m_alpha2);
							value.m_alpha2 = 0;
						}
						else
						{
							zeroSlot = 2;
						}
					}
					if (value.m_district3 == 0)
					{
						if (zeroSlot == 1)
						{
							value.m_alpha1 = (byte)Mathf.Min(255, value.m_alpha1 + value.m_alpha3);
							value.m_alpha3 = 0;
						}
						else if (zeroSlot == 2)
						{
							value.m_alpha2 = (byte)Mathf.Min(255, value.m_alpha2 + value.m_alpha3);
							value.m_alpha3 = 0;
						}
						else
						{
							zeroSlot = 3;
						}
					}
					if (value.m_district4 == 0)
					{
						if (zeroSlot == 1)
						{
							value.m_alpha1 = (byte)Mathf.Min(255, value.m_alpha1 + value.m_alpha4);
							value.m_alpha4 = 0;
						}
						else if (zeroSlot == 2)
						{
							value.m_alpha2 = (byte)Mathf.Min(255, value.m_alpha2 + value.m_alpha4);
							value.m_alpha4 = 0;
						}
						else if (zeroSlot == 3)
						{
							value.m_alpha3 = (byte)Mathf.Min(255, value.m_alpha3 + value.m_alpha4);
							value.m_alpha4 = 0;
						}
					}
					// Each later slot is compared with slot 1 in turn, and the larger weight and
					// its id are moved into slot 1. Slot 1 ends with the greatest weight, but
					// slots 2 to 4 are not ordered among themselves.
					if (value.m_alpha2 > value.m_alpha1)
					{
						DistrictManager.Exchange(ref value.m_alpha1, ref value.m_alpha2, ref value.m_district1, ref value.m_district2);
					}
					if (value.m_alpha3 > value.m_alpha1)
					{
						DistrictManager.Exchange(ref value.m_alpha1, ref value.m_alpha3, ref value.m_district1, ref value.m_district3);
					}
					if (value.m_alpha4 > value.m_alpha1)
					{
						DistrictManager.Exchange(ref value.m_alpha1, ref value.m_alpha4, ref value.m_district1, ref value.m_district4);
					}
					// Cell is a struct, so value is a copy and the edits reach the grid only
					// through this store.
					parkGrid[k] = value;
				}
				// Park totals are summed after the cleanup, so Invalid parks receive no weight
				// from cells that were cleared.
				parks[value.m_district1].m_totalAlpha += value.m_alpha1;
				parks[value.m_district2].m_totalAlpha += value.m_alpha2;
				parks[value.m_district3].m_totalAlpha += value.m_alpha3;
				parks[value.m_district4].m_totalAlpha += value.m_alpha4;
			}
			// Saves older than format version 110011 turn on the park gate check flag.
			if (s.version < 110011u)
			{
				districtManager.m_parkGateCheckNeeded = true;
			}
			// A name with no matching style resolves to 0.
			foreach (int current in m_TempStyleMap.Keys)
			{
				districtManager.m_districts.m_buffer[current].m_Style = FindStyleByName(m_TempStyleMap[current]);
			}
			// One is subtracted from each item count, which matches index 0, the slot the park
			// loop also skips.
			districtManager.m_districtCount = (int)districtManager.m_districts.ItemCount() - 1;
			districtManager.m_parkCount = (int)districtManager.m_parks.ItemCount() - 1;
			// Both grids are refreshed over their full coordinate range so that anything derived
			// from the cells is rebuilt from the corrected data.
			districtManager.AreaModified(0, 0, 511, 511, true);
			districtManager.ParksAreaModified(0, 0, 511, 511, true);
			Singleton<LoadingManager>.instance.m_loadingProfilerSimulation.EndAfterDeserialize(s, "DistrictManager");
		}
	}

	/// <summary>
	/// Slot n's id (m_districtN) is a district or park index, and its weight is m_alphaN.
	/// </summary>
	public struct Cell
	{
		public byte m_district1;

		public byte m_district2;

		public byte m_district3;

		public byte m_district4;

		public byte m_alpha1;

		public byte m_alpha2;

		public byte m_alpha3;

		public byte m_alpha4;
	}

	private struct TempDistrictData
	{
		public int m_averageX;

		public int m_averageZ;

		public int m_bestScore;

		public short m_divider;

		public ushort m_bestLocation;
	}
}
