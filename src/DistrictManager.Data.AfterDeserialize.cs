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
		private Dictionary<int, string> m_TempStyleMap;

		private ushort FindStyleByName(string name)
		{
			DistrictManager instance = Singleton<DistrictManager>.instance;
			if (instance.m_Styles != null)
			{
				for (ushort num = 0; num < instance.m_Styles.Length; num++)
				{
					if (instance.m_Styles[(int)num].FullName.Equals(name))
					{
						// Styles are stored one-based, so 0 stays free to mean no style. An
						// unknown name falls through to that 0.
						return (ushort)(num + 1);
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
			DistrictManager instance = Singleton<DistrictManager>.instance;
			District[] buffer = instance.m_districts.m_buffer;
			DistrictPark[] buffer2 = instance.m_parks.m_buffer;
			DistrictManager.Cell[] districtGrid = instance.m_districtGrid;
			DistrictManager.Cell[] parkGrid = instance.m_parkGrid;
			int num = districtGrid.Length;
			int num2 = parkGrid.Length;
			for (int i = 0; i < num; i++)
			{
				DistrictManager.Cell cell = districtGrid[i];
				// Every slot is added, including district 0, so slot 0's total also gathers
				// unassigned area.
				buffer[(int)cell.m_district1].m_totalAlpha += cell.m_alpha1;
				buffer[(int)cell.m_district2].m_totalAlpha += cell.m_alpha2;
				buffer[(int)cell.m_district3].m_totalAlpha += cell.m_alpha3;
				buffer[(int)cell.m_district4].m_totalAlpha += cell.m_alpha4;
			}
			// Slot 0 is skipped. Only created parks are checked. Park types not listed below are
			// never marked invalid.
			for (int j = 1; j < MAX_DISTRICT_COUNT; j++)
			{
				if ((buffer2[j].m_flags & DistrictPark.Flags.Created) != DistrictPark.Flags.None)
				{
					switch (buffer2[j].m_parkType)
					{
						case DistrictPark.ParkType.Generic:
						case DistrictPark.ParkType.AmusementPark:
						case DistrictPark.ParkType.Zoo:
						case DistrictPark.ParkType.NatureReserve:
						{
							if (!Singleton<LoadingManager>.instance.SupportsExpansion(Expansion.Parks))
							{
								buffer2[j].m_flags |= DistrictPark.Flags.Invalid;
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
								buffer2[j].m_flags |= DistrictPark.Flags.Invalid;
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
								buffer2[j].m_flags |= DistrictPark.Flags.Invalid;
							}
							break;
						}
					}
				}
			}
			for (int k = 0; k < num2; k++)
			{
				bool flag = false;
				DistrictManager.Cell value = parkGrid[k];
				// A cell slot pointing at an invalid park is reset to park 0. The slot's weight is
				// kept and merged further down.
				if ((buffer2[(int)value.m_district1].m_flags & DistrictPark.Flags.Invalid) != DistrictPark.Flags.None)
				{
					value.m_district1 = 0;
					flag = true;
				}
				if ((buffer2[(int)value.m_district2].m_flags & DistrictPark.Flags.Invalid) != DistrictPark.Flags.None)
				{
					value.m_district2 = 0;
					flag = true;
				}
				if ((buffer2[(int)value.m_district3].m_flags & DistrictPark.Flags.Invalid) != DistrictPark.Flags.None)
				{
					value.m_district3 = 0;
					flag = true;
				}
				if ((buffer2[(int)value.m_district4].m_flags & DistrictPark.Flags.Invalid) != DistrictPark.Flags.None)
				{
					value.m_district4 = 0;
					flag = true;
				}
				if (flag)
				{
					// num3 records which slot (1 to 4) first holds park 0. It stays 0 while no
					// such slot has been seen. Slots that were already 0 before this pass are
					// merged the same way.
					int num3 = 0;
					if (value.m_district1 == 0)
					{
						num3 = 1;
					}
					if (value.m_district2 == 0)
					{
						if (num3 == 1)
						{
							// Weight from a cleared slot is pooled into the first slot that holds
							// park 0, capped at 255 so the byte cannot wrap. For example, 200 +
							// 100 gives 255, not 44.
							value.m_alpha1 = (byte)Mathf.Min(255, value.m_alpha1 + value.m_alpha2);
							value.m_alpha2 = 0;
						}
						else
						{
							num3 = 2;
						}
					}
					if (value.m_district3 == 0)
					{
						if (num3 == 1)
						{
							value.m_alpha1 = (byte)Mathf.Min(255, value.m_alpha1 + value.m_alpha3);
							value.m_alpha3 = 0;
						}
						else if (num3 == 2)
						{
							value.m_alpha2 = (byte)Mathf.Min(255, value.m_alpha2 + value.m_alpha3);
							value.m_alpha3 = 0;
						}
						else
						{
							num3 = 3;
						}
					}
					if (value.m_district4 == 0)
					{
						if (num3 == 1)
						{
							value.m_alpha1 = (byte)Mathf.Min(255, value.m_alpha1 + value.m_alpha4);
							value.m_alpha4 = 0;
						}
						else if (num3 == 2)
						{
							value.m_alpha2 = (byte)Mathf.Min(255, value.m_alpha2 + value.m_alpha4);
							value.m_alpha4 = 0;
						}
						else if (num3 == 3)
						{
							value.m_alpha3 = (byte)Mathf.Min(255, value.m_alpha3 + value.m_alpha4);
							value.m_alpha4 = 0;
						}
					}
					// Each comparison is made against slot 1 only, so afterwards slot 1 holds the
					// largest weight. Slots 2 to 4 are not sorted among themselves.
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
					parkGrid[k] = value;
				}
				// Totals are added after the cleanup, so area taken from invalid parks counts
				// toward park 0.
				buffer2[(int)value.m_district1].m_totalAlpha += value.m_alpha1;
				buffer2[(int)value.m_district2].m_totalAlpha += value.m_alpha2;
				buffer2[(int)value.m_district3].m_totalAlpha += value.m_alpha3;
				buffer2[(int)value.m_district4].m_totalAlpha += value.m_alpha4;
			}
			// Saves older than this format version get their park gates checked again later.
			if (s.version < 110011u)
			{
				instance.m_parkGateCheckNeeded = true;
			}
			foreach (int current in m_TempStyleMap.Keys)
			{
				instance.m_districts.m_buffer[current].m_Style = FindStyleByName(m_TempStyleMap[current]);
			}
			// ItemCount includes the reserved slot 0, which is left out of the count.
			instance.m_districtCount = (int)instance.m_districts.ItemCount() - 1;
			instance.m_parkCount = (int)instance.m_parks.ItemCount() - 1;
			// Refresh the whole 512 by 512 grid, so every cell is rebuilt from the restored data.
			instance.AreaModified(0, 0, 511, 511, true);
			instance.ParksAreaModified(0, 0, 511, 511, true);
			Singleton<LoadingManager>.instance.m_loadingProfilerSimulation.EndAfterDeserialize(s, "DistrictManager");
		}
	}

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
