/*
 * Writes the whole district and park state of the city to a save stream, in one fixed order that
 * makes up the stream's layout. It first writes the flag arrays for districts and parks, then
 * every policy bit, then one detail record for each district or park whose flags are not None.
 * After those come both area grids, the guide objects and three counters. The method takes its
 * data from the DistrictManager singleton rather than from this Data object. It also changes live
 * state: it fills in a missing campus ledger, coach hire array or away-match array before writing
 * it.
 */
using System;
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.IO;
using ColossalFramework.Math;
using ColossalFramework.Plugins;
using ColossalFramework.Threading;
using UnityEngine;

public partial class DistrictManager : SimulationManagerBase<DistrictManager, DistrictProperties>, ISimulationManager, IRenderableManager
{
    public partial class Data : IDataContainer
    {
       public void Serialize(DataSerializer s)
			{
				// Marks the start of this section for the loading profiler; the matching
				// EndSerialize at the end of the method uses the same "DistrictManager" label.
				Singleton<LoadingManager>.instance.m_loadingProfilerSimulation.BeginSerialize(s, "DistrictManager");
				DistrictManager districtManager = Singleton<DistrictManager>.instance;
				District[] districts = districtManager.m_districts.m_buffer;
				DistrictPark[] parks = districtManager.m_parks.m_buffer;
				DistrictManager.Cell[] districtGrid = districtManager.m_districtGrid;
				DistrictManager.Cell[] parkGrid = districtManager.m_parkGrid;
				// The counts are the full lengths of the buffers, not the number of areas in use,
				// so unused slots are written as well; their None flags are what lets the later
				// loops skip them.
				int districtCount = districts.Length;
				int parkCount = parks.Length;
				int districtGridLength = districtGrid.Length;
				int parkGridLength = parkGrid.Length;

				// Flags go first and cover every slot, so the flags alone show which slots get a
				// detail record further down.
				EncodedArray.UInt districtFlags = EncodedArray.UInt.BeginWrite(s);
				for (int i = 0; i < districtCount; i++)
				{
					districtFlags.Write((uint)districts[i].m_flags);
				}
				districtFlags.EndWrite();
				// Park flags use the same scheme, but as their own encoded array after the
				// district flags.
				EncodedArray.UInt parkFlags = EncodedArray.UInt.BeginWrite(s);
				for (int j = 0; j < parkCount; j++)
				{
					parkFlags.Write((uint)parks[j].m_flags);
				}
				parkFlags.EndWrite();
				// All policy fields share one bool array, written bit by bit: for each bit 0..31,
				// that bit of every district in turn. Twelve district fields and three park fields
				// give 32*(12*D + 3*P) bools. Example with D districts: bit 3 of district 5's
				// taxation value is the third field, so it sits at 2*32*D + 3*D + 5.
				EncodedArray.Bool policyBits = EncodedArray.Bool.BeginWrite(s);
				for (int k = 0; k < 32; k++)
				{
					for (int l = 0; l < districtCount; l++)
					{
						// At k = 31, 1 << k is int.MinValue; the AND keeps only that sign bit, and
						// the != 0 test still catches it, so all 32 bits survive.
						policyBits.Write(((int)districts[l].m_specializationPolicies & 1 << k) != 0);
					}
				}
				for (int m = 0; m < 32; m++)
				{
					for (int n = 0; n < districtCount; n++)
					{
						policyBits.Write(((int)districts[n].m_servicePolicies & 1 << m) != 0);
					}
				}
				for (int bit = 0; bit < 32; bit++)
				{
					for (int index = 0; index < districtCount; index++)
					{
						policyBits.Write(((int)districts[index].m_taxationPolicies & 1 << bit) != 0);
					}
				}
				// From here on each district field follows the same bit-by-bit pattern; swapping
				// two blocks would move every later bit in the array.
				for (int bit = 0; bit < 32; bit++)
				{
					for (int index = 0; index < districtCount; index++)
					{
						policyBits.Write(((int)districts[index].m_cityPlanningPolicies & 1 << bit) != 0);
					}
				}
				for (int bit = 0; bit < 32; bit++)
				{
					for (int index = 0; index < districtCount; index++)
					{
						policyBits.Write(((int)districts[index].m_specialPolicies & 1 << bit) != 0);
					}
				}
				for (int bit = 0; bit < 32; bit++)
				{
					for (int index = 0; index < districtCount; index++)
					{
						// The Effect variants get their own blocks, separate from the chosen
						// policies, with the same 32*D layout.
						policyBits.Write(((int)districts[index].m_specializationPoliciesEffect & 1 << bit) != 0);
					}
				}
				for (int bit = 0; bit < 32; bit++)
				{
					for (int index = 0; index < districtCount; index++)
					{
						policyBits.Write(((int)districts[index].m_servicePoliciesEffect & 1 << bit) != 0);
					}
				}
				for (int bit = 0; bit < 32; bit++)
				{
					for (int index = 0; index < districtCount; index++)
					{
						policyBits.Write(((int)districts[index].m_taxationPoliciesEffect & 1 << bit) != 0);
					}
				}
				for (int bit = 0; bit < 32; bit++)
				{
					for (int index = 0; index < districtCount; index++)
					{
						policyBits.Write(((int)districts[index].m_cityPlanningPoliciesEffect & 1 << bit) != 0);
					}
				}
				for (int bit = 0; bit < 32; bit++)
				{
					for (int index = 0; index < districtCount; index++)
					{
						policyBits.Write(((int)districts[index].m_specialPoliciesEffect & 1 << bit) != 0);
					}
				}
				for (int bit = 0; bit < 32; bit++)
				{
					for (int index = 0; index < districtCount; index++)
					{
						policyBits.Write(((int)districts[index].m_eventPolicies & 1 << bit) != 0);
					}
				}
				for (int bit = 0; bit < 32; bit++)
				{
					for (int index = 0; index < districtCount; index++)
					{
						policyBits.Write(((int)districts[index].m_eventPoliciesEffect & 1 << bit) != 0);
					}
				}
				// The park blocks loop over parkCount, so their size depends on the park buffer
				// length rather than the district count.
				for (int bit = 0; bit < 32; bit++)
				{
					for (int index = 0; index < parkCount; index++)
					{
						policyBits.Write(((int)parks[index].m_eventPolicies & 1 << bit) != 0);
					}
				}
				for (int bit = 0; bit < 32; bit++)
				{
					for (int index = 0; index < parkCount; index++)
					{
						policyBits.Write(((int)parks[index].m_parkPolicies & 1 << bit) != 0);
					}
				}
				for (int bit = 0; bit < 32; bit++)
				{
					for (int index = 0; index < parkCount; index++)
					{
						policyBits.Write(((int)parks[index].m_parkPoliciesEffect & 1 << bit) != 0);
					}
				}
				// One EndWrite closes all fifteen policy blocks together; nothing else may be
				// written to s before this.
				policyBits.EndWrite();

				// Slots with no flags write nothing here, so the detail records are packed in slot
				// order and only match up through the flags array.
				for (int districtIndex = 0; districtIndex < districtCount; districtIndex++)
				{
					if (districts[districtIndex].m_flags != District.Flags.None)
					{
						// Each record starts with the seed and the plain values, then the
						// district's data objects, each serialized in turn.
						s.WriteULong64(districts[districtIndex].m_randomSeed);
						districts[districtIndex].m_populationData.Serialize(s);
						s.WriteUInt8((uint)districts[districtIndex].m_finalHappiness);
						s.WriteUInt8((uint)districts[districtIndex].m_finalCrimeRate);
						districts[districtIndex].m_childData.Serialize(s);
						districts[districtIndex].m_teenData.Serialize(s);
						districts[districtIndex].m_youngData.Serialize(s);
						districts[districtIndex].m_adultData.Serialize(s);
						districts[districtIndex].m_seniorData.Serialize(s);
						districts[districtIndex].m_elementaryEligibleData.Serialize(s);
						districts[districtIndex].m_highschoolEligibleData.Serialize(s);
						districts[districtIndex].m_universityEligibleData.Serialize(s);
						districts[districtIndex].m_residentialData.Serialize(s);
						districts[districtIndex].m_commercialData.Serialize(s);
						districts[districtIndex].m_visitorData.Serialize(s);
						districts[districtIndex].m_industrialData.Serialize(s);
						districts[districtIndex].m_officeData.Serialize(s);
						districts[districtIndex].m_playerData.Serialize(s);
						districts[districtIndex].m_farmingData.Serialize(s);
						districts[districtIndex].m_forestryData.Serialize(s);
						districts[districtIndex].m_oreData.Serialize(s);
						districts[districtIndex].m_oilData.Serialize(s);
						districts[districtIndex].m_leisureData.Serialize(s);
						districts[districtIndex].m_touristData.Serialize(s);
						districts[districtIndex].m_organicData.Serialize(s);
						districts[districtIndex].m_selfsufficientData.Serialize(s);
						districts[districtIndex].m_hightechData.Serialize(s);
						districts[districtIndex].m_birthData.Serialize(s);
						districts[districtIndex].m_deathData.Serialize(s);
						districts[districtIndex].m_educated0Data.Serialize(s);
						districts[districtIndex].m_educated1Data.Serialize(s);
						districts[districtIndex].m_educated2Data.Serialize(s);
						districts[districtIndex].m_educated3Data.Serialize(s);
						districts[districtIndex].m_education1Data.Serialize(s);
						districts[districtIndex].m_education2Data.Serialize(s);
						districts[districtIndex].m_education3Data.Serialize(s);
						districts[districtIndex].m_student1Data.Serialize(s);
						districts[districtIndex].m_student2Data.Serialize(s);
						districts[districtIndex].m_student3Data.Serialize(s);
						districts[districtIndex].m_productionData.Serialize(s);
						districts[districtIndex].m_playerConsumption.Serialize(s);
						districts[districtIndex].m_residentialConsumption.Serialize(s);
						districts[districtIndex].m_commercialConsumption.Serialize(s);
						districts[districtIndex].m_industrialConsumption.Serialize(s);
						districts[districtIndex].m_officeConsumption.Serialize(s);
						districts[districtIndex].m_usageData.Serialize(s);
						districts[districtIndex].m_groundData.Serialize(s);
						districts[districtIndex].m_importData.Serialize(s);
						districts[districtIndex].m_exportData.Serialize(s);
						districts[districtIndex].m_tourist1Data.Serialize(s);
						districts[districtIndex].m_tourist2Data.Serialize(s);
						districts[districtIndex].m_tourist3Data.Serialize(s);
						districts[districtIndex].m_hippieData.Serialize(s);
						districts[districtIndex].m_hipsterData.Serialize(s);
						districts[districtIndex].m_redneckData.Serialize(s);
						// The data objects must keep this exact order; the record has no field
						// tags, so a moved call shifts every later byte.
						districts[districtIndex].m_gangstaData.Serialize(s);

						// A style of 0 means none and writes only a false bool. Any other value is
						// a 1-based index into m_Styles, so style 3 writes m_Styles[2].FullName.
						ushort styleValue = districts[districtIndex].m_Style;
						s.WriteBool(styleValue > 0);
						if (styleValue > 0)
						{
							// A style value larger than the current m_Styles length writes the
							// fixed placeholder string, so the record still holds a string after
							// the true bool.
							if (styleValue <= districtManager.m_Styles.Length)
							{
								s.WriteUniqueString(districtManager.m_Styles[styleValue - 1].FullName);
							}
							else
							{
								s.WriteUniqueString("Unknown style");
							}
						}

						// The library visitor data comes after the style, so it is the last item
						// in each district record.
						districts[districtIndex].m_libraryVisitorData.Serialize(s);
					}
				}
				// Park records use the same rule: only slots with flags get a record, in slot
				// order.
				for (int parkIndex = 0; parkIndex < parkCount; parkIndex++)
				{
					if (parks[parkIndex].m_flags != DistrictPark.Flags.None)
					{
						s.WriteULong64(parks[parkIndex].m_randomSeed);
						s.WriteUInt16(parks[parkIndex].m_mainGate);
						s.WriteUInt16(parks[parkIndex].m_condition);
						s.WriteUInt16(parks[parkIndex].m_tempEntertainmentAccumulation);
						s.WriteUInt16(parks[parkIndex].m_finalEntertainmentAccumulation);
						s.WriteUInt32(parks[parkIndex].m_lastVisitorCount);
						s.WriteUInt32(parks[parkIndex].m_totalVisitorCount);
						s.WriteUInt32(parks[parkIndex].m_tempTicketIncome);
						s.WriteUInt32(parks[parkIndex].m_finalTicketIncome);
						s.WriteUInt16(parks[parkIndex].m_ticketPrice);
						s.WriteUInt16(parks[parkIndex].m_tempResidentCount);
						s.WriteUInt16(parks[parkIndex].m_finalResidentCount);
						s.WriteUInt16(parks[parkIndex].m_tempTouristCount);
						s.WriteUInt16(parks[parkIndex].m_finalTouristCount);
						// Enum fields are cast to uint and stored in one byte each.
						s.WriteUInt8((uint)parks[parkIndex].m_parkType);
						s.WriteUInt8((uint)parks[parkIndex].m_parkLevel);
						s.WriteUInt16(parks[parkIndex].m_randomGate);
						s.WriteUInt8(parks[parkIndex].m_tempGateCount);
						s.WriteUInt8(parks[parkIndex].m_finalGateCount);
						s.WriteUInt16(parks[parkIndex].m_tempVisitorCapacity);
						s.WriteUInt16(parks[parkIndex].m_finalVisitorCapacity);
						s.WriteUInt16(parks[parkIndex].m_tempMainCapacity);
						s.WriteUInt16(parks[parkIndex].m_finalMainCapacity);
						s.WriteUInt8(parks[parkIndex].m_dayNightCount);
						s.WriteUInt16(parks[parkIndex].m_tempAttractivenessAccumulation);
						s.WriteUInt16(parks[parkIndex].m_finalAttractivenessAccumulation);
						s.WriteUInt8(parks[parkIndex].m_areaFactor);
						s.WriteUInt8(parks[parkIndex].m_tempWorkEfficiencyDelta);
						s.WriteUInt8(parks[parkIndex].m_tempStorageDelta);
						s.WriteUInt8(parks[parkIndex].m_finalWorkEfficiencyDelta);
						s.WriteUInt8(parks[parkIndex].m_finalStorageDelta);
						// Total production is written as a 64-bit value, unlike the 16- and 32-bit
						// counters around it.
						s.WriteULong64(parks[parkIndex].m_totalProductionAmount);
						s.WriteUInt16(parks[parkIndex].m_tempWorkerCount);
						s.WriteUInt16(parks[parkIndex].m_finalWorkerCount);
						// The industry block and the campus block are each added only when their
						// property is true, industry first. A park record's length therefore
						// depends on its type.
						if (parks[parkIndex].IsIndustry)
						{
							parks[parkIndex].m_grainData.Serialize(s);
							parks[parkIndex].m_logsData.Serialize(s);
							parks[parkIndex].m_oreData.Serialize(s);
							parks[parkIndex].m_oilData.Serialize(s);
							parks[parkIndex].m_animalProductsData.Serialize(s);
							parks[parkIndex].m_floursData.Serialize(s);
							parks[parkIndex].m_paperData.Serialize(s);
							parks[parkIndex].m_planedTimberData.Serialize(s);
							parks[parkIndex].m_petroleumData.Serialize(s);
							parks[parkIndex].m_plasticsData.Serialize(s);
							parks[parkIndex].m_glassData.Serialize(s);
							parks[parkIndex].m_metalsData.Serialize(s);
							parks[parkIndex].m_luxuryProductsData.Serialize(s);
						}
						if (parks[parkIndex].IsCampus)
						{
							s.WriteUInt16(parks[parkIndex].m_studentCount);
							s.WriteUInt16(parks[parkIndex].m_studentCapacity);
							s.WriteUInt16(parks[parkIndex].m_campusBuildingAttractiveness);
							parks[parkIndex].m_academicWorksData.Serialize(s);
							parks[parkIndex].m_currentYearReportData.Serialize(s);
							parks[parkIndex].m_lastYearReportData.Serialize(s);
							parks[parkIndex].m_secondLastYearReportData.Serialize(s);
							// A null ledger is replaced with a new one and kept on the park, so
							// saving also sets up this field.
							if (parks[parkIndex].m_ledger == null)
							{
								parks[parkIndex].m_ledger = new DistrictYearReportLedger();
							}
							parks[parkIndex].m_ledger.Serialize(s);
							s.WriteBool(parks[parkIndex].m_isMainCampus);

							s.WriteUInt8((uint)parks[parkIndex].m_grantType);
							s.WriteUInt8(parks[parkIndex].m_coachCount);
							s.WriteInt16(parks[parkIndex].m_cheerleadingBudget);
							s.WriteUInt8(parks[parkIndex].m_academicStaffCount);
							s.WriteFloat(parks[parkIndex].m_academicStaffAccumulation);

							// Coach hire times are written as DateTime.Ticks in their own long
							// array. A null or empty array is first replaced by 25 default
							// DateTimes, which write 25 zero ticks. A non-empty array of any other
							// length is written at its own length.
							EncodedArray.Long coachHireTimes = EncodedArray.Long.BeginWrite(s);
							if (parks[parkIndex].m_coachHireTimes == null || parks[parkIndex].m_coachHireTimes.Length == 0)
							{
								parks[parkIndex].m_coachHireTimes = new DateTime[25];
							}
							for (int i = 0; i < parks[parkIndex].m_coachHireTimes.Length; i++)
							{
								coachHireTimes.Write(parks[parkIndex].m_coachHireTimes[i].Ticks);
							}
							coachHireTimes.EndWrite();

							s.WriteUInt8((uint)parks[parkIndex].m_winProbability);

							s.WriteInt16(parks[parkIndex].m_varsityIdentityIndex);
							// The varsity colour is written as three bytes, r, g and b, in their
							// own byte array; no alpha value is written.
							EncodedArray.Byte varsityColor = EncodedArray.Byte.BeginWrite(s);
							varsityColor.Write(parks[parkIndex].m_varsityColor.r);
							varsityColor.Write(parks[parkIndex].m_varsityColor.g);
							varsityColor.Write(parks[parkIndex].m_varsityColor.b);
							varsityColor.EndWrite();

							s.WriteInt16(parks[parkIndex].m_lifetimeTrophies);
							s.WriteInt16(parks[parkIndex].m_staticVarsityAttractivenessModifier);
							s.WriteInt16(parks[parkIndex].m_dynamicVarsityAttractivenessModifier);

							// The sports value is cast to uint and written as 16 bits, so only its
							// low 16 bits are kept.
							s.WriteUInt16((uint)parks[parkIndex].m_sports);

							// Unlike the coach array, this array must hold exactly five entries; a
							// null array or one of any other length is replaced by five false
							// values before writing.
							EncodedArray.Bool varsityMatchData = EncodedArray.Bool.BeginWrite(s);
							if (parks[parkIndex].m_awayMatchesDone == null || parks[parkIndex].m_awayMatchesDone.Length != 5)
							{
								parks[parkIndex].m_awayMatchesDone = new bool[5];
							}
							for (int i = 0; i < parks[parkIndex].m_awayMatchesDone.Length; i++)
							{
								varsityMatchData.Write(parks[parkIndex].m_awayMatchesDone[i]);
							}
							varsityMatchData.EndWrite();

							// The building count closes the campus block and so each park record
							// that has one.
							s.WriteInt16(parks[parkIndex].m_campusBuildingCount);

						}
					}
				}
				// Grid cells are written field by field: all m_district1 values, then all
				// m_district2, and so on, and then alpha1 to alpha4. A grid of N cells gives 8*N
				// bytes; for example, alpha2 of cell c sits at 5*N + c.
				EncodedArray.Byte districtCells = EncodedArray.Byte.BeginWrite(s);
				for (int cell = 0; cell < districtGridLength; cell++)
				{
					districtCells.Write(districtGrid[cell].m_district1);
				}
				for (int cell = 0; cell < districtGridLength; cell++)
				{
					districtCells.Write(districtGrid[cell].m_district2);
				}
				for (int cell = 0; cell < districtGridLength; cell++)
				{
					districtCells.Write(districtGrid[cell].m_district3);
				}
				for (int cell = 0; cell < districtGridLength; cell++)
				{
					districtCells.Write(districtGrid[cell].m_district4);
				}
				for (int cell = 0; cell < districtGridLength; cell++)
				{
					districtCells.Write(districtGrid[cell].m_alpha1);
				}
				for (int cell = 0; cell < districtGridLength; cell++)
				{
					districtCells.Write(districtGrid[cell].m_alpha2);
				}
				for (int cell = 0; cell < districtGridLength; cell++)
				{
					districtCells.Write(districtGrid[cell].m_alpha3);
				}
				for (int cell = 0; cell < districtGridLength; cell++)
				{
					districtCells.Write(districtGrid[cell].m_alpha4);
				}
				districtCells.EndWrite();
				// The park grid uses the same eight-field layout, in its own byte array after the
				// district grid.
				EncodedArray.Byte parkCells = EncodedArray.Byte.BeginWrite(s);
				for (int cell = 0; cell < parkGridLength; cell++)
				{
					parkCells.Write(parkGrid[cell].m_district1);
				}
				for (int cell = 0; cell < parkGridLength; cell++)
				{
					parkCells.Write(parkGrid[cell].m_district2);
				}
				for (int cell = 0; cell < parkGridLength; cell++)
				{
					parkCells.Write(parkGrid[cell].m_district3);
				}
				for (int cell = 0; cell < parkGridLength; cell++)
				{
					parkCells.Write(parkGrid[cell].m_district4);
				}
				for (int cell = 0; cell < parkGridLength; cell++)
				{
					parkCells.Write(parkGrid[cell].m_alpha1);
				}
				for (int cell = 0; cell < parkGridLength; cell++)
				{
					parkCells.Write(parkGrid[cell].m_alpha2);
				}
				for (int cell = 0; cell < parkGridLength; cell++)
				{
					parkCells.Write(parkGrid[cell].m_alpha3);
				}
				for (int cell = 0; cell < parkGridLength; cell++)
				{
					parkCells.Write(parkGrid[cell].m_alpha4);
				}
				parkCells.EndWrite();
				// The guide objects follow in a fixed order; three of them go through
				// BuildingInstanceGuide or BuildingTypeGuide instead of GenericGuide.
				s.WriteObject<GenericGuide>(districtManager.m_districtsNotUsed);
				s.WriteObject<GenericGuide>(districtManager.m_policiesNotUsed);
				s.WriteObject<GenericGuide>(districtManager.m_parkAreasNotUsed);
				s.WriteObject<GenericGuide>(districtManager.m_parkAreaCreated);
				s.WriteObject<GenericGuide>(districtManager.m_industryAreasNotUsed);
				s.WriteObject<GenericGuide>(districtManager.m_industryAreaCreated);
				s.WriteObject<GenericGuide>(districtManager.m_campusAreasNotUsed);
				s.WriteObject<GenericGuide>(districtManager.m_campusAreaCreated);
				s.WriteObject<GenericGuide>(districtManager.m_academicWorksTabOpened);
				s.WriteObject<BuildingInstanceGuide>(districtManager.m_academicYearMidterm);
				s.WriteObject<BuildingTypeGuide>(districtManager.m_museumUnlocked);
				s.WriteObject<BuildingInstanceGuide>(districtManager.m_academicYearReportClosed);
				s.WriteObject<GenericGuide>(districtManager.m_varsityTabSelected);
				s.WriteObject<GenericGuide>(districtManager.m_vsTrophyEarned);
				// The two message frames and m_districtPoliciesSet are the last values written,
				// each as 32 bits.
				s.WriteUInt32(districtManager.m_nextPolicyMessageFrame1);
				s.WriteUInt32(districtManager.m_nextPolicyMessageFrame2);
				s.WriteUInt32(districtManager.m_districtPoliciesSet);
				// Closes the profiler section opened at the top of the method.
				Singleton<LoadingManager>.instance.m_loadingProfilerSimulation.EndSerialize(s, "DistrictManager");
			}
    }
}
