/*
 * Restores the district manager's districts, park areas, their two coverage grids, and a set of
 * guide objects and counters from a save stream. Every section is read in a fixed order that must
 * match the writer exactly. Deserialize writes straight into the manager singleton's existing
 * buffers in this sequence: all district flags, then all park flags, then the policy bitfields for
 * both, then a payload for each slot whose flags are set, then both grids, and finally the guides
 * and counters. Optional fields are gated on s.version; below a field's threshold the code usually
 * assigns a default and reads nothing. In a few places it reads and discards a value that older
 * streams still carry, so that later reads stay aligned. Slots left without flags are either
 * marked Created (index 0) or released back to their pool, and district style names are collected
 * into m_TempStyleMap by district index rather than stored on the district.
 */
using ColossalFramework;
using ColossalFramework.IO;
using ColossalFramework.Math;
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class DistrictManager : SimulationManagerBase<DistrictManager, DistrictProperties>, ISimulationManager, IRenderableManager {
    public partial class Data : IDataContainer {
        /// <summary>
        /// Expects the stream to be positioned at the start of the district manager's block.
        /// Nothing at this level is length-prefixed, so changing the order or width of any read
        /// shifts every read after it, and the writer must change in step. The loading profiler's
        /// Begin/EndDeserialize pair brackets the whole read under the same label.
        /// </summary>
        public void Deserialize(DataSerializer s) {
            Singleton<LoadingManager>.instance.m_loadingProfilerSimulation.BeginDeserialize(s, "DistrictManager");
            // These locals alias the manager's live arrays, so every assignment below changes
            // current manager state directly, with no staging copy to fall back on if a read fails
            // partway.
            DistrictManager districtManager = Singleton<DistrictManager>.instance;
            District[] districts = districtManager.m_districts.m_buffer;
            DistrictPark[] parks = districtManager.m_parks.m_buffer;
            DistrictManager.Cell[] districtGrid = districtManager.m_districtGrid;
            DistrictManager.Cell[] parkGrid = districtManager.m_parkGrid;
            // Loop counts come from buffer lengths, not from the stream, so the saved data must
            // hold exactly one entry per slot and per grid cell. A stream written for different
            // buffer sizes would misalign every section after the first.
            int districtCount = districts.Length;
            int parkCount = parks.Length;
            int districtGridSize = districtGrid.Length;
            int parkGridSize = parkGrid.Length;
            // Both pools drop their unused entries before the loops below decide, slot by slot,
            // which items to release again.
            districtManager.m_districts.ClearUnused();
            districtManager.m_parks.ClearUnused();
            // A fresh map is created on each load. It receives pairs of district index and style
            // name read in the district loop, and it is the only place this method puts those
            // names.
            m_TempStyleMap = new Dictionary<int, string>();
            // Streams below version 120 carry district names inline with each district. The
            // instance manager is reset before the district loop passes those names to it through
            // SetName.
            if (s.version < 120u) {
                Singleton<InstanceManager>.instance.ResetData();
            }
            // The park building counts are emptied here and are not read from this stream.
            districtManager.m_parkBuildingCount.Clear();
            // Flags section: one encoded unsigned value per district slot, in index order. Every
            // policy field is cleared here because the bit sections below only OR bits in and
            // never clear them. Without this reset, policies held before loading would merge with
            // the loaded ones.
            EncodedArray.UInt districtFlags = EncodedArray.UInt.BeginRead(s);
            for (int i = 0; i < districtCount; i++) {
                districts[i].m_flags = (District.Flags)(int)districtFlags.Read();
                districts[i].m_specializationPolicies = DistrictPolicies.Specialization.None;
                districts[i].m_specializationPoliciesEffect = DistrictPolicies.Specialization.None;
                districts[i].m_servicePolicies = DistrictPolicies.Services.None;
                districts[i].m_servicePoliciesEffect = DistrictPolicies.Services.None;
                districts[i].m_taxationPolicies = DistrictPolicies.Taxation.None;
                districts[i].m_taxationPoliciesEffect = DistrictPolicies.Taxation.None;
                districts[i].m_cityPlanningPolicies = DistrictPolicies.CityPlanning.None;
                districts[i].m_cityPlanningPoliciesEffect = DistrictPolicies.CityPlanning.None;
                districts[i].m_specialPolicies = DistrictPolicies.Special.None;
                districts[i].m_specialPoliciesEffect = DistrictPolicies.Special.None;
                districts[i].m_eventPolicies = DistrictPolicies.Event.None;
                districts[i].m_eventPoliciesEffect = DistrictPolicies.Event.None;
            }
            // Closing the encoded array here, before the park flags, is required because each
            // encoded section is opened and closed on the same stream in strict sequence.
            districtFlags.EndRead();
            // Park flags exist only from version 110001. Older streams have no park section at
            // all, so the else branch wipes every park slot instead of reading.
            if (s.version >= 110001u) {
                EncodedArray.UInt parkFlags = EncodedArray.UInt.BeginRead(s);
                for (int j = 0; j < parkCount; j++) {
                    parks[j].m_flags = (DistrictPark.Flags)(int)parkFlags.Read();
                    // Park event policies are reset only from 112015, the same threshold at which
                    // park event bits are read further down. Below it this field is not touched in
                    // this loop.
                    if (s.version >= 112015u) {
                        parks[j].m_eventPolicies = DistrictPolicies.Event.None;
                    }
                    // Park and park-effect policies are cleared for the same reason as the
                    // district policies: the bit sections below only set bits.
                    parks[j].m_parkPolicies = DistrictPolicies.Park.None;
                    parks[j].m_parkPoliciesEffect = DistrictPolicies.Park.None;
                }
                parkFlags.EndRead();
            } else {
                // With no park data in the stream, each slot is zeroed whole, flags included. The
                // park loop below then treats each one as an empty slot, keeping slot 0 as Created
                // and releasing the rest.
                for (int k = 0; k < parkCount; k++) {
                    parks[k] = default(DistrictPark);
                }
            }
            // Policy bitfields from version 70 use one boolean stream shared by every section
            // below, in a fixed order. The order is five district policy sets, then from 171 the
            // five matching effect sets, then from 248 event policies and their effect, then from
            // 110009 the park sets. A single EndRead closes them all.
            if (s.version >= 70u) {
                EncodedArray.Bool policyBits = EncodedArray.Bool.BeginRead(s);
                // Each 32-bit field is stored bit-major: all districts' bit 0, then all districts'
                // bit 1, and so on. With a buffer of 128 districts, bit 3 of district 5 is the
                // read at position 3*128+5 = 389 within this set, and the set occupies 32*128 =
                // 4096 reads.
                for (int bit = 0; bit < 32; bit++) {
                    for (int index = 0; index < districtCount; index++) {
                        if (policyBits.Read()) {
                            // A ref local writes directly into the buffer element instead of a
                            // copy, so the OR below lands on the stored district.
                            ref District district = ref districts[index];
                            // Bit position b maps onto the enum's integer value 1<<b. Casting
                            // through int lets the OR work on the enum type; bit 31 sets the sign
                            // bit of the int, which still round-trips through the cast.
                            district.m_specializationPolicies = (DistrictPolicies.Specialization)((int)district.m_specializationPolicies | (1 << bit));
                        }
                    }
                }
                // Service policies follow immediately in the same stream, using the same bit-major
                // layout.
                for (int bit = 0; bit < 32; bit++) {
                    for (int index = 0; index < districtCount; index++) {
                        if (policyBits.Read()) {
                            ref District district = ref districts[index];
                            district.m_servicePolicies = (DistrictPolicies.Services)((int)district.m_servicePolicies | (1 << bit));
                        }
                    }
                }
                // Taxation policies come third in the shared stream.
                for (int bit = 0; bit < 32; bit++) {
                    for (int index = 0; index < districtCount; index++) {
                        if (policyBits.Read()) {
                            ref District district = ref districts[index];
                            district.m_taxationPolicies = (DistrictPolicies.Taxation)((int)district.m_taxationPolicies | (1 << bit));
                        }
                    }
                }
                // City planning policies come fourth.
                for (int bit = 0; bit < 32; bit++) {
                    for (int index = 0; index < districtCount; index++) {
                        if (policyBits.Read()) {
                            ref District district = ref districts[index];
                            district.m_cityPlanningPolicies = (DistrictPolicies.CityPlanning)((int)district.m_cityPlanningPolicies | (1 << bit));
                        }
                    }
                }
                // Special policies complete the five base sets that every stream from version 70
                // contains.
                for (int bit = 0; bit < 32; bit++) {
                    for (int index = 0; index < districtCount; index++) {
                        if (policyBits.Read()) {
                            ref District district = ref districts[index];
                            district.m_specialPolicies = (DistrictPolicies.Special)((int)district.m_specialPolicies | (1 << bit));
                        }
                    }
                }
                // Effect sets are present only from version 171. Older streams leave every
                // *PoliciesEffect field at the None value assigned in the flags loop.
                if (s.version >= 171u) {
                    for (int bit = 0; bit < 32; bit++) {
                        for (int index = 0; index < districtCount; index++) {
                            if (policyBits.Read()) {
                                ref District district = ref districts[index];
                                district.m_specializationPoliciesEffect = (DistrictPolicies.Specialization)((int)district.m_specializationPoliciesEffect | (1 << bit));
                            }
                        }
                    }
                    for (int bit = 0; bit < 32; bit++) {
                        for (int index = 0; index < districtCount; index++) {
                            if (policyBits.Read()) {
                                ref District district = ref districts[index];
                                district.m_servicePoliciesEffect = (DistrictPolicies.Services)((int)district.m_servicePoliciesEffect | (1 << bit));
                            }
                        }
                    }
                    for (int bit = 0; bit < 32; bit++) {
                        for (int index = 0; index < districtCount; index++) {
                            if (policyBits.Read()) {
                                ref District district = ref districts[index];
                                district.m_taxationPoliciesEffect = (DistrictPolicies.Taxation)((int)district.m_taxationPoliciesEffect | (1 << bit));
                            }
                        }
                    }
                    for (int bit = 0; bit < 32; bit++) {
                        for (int index = 0; index < districtCount; index++) {
                            if (policyBits.Read()) {
                                ref District district = ref districts[index];
                                district.m_cityPlanningPoliciesEffect = (DistrictPolicies.CityPlanning)((int)district.m_cityPlanningPoliciesEffect | (1 << bit));
                            }
                        }
                    }
                    // The special-policy effect set is the last of the five effect sets and must
                    // stay after the city planning effect set to match the writer's order.
                    for (int bit = 0; bit < 32; bit++) {
                        for (int index = 0; index < districtCount; index++) {
                            if (policyBits.Read()) {
                                ref District district = ref districts[index];
                                district.m_specialPoliciesEffect = (DistrictPolicies.Special)((int)district.m_specialPoliciesEffect | (1 << bit));
                            }
                        }
                    }
                }
                // Event policies and their effect set follow only from version 248; below it both
                // stay None for every district.
                if (s.version >= 248u) {
                    for (int bit = 0; bit < 32; bit++) {
                        for (int index = 0; index < districtCount; index++) {
                            if (policyBits.Read()) {
                                ref District district = ref districts[index];
                                district.m_eventPolicies = (DistrictPolicies.Event)((int)district.m_eventPolicies | (1 << bit));
                            }
                        }
                    }
                    for (int bit = 0; bit < 32; bit++) {
                        for (int index = 0; index < districtCount; index++) {
                            if (policyBits.Read()) {
                                ref District district = ref districts[index];
                                district.m_eventPoliciesEffect = (DistrictPolicies.Event)((int)district.m_eventPoliciesEffect | (1 << bit));
                            }
                        }
                    }
                }
                // Park policy bits from 110009 use parkCount instead of districtCount per row, so
                // each set here consumes 32*parkCount reads from the same boolean stream.
                if (s.version >= 110009u) {
                    // Park event bits appear only from 112015, placed before the park policies.
                    // That is why this inner check sits ahead of the two unconditional park sets.
                    if (s.version >= 112015u) {
                        for (int bit = 0; bit < 32; bit++) {
                            for (int index = 0; index < parkCount; index++) {
                                if (policyBits.Read()) {
                                    ref DistrictPark park = ref parks[index];
                                    park.m_eventPolicies = (DistrictPolicies.Event)((int)park.m_eventPolicies | (1 << bit));
                                }
                            }
                        }
                    }
                    // Park policies and then park policy effects, both in the same bit-major
                    // layout as the district sets.
                    for (int bit = 0; bit < 32; bit++) {
                        for (int index = 0; index < parkCount; index++) {
                            if (policyBits.Read()) {
                                ref DistrictPark park = ref parks[index];
                                park.m_parkPolicies = (DistrictPolicies.Park)((int)park.m_parkPolicies | (1 << bit));
                            }
                        }
                    }
                    for (int bit = 0; bit < 32; bit++) {
                        for (int index = 0; index < parkCount; index++) {
                            if (policyBits.Read()) {
                                ref DistrictPark park = ref parks[index];
                                park.m_parkPoliciesEffect = (DistrictPolicies.Park)((int)park.m_parkPoliciesEffect | (1 << bit));
                            }
                        }
                    }
                }
                // One EndRead covers every bit set read above, whichever version branches were
                // taken.
                policyBits.EndRead();
            } else if (s.version >= 43u) {
                EncodedArray.Bool legacyPolicyBits = EncodedArray.Bool.BeginRead(s);
                for (int bit = 0; bit < 32; bit++) {
                    for (int index = 0; index < districtCount; index++) {
                        legacyPolicyBits.Read();
                    }
                }
                legacyPolicyBits.EndRead();
            }
            // The payload loop reads per-district records only for slots with non-zero flags. The
            // reads inside must keep their exact order, because each one starts where the previous
            // one ended.
            for (int i = 0; i < districtCount; i++) {
                // Total alpha and the name placement are reset for every slot regardless of flags;
                // they are not part of the stream.
                districts[i].m_totalAlpha = 0u;
                districts[i].m_nameLocation = Vector3.zero;
                districts[i].m_nameSize = Vector2.zero;
                // Empty slots carry no payload in the stream, so the else branches at the end of
                // this loop consume nothing.
                if (districts[i].m_flags != District.Flags.None) {
                    if (s.version >= 56u) {
                        districts[i].m_randomSeed = s.ReadULong64();
                    } else {
                        // Streams older than 56 carry no seed, so a new one is drawn from the
                        // simulation's randomizer for each created district.
                        districts[i].m_randomSeed = Singleton<SimulationManager>.instance.m_randomizer.ULong64();
                    }
                    // Population data and final happiness are present from version 62.
                    if (s.version >= 62u) {
                        districts[i].m_populationData.Deserialize(s);
                        // Versions 62 and 63 carry one extra 24-bit value after the population
                        // data. It is read and dropped only to keep later reads aligned.
                        if (s.version < 64u) {
                            s.ReadUInt24();
                        }
                        districts[i].m_finalHappiness = (byte)s.ReadUInt8();
                    } else {
                        // Without stored population data, the district gets default population
                        // data with m_tempCount set to 10000000, and happiness 0.
                        districts[i].m_populationData = default(DistrictPopulationData);
                        districts[i].m_populationData.m_tempCount = 10000000u;
                        districts[i].m_finalHappiness = 0;
                    }
                    if (s.version >= 203u) {
                        districts[i].m_finalCrimeRate = (byte)s.ReadUInt8();
                    } else {
                        districts[i].m_finalCrimeRate = 0;
                    }
                    // This block from version 63 mixes several gates. The eligibility data
                    // (112031) and visitor data (71) sit at fixed positions between other records,
                    // so the nesting order here mirrors the stream layout and must not be
                    // flattened.
                    if (s.version >= 63u) {
                        districts[i].m_childData.Deserialize(s);
                        districts[i].m_teenData.Deserialize(s);
                        districts[i].m_youngData.Deserialize(s);
                        districts[i].m_adultData.Deserialize(s);
                        districts[i].m_seniorData.Deserialize(s);
                        // The three eligibility records come right after the senior age data and
                        // before the residential record when present. Older streams get default
                        // age data for them.
                        if (s.version >= 112031u) {
                            districts[i].m_elementaryEligibleData.Deserialize(s);
                            districts[i].m_highschoolEligibleData.Deserialize(s);
                            districts[i].m_universityEligibleData.Deserialize(s);
                        } else {
                            districts[i].m_elementaryEligibleData = default(DistrictAgeData);
                            districts[i].m_highschoolEligibleData = default(DistrictAgeData);
                            districts[i].m_universityEligibleData = default(DistrictAgeData);
                        }
                        districts[i].m_residentialData.Deserialize(s);
                        districts[i].m_commercialData.Deserialize(s);
                        // Visitor data sits between commercial and industrial records from version
                        // 71. Older streams have nothing there, so the next read is the industrial
                        // record.
                        if (s.version >= 71u) {
                            districts[i].m_visitorData.Deserialize(s);
                        } else {
                            districts[i].m_visitorData = default(DistrictPrivateData);
                        }
                        districts[i].m_industrialData.Deserialize(s);
                        districts[i].m_officeData.Deserialize(s);
                    } else {
                        districts[i].m_childData = default(DistrictAgeData);
                        districts[i].m_teenData = default(DistrictAgeData);
                        districts[i].m_youngData = default(DistrictAgeData);
                        districts[i].m_adultData = default(DistrictAgeData);
                        districts[i].m_seniorData = default(DistrictAgeData);
                        districts[i].m_elementaryEligibleData = default(DistrictAgeData);
                        districts[i].m_highschoolEligibleData = default(DistrictAgeData);
                        districts[i].m_universityEligibleData = default(DistrictAgeData);
                        districts[i].m_residentialData = default(DistrictPrivateData);
                        districts[i].m_commercialData = default(DistrictPrivateData);
                        districts[i].m_visitorData = default(DistrictPrivateData);
                        districts[i].m_industrialData = default(DistrictPrivateData);
                        districts[i].m_officeData = default(DistrictPrivateData);
                    }
                    // Each remaining group follows the same pattern: if the stream version reaches
                    // the threshold, the records are deserialized in order; otherwise the fields
                    // get default values and no bytes are consumed.
                    if (s.version >= 144u) {
                        districts[i].m_playerData.Deserialize(s);
                    } else {
                        districts[i].m_playerData = default(DistrictPrivateData);
                    }
                    // Six specialization records from version 218, followed from 109006 by three
                    // more, always in the listed order.
                    if (s.version >= 218u) {
                        districts[i].m_farmingData.Deserialize(s);
                        districts[i].m_forestryData.Deserialize(s);
                        districts[i].m_oreData.Deserialize(s);
                        districts[i].m_oilData.Deserialize(s);
                        districts[i].m_leisureData.Deserialize(s);
                        districts[i].m_touristData.Deserialize(s);
                    } else {
                        districts[i].m_farmingData = default(DistrictSpecializationData);
                        districts[i].m_forestryData = default(DistrictSpecializationData);
                        districts[i].m_oreData = default(DistrictSpecializationData);
                        districts[i].m_oilData = default(DistrictSpecializationData);
                        districts[i].m_leisureData = default(DistrictSpecializationData);
                        districts[i].m_touristData = default(DistrictSpecializationData);
                    }
                    if (s.version >= 109006u) {
                        districts[i].m_organicData.Deserialize(s);
                        districts[i].m_selfsufficientData.Deserialize(s);
                        districts[i].m_hightechData.Deserialize(s);
                    } else {
                        districts[i].m_organicData = default(DistrictSpecializationData);
                        districts[i].m_selfsufficientData = default(DistrictSpecializationData);
                        districts[i].m_hightechData = default(DistrictSpecializationData);
                    }
                    if (s.version >= 167u) {
                        districts[i].m_birthData.Deserialize(s);
                        districts[i].m_deathData.Deserialize(s);
                    } else {
                        districts[i].m_birthData = default(DistrictAgeData);
                        districts[i].m_deathData = default(DistrictAgeData);
                    }
                    // The four educated-level records (67) are distinct from the three education
                    // records (113) and the three student records (143) that follow. Each group
                    // has its own gate.
                    if (s.version >= 67u) {
                        districts[i].m_educated0Data.Deserialize(s);
                        districts[i].m_educated1Data.Deserialize(s);
                        districts[i].m_educated2Data.Deserialize(s);
                        districts[i].m_educated3Data.Deserialize(s);
                    } else {
                        districts[i].m_educated0Data = default(DistrictEducationData);
                        districts[i].m_educated1Data = default(DistrictEducationData);
                        districts[i].m_educated2Data = default(DistrictEducationData);
                        districts[i].m_educated3Data = default(DistrictEducationData);
                    }
                    if (s.version >= 113u) {
                        districts[i].m_education1Data.Deserialize(s);
                        districts[i].m_education2Data.Deserialize(s);
                        districts[i].m_education3Data.Deserialize(s);
                    } else {
                        districts[i].m_education1Data = default(DistrictAgeData);
                        districts[i].m_education2Data = default(DistrictAgeData);
                        districts[i].m_education3Data = default(DistrictAgeData);
                    }
                    if (s.version >= 143u) {
                        districts[i].m_student1Data.Deserialize(s);
                        districts[i].m_student2Data.Deserialize(s);
                        districts[i].m_student3Data.Deserialize(s);
                    } else {
                        districts[i].m_student1Data = default(DistrictAgeData);
                        districts[i].m_student2Data = default(DistrictAgeData);
                        districts[i].m_student3Data = default(DistrictAgeData);
                    }
                    // Production and five consumption records share one gate at version 92.
                    if (s.version >= 92u) {
                        districts[i].m_productionData.Deserialize(s);
                        districts[i].m_playerConsumption.Deserialize(s);
                        districts[i].m_residentialConsumption.Deserialize(s);
                        districts[i].m_commercialConsumption.Deserialize(s);
                        districts[i].m_industrialConsumption.Deserialize(s);
                        districts[i].m_officeConsumption.Deserialize(s);
                    } else {
                        districts[i].m_productionData = default(DistrictProductionData);
                        districts[i].m_playerConsumption = default(DistrictConsumptionData);
                        districts[i].m_residentialConsumption = default(DistrictConsumptionData);
                        districts[i].m_commercialConsumption = default(DistrictConsumptionData);
                        districts[i].m_industrialConsumption = default(DistrictConsumptionData);
                        districts[i].m_officeConsumption = default(DistrictConsumptionData);
                    }
                    if (s.version >= 239u) {
                        districts[i].m_usageData.Deserialize(s);
                    } else {
                        districts[i].m_usageData = default(DistrictUsageData);
                    }
                    if (s.version >= 97u) {
                        districts[i].m_groundData.Deserialize(s);
                    } else {
                        districts[i].m_groundData = default(DistrictGroundData);
                    }
                    if (s.version >= 118u) {
                        districts[i].m_importData.Deserialize(s);
                        districts[i].m_exportData.Deserialize(s);
                    } else {
                        districts[i].m_importData = default(DistrictResourceData);
                        districts[i].m_exportData = default(DistrictResourceData);
                    }
                    if (s.version >= 119u) {
                        districts[i].m_tourist1Data.Deserialize(s);
                        districts[i].m_tourist2Data.Deserialize(s);
                        districts[i].m_tourist3Data.Deserialize(s);
                    } else {
                        districts[i].m_tourist1Data = default(DistrictTouristData);
                        districts[i].m_tourist2Data = default(DistrictTouristData);
                        districts[i].m_tourist3Data = default(DistrictTouristData);
                    }
                    if (s.version >= 207u) {
                        districts[i].m_hippieData.Deserialize(s);
                        districts[i].m_hipsterData.Deserialize(s);
                        districts[i].m_redneckData.Deserialize(s);
                        districts[i].m_gangstaData.Deserialize(s);
                    } else {
                        districts[i].m_hippieData = default(DistrictSubCultureData);
                        districts[i].m_hipsterData = default(DistrictSubCultureData);
                        districts[i].m_redneckData = default(DistrictSubCultureData);
                        districts[i].m_gangstaData = default(DistrictSubCultureData);
                    }
                    // From version 217 a bool says whether a style name follows. The name goes
                    // into m_TempStyleMap keyed by slot index, and m_Style is set to 0 in both
                    // branches; this method does not resolve the name into a style value.
                    if (s.version >= 217u) {
                        var hasStyle = s.ReadBool();
                        if (hasStyle) {
                            m_TempStyleMap.Add(i, s.ReadUniqueString());
                        }
                        districts[i].m_Style = 0;
                    } else {
                        districts[i].m_Style = 0;
                    }
                    // Pre-120 streams store the district name inline after the style data. It is
                    // handed to the instance manager under an InstanceID whose district index is
                    // this slot, cast to byte.
                    if (s.version < 120u) {
                        InstanceID id = default(InstanceID);
                        id.District = (byte)i;
                        Singleton<InstanceManager>.instance.SetName(id, s.ReadUniqueString());
                    }
                    // Library visitor data is the last per-district record and is present from
                    // 112006.
                    if (s.version >= 112006u) {
                        districts[i].m_libraryVisitorData.Deserialize(s);
                    } else {
                        districts[i].m_libraryVisitorData = default(DistrictAgeData);
                    }
                } else if (i == 0) {
                    districts[i].m_flags |= District.Flags.Created;
                } else {
                    districtManager.m_districts.ReleaseItem((byte)i);
                }
            }
            // The park loop mirrors the district loop: transient fields are reset for all slots,
            // then a payload is read only for parks with flags.
            for (int i = 0; i < parkCount; i++) {
                // Render totals, name placement, prop, tree and decoration counts, and a new
                // ledger are set for every park. None of them is read from the stream at this
                // point.
                parks[i].m_totalAlpha = 0u;
                parks[i].m_nameLocation = Vector3.zero;
                parks[i].m_nameSize = Vector2.zero;
                parks[i].m_propCount = 0;
                parks[i].m_treeCount = 0u;
                parks[i].m_decorationCount = 0u;
                parks[i].m_decorationCount2 = 0u;
                parks[i].m_ledger = new DistrictYearReportLedger();
                if (parks[i].m_flags != DistrictPark.Flags.None) {
                    // The seed is read unconditionally because created parks exist only in streams
                    // that carry park data, so the seed needs no extra gate.
                    parks[i].m_randomSeed = s.ReadULong64();
                    if (s.version >= 110002u) {
                        parks[i].m_mainGate = (ushort)s.ReadUInt16();
                    } else {
                        parks[i].m_mainGate = 0;
                    }
                    if (s.version >= 110005u) {
                        parks[i].m_condition = (ushort)s.ReadUInt16();
                    } else {
                        parks[i].m_condition = 0;
                    }
                    // Three layouts exist. From 110014 there are temp, final and last visitor
                    // count. From 110007 to 110013 only the temp accumulation is present; it is
                    // copied into final, and a trailing float is read and discarded. Older streams
                    // get zeros.
                    if (s.version >= 110014u) {
                        parks[i].m_tempEntertainmentAccumulation = (ushort)s.ReadUInt16();
                        parks[i].m_finalEntertainmentAccumulation = (ushort)s.ReadUInt16();
                        parks[i].m_lastVisitorCount = s.ReadUInt32();
                    } else if (s.version >= 110007u) {
                        parks[i].m_tempEntertainmentAccumulation = (ushort)s.ReadUInt16();
                        parks[i].m_finalEntertainmentAccumulation = parks[i].m_tempEntertainmentAccumulation;
                        parks[i].m_lastVisitorCount = 0u;
                        s.ReadFloat();
                    } else {
                        parks[i].m_tempEntertainmentAccumulation = 0;
                        parks[i].m_finalEntertainmentAccumulation = 0;
                        parks[i].m_lastVisitorCount = 0u;
                    }
                    // Visitor, ticket and resident/tourist counters from 110008. Older created
                    // parks get a ticket price of 1000 instead of the 0 used for empty slots
                    // further down.
                    if (s.version >= 110008u) {
                        parks[i].m_totalVisitorCount = s.ReadUInt32();
                        parks[i].m_tempTicketIncome = s.ReadUInt32();
                        parks[i].m_finalTicketIncome = s.ReadUInt32();
                        parks[i].m_ticketPrice = (ushort)s.ReadUInt16();
                        parks[i].m_tempResidentCount = (ushort)s.ReadUInt16();
                        parks[i].m_finalResidentCount = (ushort)s.ReadUInt16();
                        parks[i].m_tempTouristCount = (ushort)s.ReadUInt16();
                        parks[i].m_finalTouristCount = (ushort)s.ReadUInt16();
                    } else {
                        parks[i].m_totalVisitorCount = 0u;
                        parks[i].m_tempTicketIncome = 0u;
                        parks[i].m_finalTicketIncome = 0u;
                        parks[i].m_ticketPrice = 1000;
                        parks[i].m_tempResidentCount = 0;
                        parks[i].m_finalResidentCount = 0;
                        parks[i].m_tempTouristCount = 0;
                        parks[i].m_finalTouristCount = 0;
                    }
                    // Type and level are read from 110011. In older streams slot 0 becomes
                    // None/None and every other created park becomes Generic at Level1. Because
                    // IsIndustry and IsCampus below depend on this type, it must be set before
                    // those checks.
                    if (s.version >= 110011u) {
                        parks[i].m_parkType = (DistrictPark.ParkType)s.ReadUInt8();
                        parks[i].m_parkLevel = (DistrictPark.ParkLevel)s.ReadUInt8();
                    } else {
                        parks[i].m_parkType = ((i != 0) ? DistrictPark.ParkType.Generic : DistrictPark.ParkType.None);
                        parks[i].m_parkLevel = ((i != 0) ? DistrictPark.ParkLevel.Level1 : DistrictPark.ParkLevel.None);
                    }
                    // Gate fields from 110012: a random gate id and temp/final gate counts, each
                    // zero in older streams.
                    if (s.version >= 110012u) {
                        parks[i].m_randomGate = (ushort)s.ReadUInt16();
                        parks[i].m_tempGateCount = (byte)s.ReadUInt8();
                        parks[i].m_finalGateCount = (byte)s.ReadUInt8();
                    } else {
                        parks[i].m_randomGate = 0;
                        parks[i].m_tempGateCount = 0;
                        parks[i].m_finalGateCount = 0;
                    }
                    // Four capacity values from 110018, read as temp/final visitor capacity then
                    // temp/final main capacity.
                    if (s.version >= 110018u) {
                        parks[i].m_tempVisitorCapacity = (ushort)s.ReadUInt16();
                        parks[i].m_finalVisitorCapacity = (ushort)s.ReadUInt16();
                        parks[i].m_tempMainCapacity = (ushort)s.ReadUInt16();
                        parks[i].m_finalMainCapacity = (ushort)s.ReadUInt16();
                    } else {
                        parks[i].m_tempVisitorCapacity = 0;
                        parks[i].m_finalVisitorCapacity = 0;
                        parks[i].m_tempMainCapacity = 0;
                        parks[i].m_finalMainCapacity = 0;
                    }
                    // Each of these small gated fields is a single read at its own threshold, with
                    // zero as the default below it.
                    if (s.version >= 110019u) {
                        parks[i].m_dayNightCount = (byte)s.ReadUInt8();
                    } else {
                        parks[i].m_dayNightCount = 0;
                    }
                    if (s.version >= 110020u) {
                        parks[i].m_tempAttractivenessAccumulation = (ushort)s.ReadUInt16();
                        parks[i].m_finalAttractivenessAccumulation = (ushort)s.ReadUInt16();
                    } else {
                        parks[i].m_tempAttractivenessAccumulation = 0;
                        parks[i].m_finalAttractivenessAccumulation = 0;
                    }
                    if (s.version >= 110024u) {
                        parks[i].m_areaFactor = (byte)s.ReadUInt8();
                    } else {
                        parks[i].m_areaFactor = 0;
                    }
                    // Work efficiency and storage deltas from 111011 are read as temp, temp,
                    // final, final, not as interleaved pairs.
                    if (s.version >= 111011u) {
                        parks[i].m_tempWorkEfficiencyDelta = (byte)s.ReadUInt8();
                        parks[i].m_tempStorageDelta = (byte)s.ReadUInt8();
                        parks[i].m_finalWorkEfficiencyDelta = (byte)s.ReadUInt8();
                        parks[i].m_finalStorageDelta = (byte)s.ReadUInt8();
                    } else {
                        parks[i].m_tempWorkEfficiencyDelta = 0;
                        parks[i].m_tempStorageDelta = 0;
                        parks[i].m_finalWorkEfficiencyDelta = 0;
                        parks[i].m_finalStorageDelta = 0;
                    }
                    // Production data from 111009. The total amount is 32 bits wide up to 111014
                    // and 64 bits from 111015, so a stream at 111012 consumes 4 bytes here and one
                    // at 111015 consumes 8. Below 111009 none of these fields are assigned in this
                    // branch.
                    if (s.version >= 111009u) {
                        if (s.version >= 111015u) {
                            parks[i].m_totalProductionAmount = s.ReadULong64();
                        } else {
                            parks[i].m_totalProductionAmount = s.ReadUInt32();
                        }
                        parks[i].m_tempWorkerCount = (ushort)s.ReadUInt16();
                        parks[i].m_finalWorkerCount = (ushort)s.ReadUInt16();
                        // Only industry-type parks carry the thirteen resource records, in this
                        // fixed order. Any other type defaults them without reading, so the park
                        // type read above decides how many bytes this step consumes.
                        if (parks[i].IsIndustry) {
                            parks[i].m_grainData.Deserialize(s);
                            parks[i].m_logsData.Deserialize(s);
                            parks[i].m_oreData.Deserialize(s);
                            parks[i].m_oilData.Deserialize(s);
                            parks[i].m_animalProductsData.Deserialize(s);
                            parks[i].m_floursData.Deserialize(s);
                            parks[i].m_paperData.Deserialize(s);
                            parks[i].m_planedTimberData.Deserialize(s);
                            parks[i].m_petroleumData.Deserialize(s);
                            parks[i].m_plasticsData.Deserialize(s);
                            parks[i].m_glassData.Deserialize(s);
                            parks[i].m_metalsData.Deserialize(s);
                            parks[i].m_luxuryProductsData.Deserialize(s);
                        } else {
                            parks[i].m_grainData = default(DistrictAreaResourceData);
                            parks[i].m_logsData = default(DistrictAreaResourceData);
                            parks[i].m_oreData = default(DistrictAreaResourceData);
                            parks[i].m_oilData = default(DistrictAreaResourceData);
                            parks[i].m_animalProductsData = default(DistrictAreaResourceData);
                            parks[i].m_floursData = default(DistrictAreaResourceData);
                            parks[i].m_paperData = default(DistrictAreaResourceData);
                            parks[i].m_planedTimberData = default(DistrictAreaResourceData);
                            parks[i].m_petroleumData = default(DistrictAreaResourceData);
                            parks[i].m_plasticsData = default(DistrictAreaResourceData);
                            parks[i].m_glassData = default(DistrictAreaResourceData);
                            parks[i].m_metalsData = default(DistrictAreaResourceData);
                            parks[i].m_luxuryProductsData = default(DistrictAreaResourceData);
                        }
                    }
                    // The campus block starts at 112008 and is present in the stream only for
                    // campus-type parks.
                    if (s.version >= 112008u) {
                        if (parks[i].IsCampus) {
                            parks[i].m_studentCount = s.ReadUInt16();
                            parks[i].m_studentCapacity = s.ReadUInt16();
                            parks[i].m_campusBuildingAttractiveness = s.ReadUInt16();
                            parks[i].m_academicWorksData.Deserialize(s);
                            parks[i].m_currentYearReportData.Deserialize(s);
                            parks[i].m_lastYearReportData.Deserialize(s);
                            // Each nested check adds a field at a later threshold, between reads
                            // that are always present, so their positions within the block are
                            // fixed.
                            if (s.version >= 112009u) {
                                parks[i].m_secondLastYearReportData.Deserialize(s);
                            }
                            if (s.version >= 112020u) {
                                parks[i].m_ledger.Deserialize(s);
                            }
                            // These four fields are read for every campus park from 112008, after
                            // any ledger data.
                            parks[i].m_isMainCampus = s.ReadBool();
                            parks[i].m_grantType = (byte)s.ReadUInt8();
                            parks[i].m_coachCount = (byte)s.ReadUInt8();
                            parks[i].m_cheerleadingBudget = s.ReadInt16();
                            // Staff count and accumulation follow only from 112025.
                            if (s.version >= 112025u) {
                                parks[i].m_academicStaffCount = (byte)s.ReadUInt8();
                                parks[i].m_academicStaffAccumulation = s.ReadFloat();
                            }
                            // Exactly 25 hire times are stored as tick counts. Each tick count is
                            // clamped into DateTime's range because the DateTime(long) constructor
                            // throws ArgumentOutOfRangeException outside MinValue.Ticks to
                            // MaxValue.Ticks; a stored value of -5, for example, becomes 0 and
                            // yields DateTime.MinValue.
                            EncodedArray.Long hireTimes = EncodedArray.Long.BeginRead(s);
                            parks[i].m_coachHireTimes = new DateTime[25];
                            for (int k = 0; k < 25; k++) {
                                long ticks = hireTimes.Read();
                                ticks = Math.Max(DateTime.MinValue.Ticks, Math.Min(ticks, DateTime.MaxValue.Ticks));
                                parks[i].m_coachHireTimes[k] = new DateTime(ticks);
                            }
                            hireTimes.EndRead();
                            parks[i].m_winProbability = (byte)s.ReadUInt8();
                            parks[i].m_varsityIdentityIndex = s.ReadInt16();
                            EncodedArray.Byte colorBytes = EncodedArray.Byte.BeginRead(s);
                            // Three bytes are read as red, green and blue; C# evaluates the
                            // arguments left to right, so the read order matches. Alpha is fixed
                            // at 255 and not stored.
                            parks[i].m_varsityColor = new Color32(colorBytes.Read(), colorBytes.Read(), colorBytes.Read(), byte.MaxValue);
                            colorBytes.EndRead();
                            if (s.version >= 112009u) {
                                parks[i].m_lifetimeTrophies = s.ReadInt16();
                            }
                            if (s.version >= 112011u) {
                                parks[i].m_staticVarsityAttractivenessModifier = s.ReadInt16();
                            }
                            if (s.version >= 112012u) {
                                parks[i].m_dynamicVarsityAttractivenessModifier = s.ReadInt16();
                            }
                            if (s.version >= 112013u) {
                                parks[i].m_sports = (DistrictPark.Sports)s.ReadInt16();
                            }
                            // From 112014 exactly five away-match flags are read, matching the
                            // length of the new array.
                            if (s.version >= 112014u) {
                                EncodedArray.Bool awayMatches = EncodedArray.Bool.BeginRead(s);
                                parks[i].m_awayMatchesDone = new bool[5];
                                for (int l = 0; l < parks[i].m_awayMatchesDone.Length; l++) {
                                    parks[i].m_awayMatchesDone[l] = awayMatches.Read();
                                }
                                awayMatches.EndRead();
                            }
                            if (s.version >= 112024u) {
                                parks[i].m_campusBuildingCount = s.ReadInt16();
                            }
                            // Arena dictionaries are not stored; each campus park gets new empty
                            // ones.
                            parks[i].m_arenas = new Dictionary<DistrictPark.SportIndex, FastList<ushort>>();
                            parks[i].m_activeArenas = new Dictionary<DistrictPark.SportIndex, FastList<ushort>>();
                        } else {
                            parks[i].m_studentCount = 0u;
                            parks[i].m_studentCapacity = 0u;
                            parks[i].m_campusBuildingAttractiveness = 0u;
                            parks[i].m_academicWorksData = default(AcademicWorksData);
                            parks[i].m_currentYearReportData = default(DistrictYearReportData);
                            parks[i].m_lastYearReportData = default(DistrictYearReportData);
                            parks[i].m_secondLastYearReportData = default(DistrictYearReportData);
                            parks[i].m_ledger = new DistrictYearReportLedger();
                            parks[i].m_isMainCampus = false;
                            parks[i].m_grantType = 0;
                            parks[i].m_coachCount = 0;
                            parks[i].m_cheerleadingBudget = 0;
                            parks[i].m_coachHireTimes = new DateTime[25];
                            parks[i].m_winProbability = 0;
                            parks[i].m_varsityIdentityIndex = 0;
                            parks[i].m_varsityColor = Color.white;
                            parks[i].m_lifetimeTrophies = 0;
                            parks[i].m_staticVarsityAttractivenessModifier = 0;
                            parks[i].m_dynamicVarsityAttractivenessModifier = 0;
                            parks[i].m_sports = DistrictPark.Sports.None;
                            parks[i].m_campusBuildingCount = 0;
                            parks[i].m_awayMatchesDone = new bool[5];
                            parks[i].m_arenas = new Dictionary<DistrictPark.SportIndex, FastList<ushort>>();
                            parks[i].m_activeArenas = new Dictionary<DistrictPark.SportIndex, FastList<ushort>>();
                        }
                    } else {
                        parks[i].m_coachHireTimes = new DateTime[25];
                        parks[i].m_arenas = new Dictionary<DistrictPark.SportIndex, FastList<ushort>>();
                        parks[i].m_activeArenas = new Dictionary<DistrictPark.SportIndex, FastList<ushort>>();
                    }
                } else {
                    // Empty park slots have every payload field reset, including the campus
                    // collections and staff values. The reset is done field by field here rather
                    // than by assigning default to the whole slot.
                    parks[i].m_randomSeed = 0uL;
                    parks[i].m_mainGate = 0;
                    parks[i].m_condition = 0;
                    parks[i].m_tempEntertainmentAccumulation = 0;
                    parks[i].m_finalEntertainmentAccumulation = 0;
                    parks[i].m_totalVisitorCount = 0u;
                    parks[i].m_lastVisitorCount = 0u;
                    parks[i].m_tempTicketIncome = 0u;
                    parks[i].m_finalTicketIncome = 0u;
                    parks[i].m_ticketPrice = 0;
                    parks[i].m_tempResidentCount = 0;
                    parks[i].m_finalResidentCount = 0;
                    parks[i].m_tempTouristCount = 0;
                    parks[i].m_finalTouristCount = 0;
                    parks[i].m_parkType = DistrictPark.ParkType.None;
                    parks[i].m_parkLevel = DistrictPark.ParkLevel.None;
                    parks[i].m_randomGate = 0;
                    parks[i].m_tempGateCount = 0;
                    parks[i].m_finalGateCount = 0;
                    parks[i].m_tempVisitorCapacity = 0;
                    parks[i].m_finalVisitorCapacity = 0;
                    parks[i].m_tempMainCapacity = 0;
                    parks[i].m_finalMainCapacity = 0;
                    parks[i].m_dayNightCount = 0;
                    parks[i].m_tempAttractivenessAccumulation = 0;
                    parks[i].m_finalAttractivenessAccumulation = 0;
                    parks[i].m_areaFactor = 0;
                    parks[i].m_tempWorkEfficiencyDelta = 0;
                    parks[i].m_tempStorageDelta = 0;
                    parks[i].m_finalWorkEfficiencyDelta = 0;
                    parks[i].m_finalStorageDelta = 0;
                    parks[i].m_totalProductionAmount = 0uL;
                    parks[i].m_tempWorkerCount = 0;
                    parks[i].m_finalWorkerCount = 0;
                    parks[i].m_grainData = default(DistrictAreaResourceData);
                    parks[i].m_logsData = default(DistrictAreaResourceData);
                    parks[i].m_oreData = default(DistrictAreaResourceData);
                    parks[i].m_oilData = default(DistrictAreaResourceData);
                    parks[i].m_animalProductsData = default(DistrictAreaResourceData);
                    parks[i].m_floursData = default(DistrictAreaResourceData);
                    parks[i].m_paperData = default(DistrictAreaResourceData);
                    parks[i].m_planedTimberData = default(DistrictAreaResourceData);
                    parks[i].m_petroleumData = default(DistrictAreaResourceData);
                    parks[i].m_plasticsData = default(DistrictAreaResourceData);
                    parks[i].m_glassData = default(DistrictAreaResourceData);
                    parks[i].m_metalsData = default(DistrictAreaResourceData);
                    parks[i].m_luxuryProductsData = default(DistrictAreaResourceData);
                    parks[i].m_studentCount = 0u;
                    parks[i].m_studentCapacity = 0u;
                    parks[i].m_campusBuildingAttractiveness = 0u;
                    parks[i].m_academicWorksData = default(AcademicWorksData);
                    parks[i].m_currentYearReportData = default(DistrictYearReportData);
                    parks[i].m_lastYearReportData = default(DistrictYearReportData);
                    parks[i].m_secondLastYearReportData = default(DistrictYearReportData);
                    parks[i].m_ledger = new DistrictYearReportLedger();
                    parks[i].m_isMainCampus = false;
                    parks[i].m_grantType = 0;
                    parks[i].m_coachCount = 0;
                    parks[i].m_cheerleadingBudget = 0;
                    parks[i].m_coachHireTimes = new DateTime[25];
                    parks[i].m_winProbability = 0;
                    parks[i].m_varsityIdentityIndex = 0;
                    parks[i].m_varsityColor = Color.white;
                    parks[i].m_lifetimeTrophies = 0;
                    parks[i].m_staticVarsityAttractivenessModifier = 0;
                    parks[i].m_dynamicVarsityAttractivenessModifier = 0;
                    parks[i].m_sports = DistrictPark.Sports.None;
                    parks[i].m_campusBuildingCount = 0;
                    parks[i].m_awayMatchesDone = new bool[5];
                    parks[i].m_arenas = new Dictionary<DistrictPark.SportIndex, FastList<ushort>>();
                    parks[i].m_activeArenas = new Dictionary<DistrictPark.SportIndex, FastList<ushort>>();
                    parks[i].m_academicStaffCount = 0;
                    parks[i].m_academicStaffAccumulation = 0f;
                    // As with districts, slot 0 is kept and marked Created even when empty, while
                    // every other empty park slot is released back to its pool.
                    if (i == 0) {
                        parks[i].m_flags |= DistrictPark.Flags.Created;
                    } else {
                        districtManager.m_parks.ReleaseItem((byte)i);
                    }
                }
            }
            // The district grid uses a planar layout in one encoded byte array: eight planes of
            // districtGridSize bytes each, the four district indices first and then the four
            // alphas. A cell c's m_alpha2 is therefore the read at 5*districtGridSize + c.
            EncodedArray.Byte districtGridBytes = EncodedArray.Byte.BeginRead(s);
            for (int i = 0; i < districtGridSize; i++) {
                districtGrid[i].m_district1 = districtGridBytes.Read();
            }
            for (int i = 0; i < districtGridSize; i++) {
                districtGrid[i].m_district2 = districtGridBytes.Read();
            }
            for (int i = 0; i < districtGridSize; i++) {
                districtGrid[i].m_district3 = districtGridBytes.Read();
            }
            for (int i = 0; i < districtGridSize; i++) {
                districtGrid[i].m_district4 = districtGridBytes.Read();
            }
            for (int i = 0; i < districtGridSize; i++) {
                districtGrid[i].m_alpha1 = districtGridBytes.Read();
            }
            for (int i = 0; i < districtGridSize; i++) {
                districtGrid[i].m_alpha2 = districtGridBytes.Read();
            }
            for (int i = 0; i < districtGridSize; i++) {
                districtGrid[i].m_alpha3 = districtGridBytes.Read();
            }
            for (int i = 0; i < districtGridSize; i++) {
                districtGrid[i].m_alpha4 = districtGridBytes.Read();
            }
            districtGridBytes.EndRead();
            // The park grid uses the same eight-plane layout but exists only from version 110001.
            if (s.version >= 110001u) {
                EncodedArray.Byte parkGridBytes = EncodedArray.Byte.BeginRead(s);
                for (int i = 0; i < parkGridSize; i++) {
                    parkGrid[i].m_district1 = parkGridBytes.Read();
                }
                for (int i = 0; i < parkGridSize; i++) {
                    parkGrid[i].m_district2 = parkGridBytes.Read();
                }
                for (int i = 0; i < parkGridSize; i++) {
                    parkGrid[i].m_district3 = parkGridBytes.Read();
                }
                for (int i = 0; i < parkGridSize; i++) {
                    parkGrid[i].m_district4 = parkGridBytes.Read();
                }
                for (int i = 0; i < parkGridSize; i++) {
                    parkGrid[i].m_alpha1 = parkGridBytes.Read();
                }
                for (int i = 0; i < parkGridSize; i++) {
                    parkGrid[i].m_alpha2 = parkGridBytes.Read();
                }
                for (int i = 0; i < parkGridSize; i++) {
                    parkGrid[i].m_alpha3 = parkGridBytes.Read();
                }
                for (int i = 0; i < parkGridSize; i++) {
                    parkGrid[i].m_alpha4 = parkGridBytes.Read();
                }
                parkGridBytes.EndRead();
            } else {
                // Older streams have no park grid. Every cell is set to full weight (255) on park
                // 0, with slots 1 to 3 named but at alpha 0, which ties all coverage to the slot
                // kept as Created above.
                for (int i = 0; i < parkGridSize; i++) {
                    parkGrid[i].m_district1 = 0;
                    parkGrid[i].m_district2 = 1;
                    parkGrid[i].m_district3 = 2;
                    parkGrid[i].m_district4 = 3;
                    parkGrid[i].m_alpha1 = byte.MaxValue;
                    parkGrid[i].m_alpha2 = 0;
                    parkGrid[i].m_alpha3 = 0;
                    parkGrid[i].m_alpha4 = 0;
                }
            }
            // Guide objects are read with ReadObject in a fixed order. For streams below each
            // threshold they are set to null, so code using them must handle null.
            if (s.version >= 156u) {
                districtManager.m_districtsNotUsed = s.ReadObject<GenericGuide>();
                districtManager.m_policiesNotUsed = s.ReadObject<GenericGuide>();
            } else {
                districtManager.m_districtsNotUsed = null;
                districtManager.m_policiesNotUsed = null;
            }
            if (s.version >= 110022u) {
                districtManager.m_parkAreasNotUsed = s.ReadObject<GenericGuide>();
                districtManager.m_parkAreaCreated = s.ReadObject<GenericGuide>();
            } else {
                districtManager.m_parkAreasNotUsed = null;
                districtManager.m_parkAreaCreated = null;
            }
            if (s.version >= 111008u) {
                districtManager.m_industryAreasNotUsed = s.ReadObject<GenericGuide>();
                districtManager.m_industryAreaCreated = s.ReadObject<GenericGuide>();
            } else {
                districtManager.m_industryAreasNotUsed = null;
                districtManager.m_industryAreaCreated = null;
            }
            // Campus guides from 112016. Three slots in the 112016 to 112027 range still hold a
            // GenericGuide. Each of those is read and discarded to stay aligned, and a new object
            // of the newer guide type is created instead, so these fields are non-null in that
            // range.
            if (s.version >= 112016u) {
                districtManager.m_campusAreasNotUsed = s.ReadObject<GenericGuide>();
                districtManager.m_campusAreaCreated = s.ReadObject<GenericGuide>();
                districtManager.m_academicWorksTabOpened = s.ReadObject<GenericGuide>();
                // Midterm and report-closed guides switch type at 112027, and the museum guide at
                // 112028. The midterm, museum and report-closed slots are read in that order
                // whatever their stored type.
                if (s.version >= 112027u) {
                    districtManager.m_academicYearMidterm = s.ReadObject<BuildingInstanceGuide>();
                } else {
                    districtManager.m_academicYearMidterm = new BuildingInstanceGuide();
                    s.ReadObject<GenericGuide>();
                }
                if (s.version >= 112028u) {
                    districtManager.m_museumUnlocked = s.ReadObject<BuildingTypeGuide>();
                } else {
                    districtManager.m_museumUnlocked = new BuildingTypeGuide();
                    s.ReadObject<GenericGuide>();
                }
                if (s.version >= 112027u) {
                    districtManager.m_academicYearReportClosed = s.ReadObject<BuildingInstanceGuide>();
                } else {
                    districtManager.m_academicYearReportClosed = new BuildingInstanceGuide();
                    s.ReadObject<GenericGuide>();
                }
                districtManager.m_varsityTabSelected = s.ReadObject<GenericGuide>();
                districtManager.m_vsTrophyEarned = s.ReadObject<GenericGuide>();
            } else {
                districtManager.m_campusAreasNotUsed = null;
                districtManager.m_campusAreaCreated = null;
                districtManager.m_academicWorksTabOpened = null;
                districtManager.m_academicYearMidterm = null;
                districtManager.m_museumUnlocked = null;
                districtManager.m_academicYearReportClosed = null;
                districtManager.m_varsityTabSelected = null;
                districtManager.m_vsTrophyEarned = null;
            }
            // Two policy message frame counters from version 148, zero otherwise.
            if (s.version >= 148u) {
                districtManager.m_nextPolicyMessageFrame1 = s.ReadUInt32();
                districtManager.m_nextPolicyMessageFrame2 = s.ReadUInt32();
            } else {
                districtManager.m_nextPolicyMessageFrame1 = 0u;
                districtManager.m_nextPolicyMessageFrame2 = 0u;
            }
            // The districtPoliciesSet value from version 178 is the final item read. It is zero
            // for older streams.
            if (s.version >= 178u) {
                districtManager.m_districtPoliciesSet = s.ReadUInt32();
            } else {
                districtManager.m_districtPoliciesSet = 0u;
            }
            // Closes the profiler entry opened at the start, after the last read for this manager.
            Singleton<LoadingManager>.instance.m_loadingProfilerSimulation.EndDeserialize(s, "DistrictManager");
        }
    }
}
