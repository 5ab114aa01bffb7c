/*
 * Tracks park-type areas such as parks and campuses. It counts the buildings in each park in a
 * shared dictionary, keeps varsity and sponsor ad event flags in step between parks and district
 * slot 0, and builds display names. It also totals maintenance per area and prepares guides and
 * park data during loading. UpdateData runs before LateUpdateData, which releases invalid parks,
 * reapplies park type and level for older saves, and then refreshes names. The interface members
 * at the end only forward to the manager's own methods.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using ColossalFramework;
using ColossalFramework.Math;
using ColossalFramework.Globalization;
using ColossalFramework.Threading;
using ColossalFramework.IO;
using ColossalFramework.UI;
using ColossalFramework.PlatformServices;
using UnityEngine;

public partial class DistrictManager : SimulationManagerBase<DistrictManager, DistrictProperties>, ISimulationManager, IRenderableManager {
    /// <summary>
    /// Works in two passes. The first pass rewrites each created park's own event flags and
    /// collects the team ads of parks that run VarsitySportsAds. The second pass brings the hidden
    /// varsity bits of district slot 0 in line with that set, one policy at a time.
    /// </summary>
    public void RefreshHiddenCampusPolicies() {
        // Collects the team ads of every park across the whole loop. It is compared only with
        // district slot 0 after the loop.
        DistrictPolicies.Event activeTeamAds = DistrictPolicies.Event.None;

        DistrictPolicies.Event teamAd = DistrictPolicies.Event.None;

        for (int index = 0; index < MAX_DISTRICT_COUNT; ++index) {
            if ((this.m_parks.m_buffer[index].m_flags & DistrictPark.Flags.Created) != DistrictPark.Flags.None) {
                // Identity indices 0-6 map to Team01Ad-Team07Ad. Any other index has no team ad.
                teamAd = DistrictPolicies.Event.None;
                switch (this.m_parks.m_buffer[index].m_varsityIdentityIndex) {
                case 0:
                    teamAd = DistrictPolicies.Event.Team01Ad;
                    break;
                case 1:
                    teamAd = DistrictPolicies.Event.Team02Ad;
                    break;
                case 2:
                    teamAd = DistrictPolicies.Event.Team03Ad;
                    break;
                case 3:
                    teamAd = DistrictPolicies.Event.Team04Ad;
                    break;
                case 4:
                    teamAd = DistrictPolicies.Event.Team05Ad;
                    break;
                case 5:
                    teamAd = DistrictPolicies.Event.Team06Ad;
                    break;
                case 6:
                    teamAd = DistrictPolicies.Event.Team07Ad;
                    break;
                }

                // A park adds its team ad to the shared set whenever VarsitySportsAds is on, even
                // if SponsorshipDeal removes that ad from the park's own flags below. When teamAd
                // is None, the OR changes nothing.
                if ((this.m_parks.m_buffer[index].m_parkPolicies & DistrictPolicies.Park.VarsitySportsAds) != DistrictPolicies.Park.None) {
                    activeTeamAds |= teamAd;
                }

                // SponsorshipDeal swaps the team ad for SponsorAd on this park, and the else
                // branch reverses that. When teamAd is None, clearing ~None leaves the flags
                // unchanged, so only SponsorAd is toggled.
                if ((this.m_parks.m_buffer[index].m_parkPolicies & DistrictPolicies.Park.SponsorshipDeal) != DistrictPolicies.Park.None) {
                    this.m_parks.m_buffer[index].m_eventPolicies |= DistrictPolicies.Event.SponsorAd;
                    this.m_parks.m_buffer[index].m_eventPolicies &= ~teamAd;
                }
                else {
                    this.m_parks.m_buffer[index].m_eventPolicies &= ~DistrictPolicies.Event.SponsorAd;

                    this.m_parks.m_buffer[index].m_eventPolicies |= teamAd;
                }
            }
        }

        // The per-bit loop runs only when the masked varsity bits of slot 0 differ from
        // activeTeamAds. Each bit is then set or unset on its own, so bits that already match
        // cause no call.
        if (activeTeamAds != (this.m_districts.m_buffer[0].m_eventPolicies & DistrictPolicies.HiddenVarsityEventPolicies)) {
            for (int index = 0; index < DistrictPolicies.EVENT_POLICY_COUNT; ++index) {
                // Bit index i is turned into its single-flag value, for example index 3 gives 8.
                // Only flags inside HiddenVarsityEventPolicies are acted on.
                DistrictPolicies.Event policy = (DistrictPolicies.Event)(1 << index);

                if ((policy & DistrictPolicies.HiddenVarsityEventPolicies) != DistrictPolicies.Event.None) {
                    if (((activeTeamAds & policy) != DistrictPolicies.Event.None) && ((this.m_districts.m_buffer[0].m_eventPolicies & policy) == DistrictPolicies.Event.None)) {
                        // The policy id packs the type above bit 5 and the bit index in the low
                        // five bits. IsPolicyLoaded decodes ids the same way, with a shift right
                        // by 5 and a mask of 31.
                        this.SetCityPolicy((DistrictPolicies.Policies)((int)DistrictPolicies.Types.Event << 5 | index));
                    }
                    else if (((activeTeamAds & policy) == DistrictPolicies.Event.None) && ((this.m_districts.m_buffer[0].m_eventPolicies & policy) != DistrictPolicies.Event.None)) {
                        this.UnsetCityPolicy((DistrictPolicies.Policies)((int)DistrictPolicies.Types.Event << 5 | index));
                    }
                }
            }
        }
    }

    private static System.Collections.Generic.List<byte> m_activeCampusAreas = new System.Collections.Generic.List<byte>();

    /// <summary>
    /// Uses two kinds of keys in m_parkBuildingCount. A per-prefab key, park &lt;&lt; 16 |
    /// prefabDataIndex, counts that prefab's instances in the park. A per-type key, 1 &lt;&lt; 24 |
    /// park &lt;&lt; 16 | type, counts how many distinct prefabs of that type the park holds. For
    /// park 5 and prefab 300 the per-prefab key is 327980. Returns false and counts nothing when
    /// info is null or its prefab index is negative.
    /// </summary>
    public bool AddParkBuilding(byte park, BuildingInfo info, DistrictPark.ParkType type) {
        if ((info != null) && (info.m_prefabDataIndex >= 0)) {
            // Keys stay distinct only while prefabDataIndex is below 65536. Because park is a
            // byte, park << 16 never reaches bit 24, so per-type keys cannot clash with per-prefab
            // keys.
            uint key = (uint)park << 16 | (uint)info.m_prefabDataIndex;
            int count;
            if (m_parkBuildingCount.TryGetValue(key, out count)) {
                m_parkBuildingCount[key] = count + 1;
            }
            else {
                // The first instance of a prefab in this park adds one to the per-type count.
                // Later copies of the same prefab only raise their own per-prefab count.
                m_parkBuildingCount.Add(key, 1);
                key = 1u << 24 | (uint)park << 16 | (byte)type;
                if (m_parkBuildingCount.TryGetValue(key, out count)) {
                    // The new value is written back to count so that the achievement check below
                    // sees the updated number.
                    m_parkBuildingCount[key] = count = count + 1;
                }
                else {
                    count = 1;
                    m_parkBuildingCount.Add(key, count);
                }
                // The achievement fires only when the distinct-type count reaches the number of
                // the type's building prefabs, so it triggers once as that count rises to exactly
                // that value. It is skipped when the save has achievements disabled.
                if ((count == m_parkBuildingTypeCount[(byte)type]) && (Singleton<SimulationManager>.instance.m_metaData.m_disableAchievements != SimulationMetaData.MetaBool.True)) {
                    string achievement = null;
                    switch (type) {
                        case DistrictPark.ParkType.Zoo:
                            achievement = "Z00";
                            break;
                        case DistrictPark.ParkType.AmusementPark:
                            achievement = "CoasterTycoon";
                            break;
                        case DistrictPark.ParkType.NatureReserve:
                            achievement = "Naturally";
                            break;
                    }
                    if (achievement != null)
                    {
                        // The unlock is queued on ThreadHelper's dispatcher rather than run
                        // inline. It also checks whether the achievement is already achieved
                        // before unlocking.
                        ThreadHelper.dispatcher.Dispatch(delegate
                        {
                            if (!PlatformService.achievements[achievement].achieved)
                            {
                                PlatformService.achievements[achievement].Unlock();
                            }
                        });
                    }
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Mirrors AddParkBuilding. When a prefab's last instance is removed, its key is deleted and
    /// the per-type count drops by one, and that key is deleted too once it reaches zero. Returns
    /// false and changes nothing if the prefab was never counted for this park. A missing per-type
    /// key is ignored.
    /// </summary>
    public bool RemoveParkBuilding(byte park, BuildingInfo info, DistrictPark.ParkType type) {
        if ((info != null) && (info.m_prefabDataIndex >= 0)) {
            uint key = (uint)park << 16 | (uint)info.m_prefabDataIndex;
            int count;
            if (m_parkBuildingCount.TryGetValue(key, out count)) {
                if (count > 1) {
                    m_parkBuildingCount[key] = count - 1;
                }
                else {
                    m_parkBuildingCount.Remove(key);
                    key = 1u << 24 | (uint)park << 16 | (byte)type;
                    if (m_parkBuildingCount.TryGetValue(key, out count)) {
                        if (count > 1) {
                            m_parkBuildingCount[key] = count - 1;
                        }
                        else {
                            m_parkBuildingCount.Remove(key);
                        }
                    }
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns how many instances of this prefab are in the park, using the same per-prefab key.
    /// Gives 0 for null info, a negative prefab index, or a prefab that was never added.
    /// </summary>
    public int GetParkBuildingCount(byte park, BuildingInfo info) {
        if ((info != null) && (info.m_prefabDataIndex >= 0)) {
            uint key = (uint)park << 16 | (uint)info.m_prefabDataIndex;
            int count;
            if (m_parkBuildingCount.TryGetValue(key, out count)) {
                return count;
            }
        }
        return 0;
    }

    /// <summary>
    /// Recreates each tutorial guide when play starts from a map (new game, new scenario or
    /// scenario update) or when the guide is null. Otherwise a guide loaded from a save keeps its
    /// progress.
    /// </summary>
    public override void UpdateData(SimulationManager.UpdateMode mode) {
        Singleton<LoadingManager>.instance.m_loadingProfilerSimulation.BeginLoading("DistrictManager.UpdateData");
        base.UpdateData(mode);
        // The same three-mode test is repeated for every guide. A guide field added later needs
        // the same test, or it stays null on saves that lack it.
        if ((((mode == SimulationManager.UpdateMode.NewGameFromMap) || (mode == SimulationManager.UpdateMode.NewScenarioFromMap)) || (mode == SimulationManager.UpdateMode.UpdateScenarioFromMap)) || (m_districtsNotUsed == null)) {
            m_districtsNotUsed = new GenericGuide();
        }
        if ((((mode == SimulationManager.UpdateMode.NewGameFromMap) || (mode == SimulationManager.UpdateMode.NewScenarioFromMap)) || (mode == SimulationManager.UpdateMode.UpdateScenarioFromMap)) || (m_policiesNotUsed == null)) {
            m_policiesNotUsed = new GenericGuide();
        }
        if ((((mode == SimulationManager.UpdateMode.NewGameFromMap) || (mode == SimulationManager.UpdateMode.NewScenarioFromMap)) || (mode == SimulationManager.UpdateMode.UpdateScenarioFromMap)) || (m_parkAreasNotUsed == null)) {
            m_parkAreasNotUsed = new GenericGuide();
        }
        if ((((mode == SimulationManager.UpdateMode.NewGameFromMap) || (mode == SimulationManager.UpdateMode.NewScenarioFromMap)) || (mode == SimulationManager.UpdateMode.UpdateScenarioFromMap)) || (m_parkAreaCreated == null)) {
            m_parkAreaCreated = new GenericGuide();
        }
        if ((((mode == SimulationManager.UpdateMode.NewGameFromMap) || (mode == SimulationManager.UpdateMode.NewScenarioFromMap)) || (mode == SimulationManager.UpdateMode.UpdateScenarioFromMap)) || (m_industryAreasNotUsed == null)) {
            m_industryAreasNotUsed = new GenericGuide();
        }
        if ((((mode == SimulationManager.UpdateMode.NewGameFromMap) || (mode == SimulationManager.UpdateMode.NewScenarioFromMap)) || (mode == SimulationManager.UpdateMode.UpdateScenarioFromMap)) || (m_industryAreaCreated == null)) {
            m_industryAreaCreated = new GenericGuide();
        }
        if ((((mode == SimulationManager.UpdateMode.NewGameFromMap) || (mode == SimulationManager.UpdateMode.NewScenarioFromMap)) || (mode == SimulationManager.UpdateMode.UpdateScenarioFromMap)) || (m_campusAreasNotUsed == null)) {
            m_campusAreasNotUsed = new GenericGuide();
        }
        if ((((mode == SimulationManager.UpdateMode.NewGameFromMap) || (mode == SimulationManager.UpdateMode.NewScenarioFromMap)) || (mode == SimulationManager.UpdateMode.UpdateScenarioFromMap)) || (m_campusAreaCreated == null)) {
            m_campusAreaCreated = new GenericGuide();
        }
        if ((((mode == SimulationManager.UpdateMode.NewGameFromMap) || (mode == SimulationManager.UpdateMode.NewScenarioFromMap)) || (mode == SimulationManager.UpdateMode.UpdateScenarioFromMap)) || (m_academicWorksTabOpened == null)) {
            m_academicWorksTabOpened = new GenericGuide();
        }
        if ((((mode == SimulationManager.UpdateMode.NewGameFromMap) || (mode == SimulationManager.UpdateMode.NewScenarioFromMap)) || (mode == SimulationManager.UpdateMode.UpdateScenarioFromMap)) || (m_academicYearMidterm == null)) {
            // These fields use BuildingInstanceGuide and BuildingTypeGuide instead of
            // GenericGuide, so each is created with its own type.
            m_academicYearMidterm = new BuildingInstanceGuide();
        }
        if ((((mode == SimulationManager.UpdateMode.NewGameFromMap) || (mode == SimulationManager.UpdateMode.NewScenarioFromMap)) || (mode == SimulationManager.UpdateMode.UpdateScenarioFromMap)) || (m_museumUnlocked == null)) {
            m_museumUnlocked = new BuildingTypeGuide();
        }
        if ((((mode == SimulationManager.UpdateMode.NewGameFromMap) || (mode == SimulationManager.UpdateMode.NewScenarioFromMap)) || (mode == SimulationManager.UpdateMode.UpdateScenarioFromMap)) || (m_academicYearReportClosed == null)) {
            m_academicYearReportClosed = new BuildingInstanceGuide();
        }
        if ((((mode == SimulationManager.UpdateMode.NewGameFromMap) || (mode == SimulationManager.UpdateMode.NewScenarioFromMap)) || (mode == SimulationManager.UpdateMode.UpdateScenarioFromMap)) || (m_varsityTabSelected == null)) {
            m_varsityTabSelected = new GenericGuide();
        }
        if ((((mode == SimulationManager.UpdateMode.NewGameFromMap) || (mode == SimulationManager.UpdateMode.NewScenarioFromMap)) || (mode == SimulationManager.UpdateMode.UpdateScenarioFromMap)) || (m_vsTrophyEarned == null)) {
            m_vsTrophyEarned = new GenericGuide();
        }
        Singleton<LoadingManager>.instance.m_loadingProfilerSimulation.EndLoading();
    }

    /// <summary>
    /// Runs after UpdateData. It first clears parks flagged Invalid, then migrates older saves, and
    /// refreshes district and park names last so they reflect the final park state.
    /// </summary>
    public override void LateUpdateData(SimulationManager.UpdateMode mode) {
        Singleton<LoadingManager>.instance.m_loadingProfilerSimulation.BeginLoading("DistrictManager.LateUpdateData");

        base.LateUpdateData(mode);

        // Starts at 1, so slot 0 is never released here. The migration loop below does include
        // slot 0.
        for (int i = 1; i < MAX_DISTRICT_COUNT; i++) {
            if ((this.m_parks.m_buffer[i].m_flags & DistrictPark.Flags.Invalid) != DistrictPark.Flags.None) {
                ReleasePark((byte)i);
            }
        }

        // For saves whose data format version is below this value, each created park has its type
        // and level cleared and then reapplied through SetParkTypeLevel. SetParkTypeLevel
        // therefore starts from None rather than from the stored values.
        if (Singleton<SimulationManager>.instance.m_metaData.m_dataFormatVersion < 110013U) {
            for (int i = 0; i < MAX_DISTRICT_COUNT; i++) {
                if ((this.m_parks.m_buffer[i].m_flags & DistrictPark.Flags.Created) != DistrictPark.Flags.None) {
                    DistrictPark.ParkType type = this.m_parks.m_buffer[i].m_parkType;
                    DistrictPark.ParkLevel level = this.m_parks.m_buffer[i].m_parkLevel;
                    this.m_parks.m_buffer[i].m_parkType = DistrictPark.ParkType.None;
                    this.m_parks.m_buffer[i].m_parkLevel = DistrictPark.ParkLevel.None;
                    SetParkTypeLevel((byte)i, type, level);
                }
            }
        }

        NamesModified();
        ParkNamesModified();

        Singleton<LoadingManager>.instance.m_loadingProfilerSimulation.EndLoading();
    }

    public override void GetData(FastList<IDataContainer> data) {
        base.GetData(data);
        // Appends this manager's Data container after whatever the base class adds.
        data.Add(new Data());
    }
    public partial class Data : IDataContainer {
    }

    /// <summary>
    /// Returns null for an unused slot, meaning all flags are None. A custom name is read from
    /// InstanceManager when the CustomName flag is set. If that lookup yields null, a generated
    /// name is used instead.
    /// </summary>
    public string GetDistrictName(int district) {
        if (m_districts.m_buffer[district].m_flags != District.Flags.None) {
            string text = null;
            if ((m_districts.m_buffer[district].m_flags & District.Flags.CustomName) != 0) {
                InstanceID id;
                id = new InstanceID {
                    District = (byte)district
                };
                text = Singleton<InstanceManager>.instance.GetName(id);
            }
            if (text == null) {
                text = GenerateName(district);
            }
            return text;
        }
        return null;
    }

    /// <summary>
    /// Counts created campus parks that have at least one arena. Parks that are not created, not
    /// campuses, or have no arenas are skipped.
    /// </summary>
    public int GetVarsityCampusCount() {
        int count = 0;

        for (byte i = 0; i < m_parks.m_buffer.Length; i++) {
            DistrictPark park = m_parks.m_buffer[i];

            if (((park.m_flags & DistrictPark.Flags.Created) != DistrictPark.Flags.None) && park.IsCampus && park.GetArenasCount() != 0) {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Returns the main gate of the first campus marked m_isMainCampus that has a nonzero gate.
    /// This check uses any flag being set rather than Created. mainBuildingID stays 0 when the
    /// method returns false.
    /// </summary>
    public bool MainCampusExists(out ushort mainBuildingID) {
        mainBuildingID = 0;
        for (int i = 0; i < m_parks.m_buffer.Length; i++) {
            if (m_parks.m_buffer[i].m_flags != DistrictPark.Flags.None && m_parks.m_buffer[i].IsCampus && m_parks.m_buffer[i].m_mainGate != 0 && m_parks.m_buffer[i].m_isMainCampus) {
                mainBuildingID = m_parks.m_buffer[i].m_mainGate;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Marks only the first campus with a main gate that stays (not the one being removed). Other
    /// marks are not cleared, and nothing changes when no campus qualifies.
    /// </summary>
    public void AssignNewMainCampus() {
        for(int i = 0; i < m_parks.m_buffer.Length; i++) {
            // The masked test needs Created set and Deleted clear on the gate building. A gate
            // whose building is already marked Deleted still has Created set, so it fails the test
            // and is passed over.
            if (m_parks.m_buffer[i].m_flags != DistrictPark.Flags.None && m_parks.m_buffer[i].IsCampus && m_parks.m_buffer[i].m_mainGate != 0 && (Singleton<BuildingManager>.instance.m_buildings.m_buffer[m_parks.m_buffer[i].m_mainGate].m_flags & (Building.Flags.Created | Building.Flags.Deleted)) == Building.Flags.Created) {
                m_parks.m_buffer[i].m_isMainCampus = true;
                return;
            }
        }
    }

    /// <summary>
    /// Follows the same rules as GetDistrictName, but uses the park's CustomName flag, the Park
    /// instance id, and GenerateParkName as the fallback.
    /// </summary>
    public string GetParkName(int park) {
        if (m_parks.m_buffer[park].m_flags != DistrictPark.Flags.None) {
            string text = null;
            if ((m_parks.m_buffer[park].m_flags & DistrictPark.Flags.CustomName) != 0) {
                InstanceID id;
                id = new InstanceID {
                    Park = (byte)park
                };
                text = Singleton<InstanceManager>.instance.GetName(id);
            }
            if (text == null) {
                text = GenerateParkName(park);
            }
            return text;
        }
        return null;
    }

    /// <summary>
    /// The Randomizer is seeded from the district's stored seed, so the same district always gets
    /// the same name. The pattern is drawn before the name, and changing that order would change
    /// every generated name.
    /// </summary>
    private string GenerateName(int district) {
        var r = new Randomizer(m_districts.m_buffer[district].m_randomSeed);
        string format = Locale.Get("DISTRICT_PATTERN", r.Int32(Locale.Count("DISTRICT_PATTERN")));
        object name = Locale.Get("DISTRICT_NAME", r.Int32(Locale.Count("DISTRICT_NAME")));
        return StringUtils.SafeFormat(format, name);
    }

    /// <summary>
    /// Picks a pattern keyed by the park type's name, then draws a random value from 0 to 2. A draw
    /// of 0 uses a type-specific area name if any exist; otherwise a generic district name is used.
    /// For University parks the city name replaces the area. This happens after the random draws,
    /// so the seed sequence is consumed the same way for every type.
    /// </summary>
    private string GenerateParkName(int park) {
        var r = new Randomizer(m_parks.m_buffer[park].m_randomSeed);
        string key = m_parks.m_buffer[park].m_parkType.ToString();
        string format = Locale.Get("AREA_PATTERN", key, r.Int32(Locale.Count("AREA_PATTERN", key)));
        uint count = Locale.CountUnchecked("AREA_NAME", key);
        string area;
        // The three-way draw happens before the count check, so it always uses up a random value
        // even when the type has no area names.
        if (r.Int32(3u) == 0 && count > 0u) {
            area = Locale.Get("AREA_NAME", key, r.Int32(count));
        }
        else {
            area = Locale.Get("DISTRICT_NAME", r.Int32(Locale.Count("DISTRICT_NAME")));
        }
        if(m_parks.m_buffer[park].m_parkType == DistrictPark.ParkType.University) {
            area = Singleton<SimulationManager>.instance.m_metaData.m_CityName;
        }
        return StringUtils.SafeFormat(format, area);
    }

    /// <summary>
    /// Adds up the maintenance rates of Beautification buildings that use ParkGateAI or
    /// ParkBuildingAI and whose position lies in this park according to GetPark. The loop bound is
    /// clamped to the buffer length and is 0 when the buffer is null. Mathf.Abs returns the total
    /// without its sign.
    /// </summary>
    public int GetParkExpenses(int park) {
        BuildingManager buildingManager = Singleton<BuildingManager>.instance;
        int sum = 0;
        FastList<ushort> serviceBuildings = buildingManager.GetServiceBuildings(ItemClass.Service.Beautification);
        ushort[] buildingIDs = serviceBuildings.m_buffer;
        int count = serviceBuildings.m_size;
        if (buildingIDs == null) {
            count = 0;
        }
        else {
            count = Mathf.Min(count, buildingIDs.Length);
        }
        for (int i = 0; i < count; i++) {
            ushort buildingID = buildingIDs[i];
            BuildingInfo info = buildingManager.m_buildings.m_buffer[buildingID].Info;
            if (info == null || !(info.m_buildingAI is ParkGateAI || info.m_buildingAI is ParkBuildingAI)) {
                continue;
            }
            if(this.GetPark(buildingManager.m_buildings.m_buffer[buildingID].m_position)== park) {
                sum += info.m_buildingAI.GetResourceRate(buildingID, ref buildingManager.m_buildings.m_buffer[buildingID], EconomyManager.Resource.Maintenance);
            }
        }
        return Mathf.Abs(sum);
    }

    /// <summary>
    /// Works the same way as GetParkExpenses, but over PlayerEducation buildings that use
    /// MainCampusBuildingAI or CampusBuildingAI.
    /// </summary>
    public int GetCampusExpenses(int park) {
        BuildingManager buildingManager = Singleton<BuildingManager>.instance;
        int sum = 0;
        FastList<ushort> serviceBuildings = buildingManager.GetServiceBuildings(ItemClass.Service.PlayerEducation);
        ushort[] buildingIDs = serviceBuildings.m_buffer;
        int count = serviceBuildings.m_size;
        if (buildingIDs == null) {
            count = 0;
        }
        else {
            count = Mathf.Min(count, buildingIDs.Length);
        }
        for (int i = 0; i < count; i++) {
            ushort buildingID = buildingIDs[i];
            BuildingInfo info = buildingManager.m_buildings.m_buffer[buildingID].Info;
            if (info == null || !(info.m_buildingAI is MainCampusBuildingAI || info.m_buildingAI is CampusBuildingAI)) {
                continue;
            }
            if (this.GetPark(buildingManager.m_buildings.m_buffer[buildingID].m_position) == park) {
                sum += info.m_buildingAI.GetResourceRate(buildingID, ref buildingManager.m_buildings.m_buffer[buildingID], EconomyManager.Resource.Maintenance);
            }
        }
        return Mathf.Abs(sum);
    }

    // SIMULATION CODE
    string ISimulationManager.GetName() {
        // These explicit ISimulationManager members only forward to the manager's own methods of
        // the same name.
        return GetName();
    }

    ThreadProfiler ISimulationManager.GetSimulationProfiler() {
        return GetSimulationProfiler();
    }

    void ISimulationManager.SimulationStep(int subStep) {
        SimulationStep(subStep);
    }

    // RENDERING CODE
    string IRenderableManager.GetName() {
        // These explicit IRenderableManager members likewise forward to the manager's own
        // rendering and overlay methods.
        return GetName();
    }

    DrawCallData IRenderableManager.GetDrawCallData() {
        return GetDrawCallData();
    }

    void IRenderableManager.BeginRendering(RenderManager.CameraInfo cameraInfo) {
        BeginRendering(cameraInfo);
    }

    void IRenderableManager.EndRendering(RenderManager.CameraInfo cameraInfo) {
        EndRendering(cameraInfo);
    }

    void IRenderableManager.BeginOverlay(RenderManager.CameraInfo cameraInfo) {
        BeginOverlay(cameraInfo);
    }

    void IRenderableManager.EndOverlay(RenderManager.CameraInfo cameraInfo) {
        EndOverlay(cameraInfo);
    }

    void IRenderableManager.UndergroundOverlay(RenderManager.CameraInfo cameraInfo) {
        UndergroundOverlay(cameraInfo);
    }

    /// <summary>
    /// Returns true when the loaded mask for the given category has any bit set. Categories not
    /// listed return false.
    /// </summary>
    public bool IsAnyPolicyLoaded(DistrictPolicies.Types type) {
        switch (type) {
            case DistrictPolicies.Types.Specialization:
                return this.m_industryPoliciesLoaded != DistrictPolicies.Specialization.None;
            case DistrictPolicies.Types.Services:
                return this.m_servicePoliciesLoaded != DistrictPolicies.Services.None;
            case DistrictPolicies.Types.Taxation:
                return this.m_taxationPoliciesLoaded != DistrictPolicies.Taxation.None;
            case DistrictPolicies.Types.CityPlanning:
                return this.m_cityPlanningPoliciesLoaded != DistrictPolicies.CityPlanning.None;
            case DistrictPolicies.Types.Special:
                return this.m_specialPoliciesLoaded != DistrictPolicies.Special.None;
            case DistrictPolicies.Types.Event:
                return this.m_eventPoliciesLoaded != DistrictPolicies.Event.None;
            case DistrictPolicies.Types.Park:
                return this.m_parkPoliciesLoaded != DistrictPolicies.Park.None;
            default:
                return false;
        }
    }

    /// <summary>
    /// Decodes a packed policy id into a category (id &gt;&gt; 5) and a bit (id &amp; 31), then
    /// tests that bit in the category's loaded mask. For example, an Event id with low bits 3 tests
    /// the Event mask against 8. Unknown categories return false.
    /// </summary>
    public bool IsPolicyLoaded(DistrictPolicies.Policies policy) {
        switch ((DistrictPolicies.Types)((int)policy >> 5)) {
            case DistrictPolicies.Types.Specialization:
                return (this.m_industryPoliciesLoaded & (DistrictPolicies.Specialization)(1 << ((int)policy & 31))) != DistrictPolicies.Specialization.None;
            case DistrictPolicies.Types.Services:
                return (this.m_servicePoliciesLoaded & (DistrictPolicies.Services)(1 << ((int)policy & 31))) != DistrictPolicies.Services.None;
            case DistrictPolicies.Types.Taxation:
                return (this.m_taxationPoliciesLoaded & (DistrictPolicies.Taxation)(1 << ((int)policy & 31))) != DistrictPolicies.Taxation.None;
            case DistrictPolicies.Types.CityPlanning:
                return (this.m_cityPlanningPoliciesLoaded & (DistrictPolicies.CityPlanning)(1 << ((int)policy & 31))) != DistrictPolicies.CityPlanning.None;
            case DistrictPolicies.Types.Special:
                return (this.m_specialPoliciesLoaded & (DistrictPolicies.Special)(1 << ((int)policy & 31))) != DistrictPolicies.Special.None;
            case DistrictPolicies.Types.Event:
                return (this.m_eventPoliciesLoaded & (DistrictPolicies.Event)(1 << ((int)policy & 31))) != DistrictPolicies.Event.None;
            case DistrictPolicies.Types.Park:
                return (this.m_parkPoliciesLoaded & (DistrictPolicies.Park)(1 << ((int)policy & 31))) != DistrictPolicies.Park.None;
            default:
                return false;
        }
    }

    /// <summary>
    /// These typed overloads test the flag value directly. A value with several bits set returns
    /// true if any one of them is loaded.
    /// </summary>
    public bool IsPolicyLoaded(DistrictPolicies.Event policy) {
        return (this.m_eventPoliciesLoaded & policy) != DistrictPolicies.Event.None;
    }

    public bool IsPolicyLoaded(DistrictPolicies.Park policy) {
        return (this.m_parkPoliciesLoaded & policy) != DistrictPolicies.Park.None;
    }

    public bool IsPolicyLoaded(DistrictPolicies.Services policy) {
        return (this.m_servicePoliciesLoaded & policy) != DistrictPolicies.Services.None;
    }

    public bool IsPolicyLoaded(DistrictPolicies.CityPlanning policy) {
        return (this.m_cityPlanningPoliciesLoaded & policy) != DistrictPolicies.CityPlanning.None;
    }
}
