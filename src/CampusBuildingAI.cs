/*
 * Adds campus behaviour to a school building: the building belongs to a campus area only when it
 * stands in a campus park whose park type equals m_campusType, and GenericCampus never passes that
 * test. GetArea holds this test, and most lifecycle and simulation overrides repeat it inline, so
 * any change to it must be copied to every copy. Create, load, relocate, park-change and release
 * hooks register or unregister the building with DistrictManager, set or clear the NotInCampusArea
 * notification, and move m_campusAttractiveness between parks. When the campus has a gate and the
 * building fails the base road-access test, garbage, mail, crime and dead citizens go through that
 * gate building. ProduceGoods emits the configured bonus resources, SimulationStep sends party
 * goers to the park's venue, and the render, audio and info-view overrides show party and
 * graduation states.
 */
using ColossalFramework;
using ColossalFramework.Math;
using System;
using UnityEngine;

public class CampusBuildingAI : SchoolAI
{
    /// <summary>
    /// Each value is a separate bit, so m_bonusEffect can hold several effects at once; None (0) is
    /// the empty set that every test in this class compares against after masking.
    /// </summary>
    [Flags]
    public enum BonusEffects
    {
        None = 0x00,
        LandValue = 0x01,
        Health = 0x02,
        Academics = 0x04,
        Tourism = 0x08,
        Graduation = 0x10,
    }

    /// <summary>
    /// The park type this building needs around it. The area checks compare it with the park's
    /// m_parkType, and GenericCampus also skips the NotInCampusArea notification and the campus
    /// checks in CheckBuildPosition.
    /// </summary>
    public DistrictPark.ParkType m_campusType;
    /// <summary>
    /// Amount passed to the park's ActivateCampusBuilding and DeactivateCampusBuilding on manual
    /// activation and deactivation, on collapse, and when the building moves between parks.
    /// </summary>
    public uint m_campusAttractiveness = 0;

    [BitMask]
    public BonusEffects m_bonusEffect = BonusEffects.None;
    /// <summary>
    /// Base bonus amounts. ProduceGoods scales the land value, health and tourism amounts by the
    /// production rate percentage and rounds up, and emits each one only while its bit is set in
    /// m_bonusEffect.
    /// </summary>
    public int m_landValueBonus = 0;
    public int m_healthBonus = 0;
    public int m_academicBoostBonus = 0;
    public int m_tourismBonus = 0;

    /// <summary>
    /// Radius in world units. ProduceGoods uses it for every bonus it emits, and
    /// GetImmaterialResourceRadius reports it for the health bonus.
    /// </summary>
    public float m_bonusEffectRadius = 400;

    /// <summary>
    /// Buildings with the Graduation bit pass their own parameters to m_info: the active index
    /// comes from the Active flag, and the special index and flag come from whether the building's
    /// campus area has a graduation in progress. All other buildings use the base renderer.
    /// </summary>
    public override void SetRenderParameters(RenderManager.CameraInfo cameraInfo, ushort buildingID, ref Building data, Vector3 position, Quaternion rotation, Vector4 buildingState, Vector4 objectIndex, Color color)
    {
        if ((m_bonusEffect & BonusEffects.Graduation) != BonusEffects.None)
        {
            BuildingManager instance = Singleton<BuildingManager>.instance;
            // The prefab is looked up again from the global building buffer by id, and the
            // graduation parameters are set only when that entry's AI is a CampusBuildingAI.
            BuildingInfo info = Singleton<BuildingManager>.instance.m_buildings.m_buffer[buildingID].Info;
            CampusBuildingAI buildingAi = info.m_buildingAI as CampusBuildingAI;

            if (buildingAi != null)
            {
                // Active buildings pass 1 and inactive ones pass 0, so the shader can show the lit
                // and unlit states.
                float activeIndex = (data.m_flags & Building.Flags.Active) != Building.Flags.None ? 1 : 0;
                byte area = this.GetArea(buildingID, ref data);
                // The graduation state is read from the park that GetArea returns for this
                // building.
                bool graduating = Singleton<DistrictManager>.instance.m_parks.m_buffer[area].GraduationInProgress();
                int specialIndex = graduating ? 1 : 0;
                bool specialBool = graduating;
                // The emissive colour is the same colour the caller passed in.
                Color emissive = color;

                this.m_info.SetRenderParameters(buildingID, position, rotation, buildingState, objectIndex, activeIndex, specialIndex, specialBool, color, emissive);
            }
        }
        else
        {
            base.SetRenderParameters(cameraInfo, buildingID, ref data, position, rotation, buildingState, objectIndex, color);
        }
    }

    /// <summary>
    /// Reports HealthCare over m_bonusEffectRadius only for buildings with the Health bit, which
    /// matches the HealthCare resource that ProduceGoods adds. The second resource slot is always
    /// None with radius 0.
    /// </summary>
    public override void GetImmaterialResourceRadius(ushort buildingID, ref Building data, out ImmaterialResourceManager.Resource resource1, out float radius1, out ImmaterialResourceManager.Resource resource2, out float radius2)
    {
        if ((this.m_bonusEffect & BonusEffects.Health) != BonusEffects.None)
        {
            resource1 = ImmaterialResourceManager.Resource.HealthCare;
            radius1 = this.m_bonusEffectRadius;
        }
        else
        {
            resource1 = ImmaterialResourceManager.Resource.None;
            radius1 = 0f;
        }
        resource2 = ImmaterialResourceManager.Resource.None;
        radius2 = 0f;
    }

    /// <summary>
    /// In the Education info view, the PipeWater and WindPower sub-modes colour the building by its
    /// Active flag with the mode's active or inactive colour. GetPlacementInfoMode selects
    /// Education with WindPower, so buildings shown while placing use this colouring. Every other
    /// view or sub-mode falls through to the base colour.
    /// </summary>
    public override Color GetColor(ushort buildingID, ref Building data, InfoManager.InfoMode infoMode)
    {

        if (infoMode == InfoManager.InfoMode.Education)
        {
            InfoManager.SubInfoMode subInfoMode = InfoManager.instance.CurrentSubMode;

            if (subInfoMode != InfoManager.SubInfoMode.PipeWater && subInfoMode != InfoManager.SubInfoMode.WindPower)
            {

            }
            else
            {
                if ((data.m_flags & Building.Flags.Active) != Building.Flags.None)
                {
                    return InfoManager.instance.m_properties.m_modeProperties[(int)infoMode].m_activeColor;
                }
                else
                {
                    return InfoManager.instance.m_properties.m_modeProperties[(int)infoMode].m_inactiveColor;
                }
            }
        }

        return base.GetColor(buildingID, ref data, infoMode);
    }

    /// <summary>
    /// True only when the building is in its matching campus area, is that park's party venue, and
    /// a party is in progress. The area != 0 test comes first, so park 0 is never read here.
    /// </summary>
    public bool IsHostingParty(ushort buildingID, ref Building data)
    {
        DistrictManager instance = Singleton<DistrictManager>.instance;
        byte area = GetArea(buildingID, ref data);

        return area != 0 && instance.m_parks.m_buffer[area].m_partyVenue == buildingID && instance.m_parks.m_buffer[area].PartyInProgress();
    }
    /// <summary>
    /// Unlike IsHostingParty, this does not check for a venue: every Graduation-capable building in
    /// a campus area that is holding a graduation counts as hosting it. PlayAudio uses this to
    /// choose the graduation clip.
    /// </summary>
    public bool IsHostingGraduation(ushort buildingID, ref Building data)
    {
        DistrictManager instance = Singleton<DistrictManager>.instance;
        byte area = this.GetArea(buildingID, ref data);
        return area != 0 && (this.m_bonusEffect & CampusBuildingAI.BonusEffects.Graduation) != CampusBuildingAI.BonusEffects.None && instance.m_parks.m_buffer[area].GraduationInProgress();
    }

    public override void InitializePrefab()
    {
        // The base prefab setup runs first, and the count for this campus type is then raised once
        // for each prefab loaded.
        base.InitializePrefab();
        // The count for this campus type is raised when the prefab is loaded.
        Singleton<DistrictManager>.instance.m_parkBuildingTypeCount[(int)this.m_campusType] += 1;
    }

    public override void DestroyPrefab()
    {
        // Lowers the same counter that InitializePrefab raised, before the base teardown, so each
        // loaded prefab adds one and each destroyed prefab takes one away.
        Singleton<DistrictManager>.instance.m_parkBuildingTypeCount[(int)this.m_campusType] -= 1;
        base.DestroyPrefab();
    }

    /// <summary>
    /// Returns the index of the park at the building's position, or 0 when there is no park, the
    /// park is not a campus, this building is GenericCampus, or the park's type differs from
    /// m_campusType. For example, a building whose m_campusType differs from the campus park's type
    /// gets 0 and is handled as being outside any campus. buildingID is not read.
    /// </summary>
    public byte GetArea(ushort buildingID, ref Building data)
    {
        DistrictManager instance = Singleton<DistrictManager>.instance;
        byte area = instance.GetPark(data.m_position);
        if (area != 0)
        {
            if (instance.m_parks.m_buffer[area].IsCampus == false)
            {
                area = 0;
            }
            else if (this.m_campusType == DistrictPark.ParkType.GenericCampus || this.m_campusType != instance.m_parks.m_buffer[area].m_parkType)
            {
                area = 0;
            }
        }
        return area;
    }
    public override void CreateBuilding(ushort buildingID, ref Building data)
    {
        // The base creation runs first. Then the building is registered with DistrictManager under
        // its area, which may be 0 when it is outside a matching campus.
        base.CreateBuilding(buildingID, ref data);
        DistrictManager instance = Singleton<DistrictManager>.instance;
        byte area = this.GetArea(buildingID, ref data);
        instance.AddParkBuilding(area, this.m_info, this.m_campusType);
        // Turns off DistrictManager's m_campusAreaCreated trigger each time a campus building is
        // created.
        instance.m_campusAreaCreated.Disable();
        if (area == 0 && this.m_campusType != DistrictPark.ParkType.GenericCampus)
        {
            // The problem bit is written straight into data.m_problems with no UpdateNotifications
            // call. EndRelocating and ParkAreaChanged use the helper methods, which do call it.
            data.m_problems = Notification.AddProblems(data.m_problems, Notification.Problem.NotInCampusArea);
        }
    }
    /// <summary>
    /// Rebuilds the district registration after a save is loaded. It sets or clears NotInCampusArea
    /// from the current area, so the saved flag always matches where the building stands now.
    /// </summary>
    public override void BuildingLoaded(ushort buildingID, ref Building data, uint version)
    {
        base.BuildingLoaded(buildingID, ref data, version);
        DistrictManager instance = Singleton<DistrictManager>.instance;

        // Same test as GetArea, written inline: a non-campus park, a GenericCampus building or a
        // type mismatch all reset area to 0.
        byte area = instance.GetPark(data.m_position);
        if (area != 0)
        {
            if (!instance.m_parks.m_buffer[area].IsCampus)
            {
                area = 0;
            }
            else if (this.m_campusType == DistrictPark.ParkType.GenericCampus || this.m_campusType != instance.m_parks.m_buffer[area].m_parkType)
            {
                area = 0;
            }
        }
        instance.AddParkBuilding(area, this.m_info, this.m_campusType);
        if (this.m_campusType != DistrictPark.ParkType.GenericCampus)
        {
            if (area == 0)
            {
                data.m_problems = Notification.AddProblems(data.m_problems, Notification.Problem.NotInCampusArea);
            }
            else
            {
                data.m_problems = Notification.RemoveProblems(data.m_problems, Notification.Problem.NotInCampusArea);
            }
        }
    }
    /// <summary>
    /// Only a real collapse (testOnly false) removes the building's attractiveness from its park,
    /// and it does so before the base collapse runs. A test call changes nothing here and only
    /// returns the base result.
    /// </summary>
    public override bool CollapseBuilding(ushort buildingID, ref Building data, InstanceManager.Group group, bool testOnly, bool demolish, int burnAmount)
    {
        if (!testOnly)
        {
            DistrictManager instance = Singleton<DistrictManager>.instance;
            byte area = this.GetArea(buildingID, ref data);
            instance.m_parks.m_buffer[area].DeactivateCampusBuilding(this.m_campusAttractiveness);
        }
        return base.CollapseBuilding(buildingID, ref data, group, testOnly, demolish, burnAmount);
    }
    /// <summary>
    /// After the base activation, adds m_campusAttractiveness to the park that GetArea returns.
    /// </summary>
    protected override void ManualActivation(ushort buildingID, ref Building buildingData)
    {
        base.ManualActivation(buildingID, ref buildingData);
        DistrictManager instance = Singleton<DistrictManager>.instance;

        byte area = this.GetArea(buildingID, ref buildingData);

        instance.m_parks.m_buffer[area].ActivateCampusBuilding(this.m_campusAttractiveness);
    }
    protected override void ManualDeactivation(ushort buildingID, ref Building data)
    {
        base.ManualDeactivation(buildingID, ref data);
        // Collapsed buildings are skipped, because CollapseBuilding already calls
        // DeactivateCampusBuilding for them.
        if ((data.m_flags & Building.Flags.Collapsed) == Building.Flags.None)
        {
            DistrictManager instance = Singleton<DistrictManager>.instance;
            byte area = this.GetArea(buildingID, ref data);
            instance.m_parks.m_buffer[area].DeactivateCampusBuilding(this.m_campusAttractiveness);
        }
    }
    /// <summary>
    /// Called when the park under the building changes. Both park ids are reduced to 0 unless they
    /// are a campus of this building's type, then the building is removed from the old park's
    /// registration and added to the new one. For example, a move from a non-campus park into a
    /// matching campus leaves oldPark 0 and newPark unchanged.
    /// </summary>
    public override void ParkAreaChanged(ushort buildingID, ref Building data, byte oldPark, byte newPark)
    {
        DistrictManager instance = Singleton<DistrictManager>.instance;
        if (oldPark != 0)
        {
            if (!instance.m_parks.m_buffer[oldPark].IsCampus)
            {
                oldPark = 0;
            }
            else if (this.m_campusType == DistrictPark.ParkType.GenericCampus || this.m_campusType != instance.m_parks.m_buffer[oldPark].m_parkType)
            {
                oldPark = 0;
            }
        }
        if (newPark != 0)
        {
            if (!instance.m_parks.m_buffer[newPark].IsCampus)
            {
                newPark = 0;
            }
            else if (this.m_campusType == DistrictPark.ParkType.GenericCampus || this.m_campusType != instance.m_parks.m_buffer[newPark].m_parkType)
            {
                newPark = 0;
            }
        }
        // Removal comes before addition, so when old and new normalise to the same id the
        // registration is net unchanged.
        instance.RemoveParkBuilding(oldPark, this.m_info, this.m_campusType);
        instance.AddParkBuilding(newPark, this.m_info, this.m_campusType);
        if (this.m_campusType != DistrictPark.ParkType.GenericCampus)
        {
            if (newPark == 0)
            {
                // Goes through the helper so UpdateNotifications runs only when the bit really
                // changes.
                AddAreaNotification(buildingID, ref data);
            }
            else
            {
                RemoveAreaNotification(buildingID, ref data);
            }
        }
        // Attractiveness moves from the old park to the new one on every call, whatever the Active
        // flag says, and uses id 0 when either side is not a matching campus.
        instance.m_parks.m_buffer[oldPark].DeactivateCampusBuilding(this.m_campusAttractiveness);
        instance.m_parks.m_buffer[newPark].ActivateCampusBuilding(this.m_campusAttractiveness);
    }
    /// <summary>
    /// Unregisters the building from the park at its current position, releases the party goers it
    /// sent, and only then calls the base release, so the building's data is still in place while
    /// it is unregistered.
    /// </summary>
    public override void ReleaseBuilding(ushort buildingID, ref Building data)
    {
        DistrictManager instance = Singleton<DistrictManager>.instance;
        byte area = instance.GetPark(data.m_position);
        if (area != 0)
        {
            if (!instance.m_parks.m_buffer[area].IsCampus)
            {
                area = 0;
            }
            else if (this.m_campusType == DistrictPark.ParkType.GenericCampus || this.m_campusType != instance.m_parks.m_buffer[area].m_parkType)
            {
                area = 0;
            }
        }
        instance.RemoveParkBuilding(area, this.m_info, this.m_campusType);
        // Must run before the base release while m_sourceCitizens still lists the party goers
        // spawned here.
        this.ReleasePartyGoers(buildingID, ref data);
        base.ReleaseBuilding(buildingID, ref data);
    }
    public override void BeginRelocating(ushort buildingID, ref Building data)
    {
        // Called at the old position. The building is removed from that park's registration, and
        // EndRelocating adds it again at the new spot.
        base.BeginRelocating(buildingID, ref data);
        DistrictManager instance = Singleton<DistrictManager>.instance;
        byte area = instance.GetPark(data.m_position);
        if (area != 0)
        {
            if (!instance.m_parks.m_buffer[area].IsCampus)
            {
                area = 0;
            }
            else if (this.m_campusType == DistrictPark.ParkType.GenericCampus || this.m_campusType != instance.m_parks.m_buffer[area].m_parkType)
            {
                area = 0;
            }
        }
        instance.RemoveParkBuilding(area, this.m_info, this.m_campusType);
    }

    /// <summary>
    /// At this point data.m_position is the new spot. The building is registered with the park
    /// there and the NotInCampusArea state is brought up to date.
    /// </summary>
    public override void EndRelocating(ushort buildingID, ref Building data)
    {
        base.EndRelocating(buildingID, ref data);
        DistrictManager instance = Singleton<DistrictManager>.instance;
        byte area = instance.GetPark(data.m_position);
        if (area != 0)
        {
            if (instance.m_parks.m_buffer[area].IsCampus == false)
            {
                area = 0;
            }
            else if (this.m_campusType == DistrictPark.ParkType.GenericCampus || this.m_campusType != instance.m_parks.m_buffer[area].m_parkType)
            {
                area = 0;
            }
        }
        instance.AddParkBuilding(area, this.m_info, this.m_campusType);
        if (this.m_campusType != DistrictPark.ParkType.GenericCampus)
        {
            if (area == 0)
            {
                AddAreaNotification(buildingID, ref data);
            }
            else
            {
                RemoveAreaNotification(buildingID, ref data);
            }
        }
    }
    /// <summary>
    /// Adds NotInCampusArea. The building data is written and BuildingManager told only when the
    /// bit was not already set, so repeat calls send no redundant notification updates.
    /// </summary>
    private void AddAreaNotification(ushort buildingID, ref Building data)
    {
        Notification.Problem problem = data.m_problems;
        Notification.Problem problems2 = Notification.AddProblems(data.m_problems, Notification.Problem.NotInCampusArea);

        if (problem != problems2)
        {
            data.m_problems = problems2;
            ColossalFramework.Singleton<BuildingManager>.instance.UpdateNotifications(buildingID, problem, problems2);
        }
    }
    /// <summary>
    /// Mirror of AddAreaNotification for removing NotInCampusArea, again updating only on a real
    /// change.
    /// </summary>
    private void RemoveAreaNotification(ushort buildingID, ref Building data)
    {
        
        Notification.Problem problem = data.m_problems;
        Notification.Problem problems2 = Notification.RemoveProblems(data.m_problems, Notification.Problem.NotInCampusArea);
        if (problem != problems2)
        {
            data.m_problems = problems2;
            ColossalFramework.Singleton<BuildingManager>.instance.UpdateNotifications(buildingID, problem, problems2);
        }

    }

    /// <summary>
    /// Errors from the base check are ORed with campus errors. GenericCampus buildings skip all
    /// campus errors.
    /// </summary>
    public override ToolBase.ToolErrors CheckBuildPosition(ushort relocateID, ref Vector3 position, ref float angle, float waterHeight, float elevation, ref Segment3 connectionSegment, out int productionRate, out int constructionCost)
    {
        ToolBase.ToolErrors toolErrors = ToolBase.ToolErrors.None;
        toolErrors |= base.CheckBuildPosition(relocateID, ref position, ref angle, waterHeight, elevation, ref connectionSegment, out productionRate, out constructionCost);
        if (this.m_campusType != DistrictPark.ParkType.GenericCampus)
        {
            DistrictManager instance = DistrictManager.instance;
            byte area = instance.GetPark(position);
            // Here any campus park passes. The type is compared only once a main gate exists, so a
            // campus with no administration building reports AdministrationBuildingRequired even
            // if its type is wrong.
            if (area != 0 && !instance.m_parks.m_buffer[area].IsCampus)
            {
                area = 0;
            }
            if (area == 0)
            {
                toolErrors |= ToolBase.ToolErrors.CampusAreaRequired;
            }
            else
            {
                ushort mainGate = instance.m_parks.m_buffer[area].m_mainGate;
                if (mainGate == 0)
                {
                    toolErrors |= ToolBase.ToolErrors.AdministrationBuildingRequired;
                }
                else if (instance.m_parks.m_buffer[area].m_parkType != this.m_campusType)
                {
                    toolErrors |= ToolBase.ToolErrors.WrongCampusAreaType;
                }
            }
        }
        return toolErrors;
    }

    /// <summary>
    /// Placement shows Education with WindPower, the sub-mode that GetColor turns into active and
    /// inactive colouring.
    /// </summary>
    public override void GetPlacementInfoMode(out InfoManager.InfoMode mode, out InfoManager.SubInfoMode subMode, float elevation)
    {
        mode = InfoManager.InfoMode.Education;
        subMode = InfoManager.SubInfoMode.WindPower;
    }
    /// <summary>
    /// The road-access arrow is drawn when the prefab has no pedestrian paths, or when the position
    /// is outside any park at all (park type is not checked). The path overlay is always drawn.
    /// </summary>
    public override void RenderBuildOverlay(RenderManager.CameraInfo cameraInfo, Color color, Vector3 position, float angle, Segment3 connectionSegment)
    {
        // RequireRoadAccess always returns true here, so only the inner condition decides.
        if (this.RequireRoadAccess())
        {
            if (!this.m_info.m_hasPedestrianPaths || DistrictManager.instance.GetPark(position) == 0)
            {
                this.RenderRoadAccessArrow(cameraInfo, color, position, angle);
            }
        }
        this.RenderPathOverlay(cameraInfo, color, position, angle);
    }

    /// <summary>
    /// The base net overlay is drawn only outside any park. Prefabs with pedestrian paths stop
    /// there. Other prefabs get an arrow whenever the network being drawn is an above-ground road
    /// or beautification net with pedestrian lanes, the same kinds FindRoadAccess accepts.
    /// </summary>
    public override void RenderNetOverlay(ushort buildingID, ref Building data, RenderManager.CameraInfo cameraInfo, NetInfo netInfo, Color color)
    {
        if (Singleton<DistrictManager>.instance.GetPark(data.m_position) == 0)
        {
            base.RenderNetOverlay(buildingID, ref data, cameraInfo, netInfo, color);
        }
        if (m_info.m_hasPedestrianPaths)
        {
            return;
        }
        if (netInfo.m_class.m_service == ItemClass.Service.Road || netInfo.m_class.m_service == ItemClass.Service.Beautification)
        {
            if (!netInfo.m_netAI.IsUnderground() && netInfo.m_hasPedestrianLanes)
            {
                this.RenderRoadAccessArrow(cameraInfo, color, data.m_position, data.m_angle);
            }
        }
    }

    /// <summary>
    /// Returns an activity percentage that starts at 100 and is halved by each minor problem and
    /// set to 0 by a major one. For example, minor heating and minor electricity give 25, and a
    /// full garbage buffer then gives 12. The campus path runs only for a building in a matching
    /// campus with a main gate that fails the base road-access test; every other case goes to the
    /// base method.
    /// </summary>
    protected override int HandleCommonConsumption(ushort buildingID, ref Building data, ref Building.Frame frameData, ref int electricityConsumption, ref int heatingConsumption, ref int waterConsumption, ref int sewageAccumulation, ref int garbageAccumulation, ref int mailAccumulation, int maxMail, DistrictPolicies.Services policies)
    {
        int isActive = 100;
        DistrictManager districtManager = Singleton<DistrictManager>.instance;
        BuildingManager buildingManager = Singleton<BuildingManager>.instance;
        byte area = districtManager.GetPark(data.m_position);
        if (area != 0)
        {
            if (districtManager.m_parks.m_buffer[area].IsCampus == false)
            {
                area = 0;
            }
            else if (m_campusType == DistrictPark.ParkType.GenericCampus || m_campusType != districtManager.m_parks.m_buffer[area].m_parkType)
            {
                area = 0;
            }
        }
        ushort mainGate = 0;
        if (area != 0)
        {
            mainGate = districtManager.m_parks.m_buffer[area].m_mainGate;
        }
        // This calls the base road-access test, not the override below, so a building reached by
        // road is treated as an ordinary school.
        if (mainGate == 0 || base.FindRoadAccess(buildingID, ref data, data.CalculateSidewalkPosition()))
        {
            return base.HandleCommonConsumption(buildingID, ref data, ref frameData, ref electricityConsumption, ref heatingConsumption, ref waterConsumption, ref sewageAccumulation, ref garbageAccumulation, ref mailAccumulation, maxMail, policies);
        }
        // The gate's Active and RateReduced flags are read once and used for both the garbage and
        // the mail transfer below.
        bool gateDisabled = (buildingManager.m_buildings.m_buffer[mainGate].m_flags & Building.Flags.Active) == Building.Flags.None;
        bool gateRateReduced = !((buildingManager.m_buildings.m_buffer[mainGate].m_flags & Building.Flags.RateReduced) == Building.Flags.None);
        // Utility and flood problems are cleared first and rebuilt from this tick's results. The
        // result goes back to data.m_problems only at the end, so checks against data.m_problems
        // below still see the previous tick's flags.
        Notification.Problem problems = Notification.RemoveProblems(data.m_problems, Notification.Problem.Electricity | Notification.Problem.Water | Notification.Problem.Sewage | Notification.Problem.Flood | Notification.Problem.Heating);
        // Remembers whether an electricity problem was running before this tick, so building
        // colours are refreshed only when that state flips.
        bool electricityProblemOld = (data.m_electricityProblemTimer != 0);
        bool electricityProblem = false;
        bool heatingProblem = false;
        int electricityUsage = 0;
        int heatingUsage = 0;
        int sewageUsage = 0;
        int waterUsage = 0;
        if (electricityConsumption != 0)
        {
            // Heating demand grows by 8 percent for each degree below 20, clamped to 0..400. At 5
            // degrees the factor is 120, and a base heating of 10 becomes (1200 + random 0..99) /
            // 100 = 12. At 20 degrees or warmer it becomes 0.
            int temperatureFactor = Mathf.RoundToInt((20f - Singleton<WeatherManager>.instance.SampleTemperature(data.m_position, false)) * 8f);
            temperatureFactor = Mathf.Clamp(temperatureFactor, 0, 400);
            int baseHeatingConsumption = heatingConsumption;
            heatingConsumption = (baseHeatingConsumption * temperatureFactor + Singleton<SimulationManager>.instance.m_randomizer.Int32(100u)) / 100;
            if ((policies & DistrictPolicies.Services.PowerSaving) != 0)
            {
                // Power saving keeps 90% of the demand, at least 1, and charges 32 in policy cost.
                // For example, 15 becomes 13.
                electricityConsumption = Mathf.Max(1, electricityConsumption * 90 / 100);
                Singleton<EconomyManager>.instance.FetchResource(EconomyManager.Resource.PolicyCost, 32, m_info.m_class);
            }

            bool correctHeat = false;
            // The heating buffer holds up to two ticks of demand, so only the room up to that cap
            // is requested, and nothing at all under the OnlyElectricity policy.
            int bufferSpace = heatingConsumption * 2 - data.m_heatingBuffer;
            if (bufferSpace > 0 && (policies & DistrictPolicies.Services.OnlyElectricity) == 0)
            {
                int heatingFetched = Singleton<WaterManager>.instance.TryFetchHeating(data.m_position, heatingConsumption, bufferSpace, out correctHeat);
                data.m_heatingBuffer += (ushort)heatingFetched;
            }
            // heatingConsumption is above 0 whenever this branch runs, because the unsigned buffer
            // cannot be below 0, so the division further down is safe.
            if (data.m_heatingBuffer < heatingConsumption)
            {
                if ((policies & DistrictPolicies.Services.NoElectricity) != 0)
                {
                    // Under NoElectricity the missing heat cannot be made up with power, so the
                    // heating timer rises: 3 ticks halve activity and 65 ticks zero it with a
                    // major problem. The byte timer is capped at 255.
                    heatingProblem = true;
                    data.m_heatingProblemTimer = (byte)Mathf.Min(0xFF, (int)(data.m_heatingProblemTimer + 1));
                    if (data.m_heatingProblemTimer >= 65)
                    {
                        isActive = 0;
                        problems = Notification.AddProblems(problems, Notification.Problem.Heating | Notification.Problem.MajorProblem);
                    }
                    else if (data.m_heatingProblemTimer >= 3)
                    {
                        isActive /= 2;
                        problems = Notification.AddProblems(problems, Notification.Problem.Heating);
                    }
                }
                else
                {
                    // Missing heat is turned into extra electricity. The factor is rescaled by the
                    // missing share and rounded up: with factor 120, demand 12 and buffer 4, (170
                    // * 8 + 11) / 12 = 114, and a base heating of 10 adds (1140 + random) / 100 =
                    // 11 to the electricity demand.
                    temperatureFactor = ((temperatureFactor + 50) * (heatingConsumption - data.m_heatingBuffer) + heatingConsumption - 1) / heatingConsumption;
                    electricityConsumption = electricityConsumption + (baseHeatingConsumption * temperatureFactor + Singleton<SimulationManager>.instance.m_randomizer.Int32(100u)) / 100;
                    // Only when TryFetchHeating reported correctHeat does the shortfall count as a
                    // heating problem, which shows after 3 ticks but never escalates to major
                    // here.
                    if (correctHeat)
                    {
                        heatingProblem = true;
                        data.m_heatingProblemTimer = (byte)Mathf.Min(0xFF, (int)(data.m_heatingProblemTimer + 1));
                        if (data.m_heatingProblemTimer >= 3)
                        {
                            problems = Notification.AddProblems(problems, Notification.Problem.Heating);
                        }
                    }
                }
                // A shortfall uses up whatever was buffered and empties it.
                heatingUsage = data.m_heatingBuffer;
                data.m_heatingBuffer = 0;
            }
            else
            {
                heatingUsage = heatingConsumption;
                data.m_heatingBuffer -= (ushort)heatingConsumption;
            }

            int stockpileRate;
            int stockpileAmount;
            // With stockpiling, the cap grows by stockpileRate, and while the buffer is below that
            // rate up to stockpileAmount extra is requested on top of this tick's demand.
            if (CanStockpileElectricity(buildingID, ref data, out stockpileRate, out stockpileAmount))
            {
                bufferSpace = stockpileRate + electricityConsumption * 2 - data.m_electricityBuffer;
                if (bufferSpace > 0)
                {
                    int requested = electricityConsumption;
                    if (data.m_electricityBuffer < stockpileRate)
                    {
                        requested += Mathf.Min(stockpileAmount, stockpileRate - data.m_electricityBuffer);
                    }
                    int fetched = Singleton<ElectricityManager>.instance.TryFetchElectricity(data.m_position, requested, bufferSpace);
                    data.m_electricityBuffer += (ushort)fetched;
                    // A fetch short of both the free room and the request counts as an outage at
                    // once. Raising the timer to 64 means the shortfall test below pushes it to
                    // 65, the major threshold, in the same tick.
                    if (fetched < bufferSpace && fetched < requested)
                    {
                        electricityProblem = true;
                        problems = Notification.AddProblems(problems, Notification.Problem.Electricity);
                        if (data.m_electricityProblemTimer < 64)
                        {
                            data.m_electricityProblemTimer = 64;
                        }
                    }
                }
            }
            else
            {
                bufferSpace = electricityConsumption * 2 - data.m_electricityBuffer;
                if (bufferSpace > 0)
                {
                    int fetched = Singleton<ElectricityManager>.instance.TryFetchElectricity(data.m_position, electricityConsumption, bufferSpace);
                    data.m_electricityBuffer += (ushort)fetched;
                }
            }

            // The electricity timer follows the same 3 and 65 tick thresholds as heating, and the
            // whole remaining buffer is reported as usage.
            if (data.m_electricityBuffer < electricityConsumption)
            {
                electricityProblem = true;
                data.m_electricityProblemTimer = (byte)Mathf.Min(0xFF, (int)(data.m_electricityProblemTimer + 1));

                if (data.m_electricityProblemTimer >= 65)
                {
                    isActive = 0;
                    problems = Notification.AddProblems(problems, Notification.Problem.Electricity | Notification.Problem.MajorProblem);
                }
                else if (data.m_electricityProblemTimer >= 3)
                {
                    isActive /= 2;
                    problems = Notification.AddProblems(problems, Notification.Problem.Electricity);
                }

                electricityUsage = data.m_electricityBuffer;
                data.m_electricityBuffer = 0;

                // Guide hints use district 0's city-wide totals: m_serviceNeeded2 when capacity
                // covers consumption, m_serviceNeeded otherwise.
                if (Singleton<UnlockManager>.instance.Unlocked(ItemClass.Service.Electricity))
                {
                    GuideController guides = GuideManager.instance.m_properties;

                    if (guides != null)
                    {
                        int publicServiceIndex = ItemClass.GetPublicServiceIndex(ItemClass.Service.Electricity);
                        int electricityCapacity = districtManager.m_districts.m_buffer[0].GetElectricityCapacity();
                        int districtElectricityConsumption = districtManager.m_districts.m_buffer[0].GetElectricityConsumption();

                        if (electricityCapacity >= districtElectricityConsumption)
                        {
                            GuideManager.instance.m_serviceNeeded[publicServiceIndex].Activate(guides.m_serviceNeeded2, ItemClass.Service.Electricity);
                        }
                        else
                        {
                            GuideManager.instance.m_serviceNeeded[publicServiceIndex].Activate(guides.m_serviceNeeded, ItemClass.Service.Electricity);
                        }
                    }
                }
            }
            else
            {
                electricityUsage = electricityConsumption;
                data.m_electricityBuffer -= (ushort)electricityConsumption;
            }
        }
        else
        {
            // With no electricity demand, heating demand is also forced to 0.
            heatingConsumption = 0;
        }
        // Timers reset only on a tick with no problem, so one good tick clears a streak.
        if (!electricityProblem)
        {
            data.m_electricityProblemTimer = 0;
        }
        if (electricityProblemOld != electricityProblem)
        {
            // Colours are refreshed only on a change, compared with the value saved before any
            // timer update.
            Singleton<BuildingManager>.instance.UpdateBuildingColors(buildingID);
        }
        if (!heatingProblem)
        {
            data.m_heatingProblemTimer = 0;
        }
        bool waterProblem = false;
        int realSewageConsumption = sewageAccumulation;
        if (waterConsumption != 0)
        {
            if ((policies & DistrictPolicies.Services.WaterSaving) != 0)
            {
                // Water saving keeps 85% of both water and sewage, each at least 1, and charges 32
                // in policy cost.
                waterConsumption = Mathf.Max(1, waterConsumption * 85 / 100);
                if (sewageAccumulation != 0)
                {
                    sewageAccumulation = Mathf.Max(1, sewageAccumulation * 85 / 100);
                }
                Singleton<EconomyManager>.instance.FetchResource(EconomyManager.Resource.PolicyCost, 32, this.m_info.m_class);
            }

            int stockpileRate2;
            int stockpileAmount2;
            if (CanStockpileWater(buildingID, ref data, out stockpileRate2, out stockpileAmount2))
            {
                // Water buffering follows the electricity scheme: two ticks of demand plus
                // stockpileRate, extra requested while below the rate, and the timer raised to 64
                // when a fetch falls short of both room and request.
                int waterSpace = stockpileRate2 + waterConsumption * 2 - data.m_waterBuffer;

                if (waterSpace > 0)
                {
                    int waterRequested = waterConsumption;

                    if (data.m_waterBuffer < stockpileRate2)
                    {
                        waterRequested += Mathf.Min(stockpileAmount2, stockpileRate2 - data.m_waterBuffer);
                    }

                    int waterFetched = Singleton<WaterManager>.instance.TryFetchWater(data.m_position, waterRequested, waterSpace, ref data.m_waterPollution);
                    data.m_waterBuffer += (ushort)waterFetched;

                    if (waterFetched < waterSpace && waterFetched < waterRequested)
                    {
                        waterProblem = true;
                        problems = Notification.AddProblems(problems, Notification.Problem.Water);

                        if (data.m_waterProblemTimer < 64)
                        {
                            data.m_waterProblemTimer = 64;
                        }
                    }
                }
            }
            else
            {
                int waterSpace = waterConsumption * 2 - data.m_waterBuffer;

                if (waterSpace > 0)
                {
                    int waterFetched = Singleton<WaterManager>.instance.TryFetchWater(data.m_position, waterConsumption, waterSpace, ref data.m_waterPollution);
                    data.m_waterBuffer += (ushort)waterFetched;
                }
            }

            // A water shortfall uses the 3 and 65 tick thresholds on the water timer.
            if (data.m_waterBuffer < waterConsumption)
            {
                waterProblem = true;
                data.m_waterProblemTimer = (byte)Mathf.Min(0xFF, (int)(data.m_waterProblemTimer + 1));

                if (data.m_waterProblemTimer >= 65)
                {
                    isActive = 0;
                    problems = Notification.AddProblems(problems, Notification.Problem.Water | Notification.Problem.MajorProblem);
                }
                else if (data.m_waterProblemTimer >= 3)
                {
                    isActive /= 2;
                    problems = Notification.AddProblems(problems, Notification.Problem.Water);
                }

                // Sewage scales with the water actually on hand: sewage * (demand + buffer) / (2 *
                // demand). With sewage 10, demand 8 and buffer 4 that gives 10 * 12 / 16 = 7. An
                // empty buffer halves the sewage, and a full one would keep all of it.
                realSewageConsumption = sewageAccumulation * (waterConsumption + data.m_waterBuffer) / (waterConsumption << 1);
                waterUsage = data.m_waterBuffer;
                data.m_waterBuffer = 0;

                if (Singleton<UnlockManager>.instance.Unlocked(ItemClass.Service.Water))
                {
                    GuideController guides2 = GuideManager.instance.m_properties;
                    if (guides2 != null)
                    {
                        int publicServiceIndex2 = ItemClass.GetPublicServiceIndex(ItemClass.Service.Water);
                        int waterCapacity = districtManager.m_districts.m_buffer[0].GetWaterCapacity();
                        int districtWaterConsumption = districtManager.m_districts.m_buffer[0].GetWaterConsumption();

                        if (waterCapacity >= districtWaterConsumption)
                        {
                            GuideManager.instance.m_serviceNeeded[publicServiceIndex2].Activate(guides2.m_serviceNeeded2, ItemClass.Service.Water);
                        }
                        else
                        {
                            GuideManager.instance.m_serviceNeeded[publicServiceIndex2].Activate(guides2.m_serviceNeeded, ItemClass.Service.Water);
                        }
                    }
                }
            }
            else
            {
                realSewageConsumption = sewageAccumulation;
                waterUsage = waterConsumption;
                data.m_waterBuffer -= (ushort)waterConsumption;
            }
        }

        int stockpileRate3;
        int stockpileAmount3;
        // Sewage with stockpiling: the buffer may hold stockpileRate plus two ticks of sewage. The
        // room is clamped at 0, so a buffer already over the cap gives 0 room.
        if (CanStockpileWater(buildingID, ref data, out stockpileRate3, out stockpileAmount3))
        {
            int sewageSpace = Mathf.Max(0, stockpileRate3 + realSewageConsumption * 2 - data.m_sewageBuffer);
            if (sewageSpace < realSewageConsumption)
            {
                // An overflow counts as a sewage problem only when no water problem arose this
                // tick and the previous tick's problems had no Water bit, so one shortage is not
                // reported twice.
                if (!waterProblem && (data.m_problems & Notification.Problem.Water) == Notification.Problem.None)
                {
                    waterProblem = true;
                    data.m_waterProblemTimer = (byte)Mathf.Min(0xFF, (int)(data.m_waterProblemTimer + 1));

                    if (data.m_waterProblemTimer >= 65)
                    {
                        isActive = 0;
                        problems = Notification.AddProblems(problems, Notification.Problem.Sewage | Notification.Problem.MajorProblem);
                    }
                    else if (data.m_waterProblemTimer >= 3)
                    {
                        isActive /= 2;
                        problems = Notification.AddProblems(problems, Notification.Problem.Sewage);
                    }
                }
                // On overflow only the remaining room counts as usage, and the buffer is pinned at
                // its cap.
                sewageUsage = sewageSpace;

                data.m_sewageBuffer = (ushort)(stockpileRate3 + realSewageConsumption * 2);
            }
            else
            {
                sewageUsage = realSewageConsumption;
                data.m_sewageBuffer += (ushort)realSewageConsumption;
            }
            // Dumping asks for this tick's sewage plus the larger of the same amount or
            // stockpileAmount, limited by what is buffered.
            int sewageDump = realSewageConsumption + Mathf.Max(realSewageConsumption, stockpileAmount3);
            sewageSpace = Mathf.Min(sewageDump, (int)data.m_sewageBuffer);
            if (sewageSpace > 0)
            {
                int sewageDumped = Singleton<WaterManager>.instance.TryDumpSewage(data.m_position, sewageDump, sewageSpace);
                data.m_sewageBuffer -= (ushort)sewageDumped;
                // A dump short of both the request and the buffered amount raises Sewage and sets
                // the water timer to at least 64, again only if water is not already flagged.
                if (sewageDumped < sewageDump && sewageDumped < sewageSpace && !waterProblem && (data.m_problems & Notification.Problem.Water) == Notification.Problem.None)
                {
                    waterProblem = true;
                    problems = Notification.AddProblems(problems, Notification.Problem.Sewage);
                    if (data.m_waterProblemTimer < 64)
                    {
                        data.m_waterProblemTimer = 64;
                    }
                }
            }
        }
        else if (realSewageConsumption != 0)
        {
            // Without stockpiling the same checks run with a cap of two ticks of sewage, and
            // buildings with no sewage skip the whole block.
            int sewageSpace = Mathf.Max(0, realSewageConsumption * 2 - data.m_sewageBuffer);
            if (sewageSpace < realSewageConsumption)
            {
                if (!waterProblem && (data.m_problems & Notification.Problem.Water) == Notification.Problem.None)
                {
                    waterProblem = true;
                    data.m_waterProblemTimer = (byte)Mathf.Min(0xFF, (int)(data.m_waterProblemTimer + 1));
                    if (data.m_waterProblemTimer >= 65)
                    {
                        isActive = 0;
                        problems = Notification.AddProblems(problems, Notification.Problem.Sewage | Notification.Problem.MajorProblem);
                    }
                    else if (data.m_waterProblemTimer >= 3)
                    {
                        isActive /= 2;
                        problems = Notification.AddProblems(problems, Notification.Problem.Sewage);
                    }
                }
                sewageUsage = sewageSpace;
                data.m_sewageBuffer = (ushort)(realSewageConsumption * 2);
            }
            else
            {
                sewageUsage = realSewageConsumption;
                data.m_sewageBuffer += (ushort)(realSewageConsumption);
            }
            sewageSpace = Mathf.Min(realSewageConsumption * 2, (int)data.m_sewageBuffer);
            if (sewageSpace > 0)
            {
                int sewageDumped = Singleton<WaterManager>.instance.TryDumpSewage(data.m_position, realSewageConsumption * 2, sewageSpace);
                data.m_sewageBuffer -= (ushort)sewageDumped;
            }
        }
        // The water timer, shared by the water and sewage checks, resets only when neither flagged
        // a problem.
        if (!waterProblem)
        {
            data.m_waterProblemTimer = 0;
        }

        if (garbageAccumulation != 0)
        {
            // The garbage buffer saturates at 0xFFFF. Reaching or passing it halves activity
            // instead of wrapping the ushort.
            int garbageSpace = 0xFFFF - data.m_garbageBuffer;
            if (garbageSpace <= garbageAccumulation)
            {
                isActive /= 2;
                data.m_garbageBuffer = 0xFFFF;
            }
            else
            {
                data.m_garbageBuffer += (ushort)garbageAccumulation;
            }
        }

        if (garbageAccumulation != 0)
        {
            // Garbage moves to the main gate, limited by the gate's free room under 65535. For
            // example, a buffer of 300 and a gate holding 65400 moves 135.
            ushort garbageTransfer = (ushort)Mathf.Min((int)data.m_garbageBuffer, 65535 - buildingManager.m_buildings.m_buffer[mainGate].m_garbageBuffer);

            // An inactive gate takes nothing, and a rate-reduced gate takes at most half this
            // tick's accumulation: 20 for an accumulation of 40.
            if (gateDisabled)
            {
                garbageTransfer = 0;
            }
            else if (gateRateReduced)
            {
                garbageTransfer = (ushort)Mathf.Min((int)garbageTransfer, garbageAccumulation >> 1);
            }

            buildingManager.m_buildings.m_buffer[mainGate].m_garbageBuffer += garbageTransfer;
            data.m_garbageBuffer -= garbageTransfer;
        }
        if (mailAccumulation != 0)
        {
            if ((policies & DistrictPolicies.Services.FreeWifi) != 0)
            {
                // Free wifi cuts mail to 17/80 with random rounding: 40 becomes (680 + random
                // 0..79) / 80, so 8 or 9. The cost is 13 only when buildingID is odd and bit 8 of
                // the frame index is set, otherwise 12, so odd ids alternate every 256 frames.
                mailAccumulation = (mailAccumulation * 17 + Singleton<SimulationManager>.instance.m_randomizer.Int32(80u)) / 80;
                if (((uint)buildingID & (Singleton<SimulationManager>.instance.m_currentFrameIndex >> 8) & 1u) != 0u)
                {
                    Singleton<EconomyManager>.instance.FetchResource(EconomyManager.Resource.PolicyCost, 13, m_info.m_class);
                }
                else
                {
                    Singleton<EconomyManager>.instance.FetchResource(EconomyManager.Resource.PolicyCost, 12, m_info.m_class);
                }
            }
            else
            {
                // Addition binds tighter than the shift, so this is (mail + random 0..3) >> 2, a
                // quarter with random rounding: 10 becomes 2 or 3.
                mailAccumulation = mailAccumulation + Singleton<SimulationManager>.instance.m_randomizer.Int32(4u) >> 2;
            }
        }
        if (mailAccumulation != 0)
        {
            // The mail buffer is capped at maxMail, no higher than 65535, and a tick that would
            // reach the cap just pins it there.
            int mailSpace = Mathf.Min(maxMail, 65535) - data.m_mailBuffer;
            if (mailSpace <= mailAccumulation)
            {
                data.m_mailBuffer = (ushort)Mathf.Min(maxMail, 65535);
            }
            else
            {
                data.m_mailBuffer += (ushort)mailAccumulation;
            }
        }
        if (mailAccumulation != 0)
        {
            // At most twice this tick's mail moves, and only while the gate holds under 2000.
            // Max(0, ...) keeps the amount from going negative when the gate is already over 2000.
            ushort mailTransfer = (ushort)Mathf.Min(mailAccumulation << 1, Mathf.Max(0, Mathf.Min((int)data.m_mailBuffer, 2000 - buildingManager.m_buildings.m_buffer[mainGate].m_mailBuffer)));

            if (gateDisabled)
            {
                mailTransfer = 0;
            }
            else if (gateRateReduced)
            {
                mailTransfer = (ushort)Mathf.Min((int)mailTransfer, mailAccumulation >> 1);
            }

            buildingManager.m_buildings.m_buffer[mainGate].m_mailBuffer += mailTransfer;
            data.m_mailBuffer -= mailTransfer;
        }

        bool onlyCollapse;
        // CanSufferFromFlood sets onlyCollapse for buildings that react to water only once it is
        // deep enough to collapse them.
        if (CanSufferFromFlood(out onlyCollapse))
        {
            float waterLevel = TerrainManager.instance.WaterLevel(VectorUtils.XZ(data.m_position));

            if (waterLevel > data.m_position.y)
            {
                // Collapse needs water above the base by at least the greater of 4 units or the
                // prefab's collision height.
                bool collapse = waterLevel > data.m_position.y + Mathf.Max(4f, m_info.m_collisionHeight);

                // The disaster is set up only on the first flooded tick. The Flooded flag set at
                // the end of this block keeps it from running again until the water drops, and
                // burning buildings are skipped.
                if ((onlyCollapse == false || collapse) && (data.m_flags & Building.Flags.Flooded) == Building.Flags.None && data.m_fireIntensity == 0)
                {
                    DisasterManager disasterManager = Singleton<DisasterManager>.instance;
                    ushort disaster = disasterManager.FindDisaster<FloodBaseAI>(data.m_position);
                    // Without a flood disaster nearby, a generic one is created with intensity 10,
                    // targeted at this building and started.
                    if (disaster == 0)
                    {
                        DisasterInfo floodInfo = DisasterManager.FindDisasterInfo<GenericFloodAI>();
                        if (floodInfo != null && disasterManager.CreateDisaster(out disaster, floodInfo))
                        {
                            disasterManager.m_disasters.m_buffer[disaster].m_intensity = 10;
                            disasterManager.m_disasters.m_buffer[disaster].m_targetPosition = data.m_position;
                            floodInfo.m_disasterAI.StartNow(disaster, ref disasterManager.m_disasters.m_buffer[disaster]);
                        }
                    }
                    if (disaster != 0)
                    {

                        InstanceID disasterKey = new InstanceID
                        {
                            Disaster = disaster
                        };

                        InstanceID buildingKey = new InstanceID
                        {
                            Building = buildingID
                        };

                        // The building joins the disaster's instance group, so later collapse
                        // counts are charged to that disaster.
                        Singleton<InstanceManager>.instance.CopyGroup(disasterKey, buildingKey);

                        DisasterInfo disasterInfo = disasterManager.m_disasters.m_buffer[disaster].Info;
                        disasterInfo.m_disasterAI.ActivateNow(disaster, ref disasterManager.m_disasters.m_buffer[disaster]);
                        if ((disasterManager.m_disasters.m_buffer[disaster].m_flags & DisasterData.Flags.Significant) != DisasterData.Flags.None)
                        {
                            disasterManager.DetectDisaster(disaster, false);
                            disasterManager.FollowDisaster(disaster);
                        }
                    }
                    data.m_flags |= Building.Flags.Flooded;
                }

                if (collapse)
                {
                    // Each collapsing tick lowers construct state by 1088 / GetCollapseTime(),
                    // floored at 0. A collapse time of 17 would remove 64 per tick, and the group
                    // link is dropped once the state reaches 0.
                    frameData.m_constructState = (byte)Mathf.Max(0, (int)frameData.m_constructState - 1088 / GetCollapseTime());
                    data.SetFrameData(Singleton<SimulationManager>.instance.m_currentFrameIndex, frameData);

                    InstanceID buildingKey2 = default(InstanceID);
                    buildingKey2.Building = buildingID;
                    InstanceManager.Group group = Singleton<InstanceManager>.instance.GetGroup(buildingKey2);
                    if (group != null)
                    {
                        ushort disaster2 = group.m_ownerInstance.Disaster;
                        if (disaster2 != 0)
                        {
                            Singleton<DisasterManager>.instance.m_disasters.m_buffer[disaster2].m_collapsedCount += 1;
                        }
                    }
                    if (frameData.m_constructState == 0)
                    {
                        Singleton<InstanceManager>.instance.SetGroup(buildingKey2, null);
                    }
                    data.m_levelUpProgress = 0;
                    data.m_fireIntensity = 0;
                    data.m_garbageBuffer = 0;
                    data.m_flags |= Building.Flags.Collapsed;
                    isActive = 0;
                    RemovePeople(buildingID, ref data, 90);
                    this.BuildingDeactivated(buildingID, ref data);
                    if (this.m_info.m_hasParkingSpaces != 0)
                    {
                        Singleton<BuildingManager>.instance.UpdateParkingSpaces(buildingID, ref data);
                    }
                    Singleton<BuildingManager>.instance.UpdateBuildingRenderer(buildingID, true);
                    Singleton<BuildingManager>.instance.UpdateBuildingColors(buildingID);
                    GuideController guides = GuideManager.instance.m_properties;
                    if (guides != null)
                    {
                        Singleton<BuildingManager>.instance.m_buildingFlooded.Deactivate(buildingID, false);
                        Singleton<BuildingManager>.instance.m_buildingFlooded2.Deactivate(buildingID, false);
                    }
                    // Only the top building walks its sub-building chain and collapses each entry
                    // in the same group. The 49152 counter stops a looping list.
                    if (data.m_subBuilding != 0 && data.m_parentBuilding == 0)
                    {
                        int subCount = 0;
                        ushort subBuilding = data.m_subBuilding;
                        while (subBuilding != 0)
                        {
                            BuildingInfo subInfo = Singleton<BuildingManager>.instance.m_buildings.m_buffer[subBuilding].Info;
                            subInfo.m_buildingAI.CollapseBuilding(subBuilding, ref Singleton<BuildingManager>.instance.m_buildings.m_buffer[subBuilding], group, false, false, 0);
                            subBuilding = Singleton<BuildingManager>.instance.m_buildings.m_buffer[subBuilding].m_subBuilding;
                            if (++subCount > 49152)
                            {
                                CODebugBase<LogChannel>.Error(LogChannel.Core, "Invalid list detected!\n" + Environment.StackTrace);
                                break;
                            }
                        }
                    }
                }
                else if (onlyCollapse == false)
                {
                    // In shallower water a pumping request goes out, but only when road access has
                    // not failed and no FloodWater vehicle is already coming.
                    if ((data.m_flags & Building.Flags.RoadAccessFailed) == Building.Flags.None)
                    {
                        int count = 0;
                        int cargo = 0;
                        int capacity = 0;
                        int outside = 0;
                        CalculateGuestVehicles(buildingID, ref data, TransferManager.TransferReason.FloodWater, ref count, ref cargo, ref capacity, ref outside);
                        if (count == 0)
                        {
                            TransferManager.TransferOffer offer = default(TransferManager.TransferOffer);
                            offer.Priority = 5;
                            offer.Building = buildingID;
                            offer.Position = data.m_position;
                            offer.Amount = 1;
                            Singleton<TransferManager>.instance.AddOutgoingOffer(TransferManager.TransferReason.FloodWater, offer);
                        }
                    }
                    // Water more than 1 unit above the base zeroes activity with a major flood
                    // problem. Shallower water halves it.
                    if (waterLevel > data.m_position.y + 1f)
                    {
                        isActive = 0;
                        problems = Notification.AddProblems(problems, Notification.Problem.Flood | Notification.Problem.MajorProblem);
                    }
                    else
                    {
                        isActive /= 2;
                        problems = Notification.AddProblems(problems, Notification.Problem.Flood);
                    }
                    GuideController guides = GuideManager.instance.m_properties;
                    if (guides != null)
                    {
                        // The guide message depends on whether water pumping is available.
                        if (Singleton<LoadingManager>.instance.SupportsExpansion(ICities.Expansion.NaturalDisasters) && Singleton<UnlockManager>.instance.Unlocked(UnlockManager.Feature.WaterPumping))
                        {
                            Singleton<BuildingManager>.instance.m_buildingFlooded2.Activate(guides.m_buildingFlooded2, buildingID);
                        }
                        else
                        {
                            Singleton<BuildingManager>.instance.m_buildingFlooded.Activate(guides.m_buildingFlooded, buildingID);
                        }
                    }
                }
            }
            else if ((data.m_flags & Building.Flags.Flooded) != Building.Flags.None)
            {
                InstanceID buildingKey3 = default(InstanceID);
                buildingKey3.Building = buildingID;
                Singleton<InstanceManager>.instance.SetGroup(buildingKey3, null);
                // The mask keeps only the listed flags, which drops Flooded along with any other
                // flag not listed.
                data.m_flags &= Building.Flags.Created | Building.Flags.Deleted | Building.Flags.Original | Building.Flags.CustomName | Building.Flags.Untouchable | Building.Flags.FixedHeight | Building.Flags.Incoming | Building.Flags.Outgoing | Building.Flags.CapacityStep1 | Building.Flags.CapacityStep2 | Building.Flags.RateReduced | Building.Flags.HighDensity | Building.Flags.LevelUpEducation | Building.Flags.LevelUpLandValue | Building.Flags.RoadAccessFailed | Building.Flags.Evacuating | Building.Flags.Completed | Building.Flags.Active | Building.Flags.Abandoned | Building.Flags.Demolishing | Building.Flags.ZonesUpdated | Building.Flags.Downgrading | Building.Flags.Collapsed | Building.Flags.Upgrading | Building.Flags.Loading1 | Building.Flags.Loading2 | Building.Flags.SecondaryLoading | Building.Flags.Hidden | Building.Flags.EventActive | Building.Flags.Filling | Building.Flags.Historical;
            }
        }
        // Usage goes to the district at the building's position, and the rebuilt problem set
        // replaces the old one only here, at the very end.
        byte district = districtManager.GetDistrict(data.m_position);
        districtManager.m_districts.m_buffer[district].AddUsageData(electricityUsage, heatingUsage, waterUsage, sewageUsage);
        data.m_problems = problems;
        return isActive;
    }

    /// <summary>
    /// Moves dead citizens to the campus gate instead of waiting for a hearse at this building. It
    /// runs only when there are dead, death care is unlocked, the building is in a campus of its
    /// own type and a gate exists, and the building fails the base road-access test. Unlike
    /// GetArea, this check does not reject GenericCampus itself. Every other case goes to
    /// HandleDead.
    /// </summary>
    public void HandleDead2(ushort buildingID, ref Building buildingData, ref Citizen.BehaviourData behaviour, int citizenCount)
    {
        bool deadLeft = false;
        if (behaviour.m_deadCount != 0 && Singleton<UnlockManager>.instance.Unlocked(UnlockManager.Feature.DeathCare))
        {
            DistrictManager districtManager = Singleton<DistrictManager>.instance;
            BuildingManager buildingManager = Singleton<BuildingManager>.instance;
            CitizenManager citizenManager = Singleton<CitizenManager>.instance;
            byte area = districtManager.GetPark(buildingData.m_position);
            bool valid = area != 0 && Singleton<DistrictManager>.instance.m_parks.m_buffer[area].IsCampus && this.m_campusType == Singleton<DistrictManager>.instance.m_parks.m_buffer[area].m_parkType;
            if (!valid)
            {
                area = 0;
            }
            ushort entrance = 0;
            if (area != 0)
            {
                // A random gate is preferred, with the main gate as the fallback, the same choice
                // HandleCrime makes.
                entrance = districtManager.m_parks.m_buffer[area].m_randomGate;
                if (entrance == 0)
                {
                    entrance = districtManager.m_parks.m_buffer[area].m_mainGate;
                }
            }
            if (entrance == 0 || base.FindRoadAccess(buildingID, ref buildingData, buildingData.CalculateSidewalkPosition()))
            {
                this.HandleDead(buildingID, ref buildingData, ref behaviour, citizenCount);
                return;
            }
            uint unit = buildingData.m_citizenUnits;
            uint entranceUnit = buildingManager.m_buildings.m_buffer[entrance].m_citizenUnits;
            int unitCount = 0;
            while (unit != 0u)
            {
                uint nextUnit = citizenManager.m_units.m_buffer[unit].m_nextUnit;
                // Each citizen unit holds five slots, and each slot is checked for a dead citizen
                // whose current location is this building.
                for (int i = 0; i < 5; i++)
                {
                    uint citizen = citizenManager.m_units.m_buffer[unit].GetCitizen(i);
                    if (citizen != 0u && citizenManager.m_citizens.m_buffer[citizen].Dead && citizenManager.m_citizens.m_buffer[citizen].GetBuildingByLocation() == buildingID && entrance != 0)
                    {
                        // entranceUnit is not reset between citizens, so the scan carries on from
                        // the unit that took the last one. Once it reaches 0, every later dead
                        // citizen this call also finds no room.
                        int entranceUnitCount = 0;
                        while (entranceUnit != 0u)
                        {
                            // A citizen can only be placed in a Visit unit of the gate that still
                            // accepts them.
                            if ((citizenManager.m_units.m_buffer[entranceUnit].m_flags & CitizenUnit.Flags.Visit) != CitizenUnit.Flags.None && citizenManager.m_citizens.m_buffer[citizen].AddToUnit(citizen, ref citizenManager.m_units.m_buffer[entranceUnit]))
                            {
                                break;
                            }
                            entranceUnit = citizenManager.m_units.m_buffer[entranceUnit].m_nextUnit;
                            if (++entranceUnitCount > 524288)
                            {
                                CODebugBase<LogChannel>.Error(LogChannel.Core, "Invalid list detected!\n" + Environment.StackTrace);
                                break;
                            }
                        }
                        if (entranceUnit != 0u)
                        {
                            // Once placed, the citizen leaves this building's slot, loses any
                            // walking instance, becomes a visitor at the gate and is removed from
                            // the units of any other building they were visiting.
                            citizenManager.m_units.m_buffer[unit].SetCitizen(i, 0u);
                            ushort citizenInstance = citizenManager.m_citizens.m_buffer[citizen].m_instance;
                            if (citizenInstance != 0)
                            {
                                citizenManager.ReleaseCitizenInstance(citizenInstance);
                            }
                            citizenManager.m_citizens.m_buffer[citizen].CurrentLocation = Citizen.Location.Visit;
                            ushort visitBuilding = citizenManager.m_citizens.m_buffer[citizen].m_visitBuilding;
                            if (visitBuilding != 0 && visitBuilding != buildingID)
                            {
                                citizenManager.m_citizens.m_buffer[citizen].RemoveFromUnits(citizen, buildingManager.m_buildings.m_buffer[visitBuilding].m_citizenUnits, CitizenUnit.Flags.Visit);
                            }
                            citizenManager.m_citizens.m_buffer[citizen].m_visitBuilding = entrance;
                        }
                        else
                        {
                            deadLeft = true;
                        }
                    }
                }
                unit = nextUnit;
                if (++unitCount > 524288)
                {
                    CODebugBase<LogChannel>.Error(LogChannel.Core, "Invalid list detected!\n" + Environment.StackTrace);
                    break;
                }
            }
        }
        // Dead that found no place at the gate wait here, with the death problem, as in any building.
        if (deadLeft)
        {
            this.HandleDead(buildingID, ref buildingData, ref behaviour, citizenCount);
            return;
        }
        // With no dead left behind, including when there were none to move, the death timer and
        // Death problem are cleared.
        buildingData.m_deathProblemTimer = 0;
        buildingData.m_problems = Notification.RemoveProblems(buildingData.m_problems, Notification.Problem.Death);
    }
    /// <summary>
    /// Inside a matching campus area, each bonus in m_bonusEffect is scaled by productionRate and
    /// rounded up, so a bonus of 50 at rate 75 gives (3750 + 99) / 100 = 38. Outside,
    /// finalProductionRate is forced to 0 before the base call.
    /// </summary>
    protected override void ProduceGoods(ushort buildingID, ref Building buildingData, ref Building.Frame frameData, int productionRate, int finalProductionRate, ref Citizen.BehaviourData behaviour, int aliveWorkerCount, int totalWorkerCount, int workPlaceCount, int aliveVisitorCount, int totalVisitorCount, int visitPlaceCount)
    {
        DistrictManager instance = Singleton<DistrictManager>.instance;
        byte area = instance.GetPark(buildingData.m_position);
        if (area != 0)
        {
            if (instance.m_parks.m_buffer[area].IsCampus == false)
            {
                area = 0;
            }
            else if (this.m_campusType == DistrictPark.ParkType.GenericCampus || this.m_campusType != instance.m_parks.m_buffer[area].m_parkType)
            {
                area = 0;
            }
        }
        if (area != 0)
        {
            if ((this.m_bonusEffect & CampusBuildingAI.BonusEffects.Health) != CampusBuildingAI.BonusEffects.None)
            {
                int healthBonus = (this.m_healthBonus * productionRate + 99) / 100;
                Singleton<ImmaterialResourceManager>.instance.AddResource(ImmaterialResourceManager.Resource.HealthCare, healthBonus, buildingData.m_position, this.m_bonusEffectRadius);
            }
            if ((this.m_bonusEffect & CampusBuildingAI.BonusEffects.LandValue) != CampusBuildingAI.BonusEffects.None)
            {
                int landValueBonus = (this.m_landValueBonus * productionRate + 99) / 100;
                Singleton<ImmaterialResourceManager>.instance.AddResource(ImmaterialResourceManager.Resource.LandValue, landValueBonus, buildingData.m_position, this.m_bonusEffectRadius);
            }
            if ((this.m_bonusEffect & CampusBuildingAI.BonusEffects.Tourism) != CampusBuildingAI.BonusEffects.None)
            {
                int tourismBonus = (this.m_tourismBonus * productionRate + 99) / 100;
                Singleton<ImmaterialResourceManager>.instance.AddResource(ImmaterialResourceManager.Resource.Attractiveness, tourismBonus, buildingData.m_position, this.m_bonusEffectRadius);
            }
        }
        else
        {
            finalProductionRate = 0;
        }
        base.ProduceGoods(buildingID, ref buildingData, ref frameData, productionRate, finalProductionRate, ref behaviour, aliveWorkerCount, totalWorkerCount, workPlaceCount, aliveVisitorCount, totalVisitorCount, visitPlaceCount);
    }
    public override void SimulationStep(ushort buildingID, ref Building data)
    {
        // After the base step, a building that is not the venue adds at most one party goer per
        // step while its campus area holds a party.
        base.SimulationStep(buildingID, ref data);
        DistrictManager instance = Singleton<DistrictManager>.instance;
        byte area = this.GetArea(buildingID, ref data);
        // PartyInProgress is read before area is checked, so park 0 is read when the building is
        // outside its campus. The result is only used once area != 0.
        bool inProgress = instance.m_parks.m_buffer[area].PartyInProgress();
        if (area != 0 && inProgress && !IsHostingParty(buildingID, ref data))
        {
            int campusBuildingCount = instance.m_parks.m_buffer[area].m_campusBuildingCount;

            int minGoers = campusBuildingCount;
            int maxGoers = campusBuildingCount * 3;
            // The Randomizer is seeded with the park id, so every building in a park gets the same
            // target each step, from the park's campus building count up to three times that
            // count.
            Randomizer randomizer = new Randomizer((int)area);
            int targetGoers = randomizer.Int32(minGoers, maxGoers);

            // m_goingToParty is the park-wide count of goers already sent, which stops new spawns
            // once the target is met.
            if (instance.m_parks.m_buffer[area].m_goingToParty < targetGoers)
            {
                CreatePartyGoer(buildingID, ref data, area);
            }
        }
    }

    /// <summary>
    /// Spawns a citizen for PlayerEducation with a random gender, starting at this building and
    /// heading to the park's party venue. The park's goer count goes up only when an instance was
    /// really created.
    /// </summary>
    private void CreatePartyGoer(ushort buildingID, ref Building data, byte park)
    {
        CitizenManager instance = Singleton<CitizenManager>.instance;
        Citizen.Gender gender = (Citizen.Gender)Singleton<SimulationManager>.instance.m_randomizer.Int32(2u);
        CitizenInfo groupCitizenInfo = instance.GetGroupCitizenInfo(ref Singleton<SimulationManager>.instance.m_randomizer, ItemClass.Service.PlayerEducation, gender, Citizen.SubCulture.Hippie, Citizen.AgePhase.Adult0);
        ushort citizenInstance;
        if (groupCitizenInfo != null && instance.CreateCitizenInstance(out citizenInstance, ref Singleton<SimulationManager>.instance.m_randomizer, groupCitizenInfo, 0u))
        {
            groupCitizenInfo.m_citizenAI.SetSource(citizenInstance, ref instance.m_instances.m_buffer[citizenInstance], buildingID);
            ushort partyVenue = DistrictManager.instance.m_parks.m_buffer[park].m_partyVenue;
            groupCitizenInfo.m_citizenAI.SetTarget(citizenInstance, ref instance.m_instances.m_buffer[citizenInstance], partyVenue);
            DistrictManager.instance.m_parks.m_buffer[park].m_goingToParty += 1;
        }
    }

    /// <summary>
    /// Spawns a citizen at the given building and sends it to a random campus building in the park.
    /// If the park returns no building, the new instance is released at once. No party counter
    /// changes here.
    /// </summary>
    private void CreatePartyReturner(ushort buildingID, ref Building data, byte campus)
    {
        CitizenManager instance = Singleton<CitizenManager>.instance;
        Citizen.Gender gender = (Citizen.Gender)Singleton<SimulationManager>.instance.m_randomizer.Int32(2u);
        CitizenInfo groupCitizenInfo = instance.GetGroupCitizenInfo(ref Singleton<SimulationManager>.instance.m_randomizer, ItemClass.Service.PlayerEducation, gender, Citizen.SubCulture.Hippie, Citizen.AgePhase.Adult0);
        ushort citizenInstance;
        if (groupCitizenInfo != null && instance.CreateCitizenInstance(out citizenInstance, ref Singleton<SimulationManager>.instance.m_randomizer, groupCitizenInfo, 0u))
        {
            ushort randomCampusBuilding = DistrictManager.instance.m_parks.m_buffer[campus].GetRandomCampusBuilding(campus, citizenInstance);
            if (randomCampusBuilding == 0)
            {
                instance.ReleaseCitizenInstance(citizenInstance);
            }
            else
            {
                groupCitizenInfo.m_citizenAI.SetSource(citizenInstance, ref instance.m_instances.m_buffer[citizenInstance], buildingID);
                groupCitizenInfo.m_citizenAI.SetTarget(citizenInstance, ref instance.m_instances.m_buffer[citizenInstance], randomCampusBuilding);
            }
        }
    }
    /// <summary>
    /// Creates count returners from the given building one by one, and any that find no target are
    /// released inside CreatePartyReturner.
    /// </summary>
    internal void EndParty(byte campusID, ushort buildingID, ref Building data, int count)
    {
        for (int counter = 0; counter < count; counter++)
        {
            this.CreatePartyReturner(buildingID, ref data, campusID);
        }
    }
    /// <summary>
    /// Walks the building's source-instance list and counts the non-animal PlayerEducation
    /// instances, stopping after 65536 links if the list loops.
    /// </summary>
    private int CountPartyGoers(ushort buildingID, ref Building data)
    {
        CitizenManager instance = Singleton<CitizenManager>.instance;
        ushort sourceCitizens = data.m_sourceCitizens;
        int count = 0;
        int loopCount = 0;
        while (sourceCitizens != 0)
        {
            // The next link is read before the current entry is looked at.
            ushort nextSourceInstance = instance.m_instances.m_buffer[sourceCitizens].m_nextSourceInstance;
            CitizenInfo info = instance.m_instances.m_buffer[sourceCitizens].Info;
            if (!info.m_citizenAI.IsAnimal() && info.m_class.m_service == ItemClass.Service.PlayerEducation)
            {
                count++;
            }
            sourceCitizens = nextSourceInstance;
            if (++loopCount > 65536)
            {
                CODebugBase<LogChannel>.Error(LogChannel.Core, "Invalid list detected!\n" + Environment.StackTrace);
                break;
            }
        }
        return count;
    }

    /// <summary>
    /// Only prefabs whose door mask includes HangAround and that sit in a matching campus area get
    /// a target. It is seeded by buildingID, so each building keeps the same value from 0 to 2.
    /// </summary>
    private int TargetPartyGoers(ushort buildingID, ref Building data)
    {
      if ((m_info.m_doorMask & PropInfo.DoorType.HangAround) == PropInfo.DoorType.HangAround)
      {
        byte area = GetArea(buildingID, ref data);
        if (area != 0)
        {
            Randomizer randomizer = new Randomizer(buildingID);
            return randomizer.Int32(3u);
        }
      }
      return 0;
    }

    /// <summary>
    /// Releases every non-animal PlayerEducation instance that started at this building, which
    /// covers the party goers from CreatePartyGoer.
    /// </summary>
    public void ReleasePartyGoers(ushort buildingID, ref Building data)
    {
        CitizenManager instance = Singleton<CitizenManager>.instance;
        ushort sourceCitizens = data.m_sourceCitizens;
        int loopCount = 0;
        while (sourceCitizens != 0)
        {
            // The next link must be read before ReleaseCitizenInstance unlinks the current
            // instance from the list.
            ushort nextSourceInstance = instance.m_instances.m_buffer[sourceCitizens].m_nextSourceInstance;
            CitizenInfo info = instance.m_instances.m_buffer[sourceCitizens].Info;
            if (!info.m_citizenAI.IsAnimal() && info.m_class.m_service == ItemClass.Service.PlayerEducation)
            {
                instance.ReleaseCitizenInstance(sourceCitizens);
            }
            sourceCitizens = nextSourceInstance;
            if (++loopCount > 65536)
            {
                CODebugBase<LogChannel>.Error(LogChannel.Core, "Invalid list detected!\n" + Environment.StackTrace);
                break;
            }
        }
    }
    /// <summary>
    /// Crime follows the consumption routing: in a matching campus with a gate, a building that
    /// fails the base road-access test passes its crime to the gate building. The gate is the
    /// random gate, or the main gate as fallback. Otherwise the base crime handling runs.
    /// </summary>
    protected override void HandleCrime(ushort buildingID, ref Building data, int crimeAccumulation, int citizenCount)
    {
        DistrictManager districtManager = Singleton<DistrictManager>.instance;
        BuildingManager buildingManager = Singleton<BuildingManager>.instance;
        byte area = districtManager.GetPark(data.m_position);
        if (area != 0)
        {
            if (districtManager.m_parks.m_buffer[area].IsCampus == false)
            {
                area = 0;
            }
            else if (m_campusType == DistrictPark.ParkType.GenericCampus || m_campusType != districtManager.m_parks.m_buffer[area].m_parkType)
            {
                area = 0;
            }
        }
        ushort gate = 0;
        if (area != 0)
        {
            gate = districtManager.m_parks.m_buffer[area].m_randomGate;
            if(gate == 0)
            {
                gate = districtManager.m_parks.m_buffer[area].m_mainGate;
            }
        }
        if (gate == 0 || base.FindRoadAccess(buildingID, ref data, data.CalculateSidewalkPosition()))
        {
            base.HandleCrime(buildingID, ref data, crimeAccumulation, citizenCount);
        }
        else
        {
            bool gateDisabled = (buildingManager.m_buildings.m_buffer[gate].m_flags & Building.Flags.Active) == Building.Flags.None;
            bool gateRateReduced = !((buildingManager.m_buildings.m_buffer[gate].m_flags & Building.Flags.RateReduced) == Building.Flags.None);
            if (crimeAccumulation != 0)
            {
                if (Singleton<SimulationManager>.instance.m_isNightTime)
                {
                    // Night raises crime by a quarter: 8 * 5 >> 2 gives 10.
                    crimeAccumulation = crimeAccumulation * 5 >> 2;
                }
                if (data.m_eventIndex != 0)
                {
                    EventManager eventManager = Singleton<EventManager>.instance;
                    EventInfo info = eventManager.m_events.m_buffer[data.m_eventIndex].Info;
                    crimeAccumulation = info.m_eventAI.GetCrimeAccumulation(data.m_eventIndex, ref eventManager.m_events.m_buffer[data.m_eventIndex], crimeAccumulation);
                }
                // Crime is then randomised to 0..n-1, lowered by the Law faculty bonus, and set to
                // 0 until the police service is unlocked.
                crimeAccumulation = Singleton<SimulationManager>.instance.m_randomizer.Int32((uint)crimeAccumulation);
                crimeAccumulation = UniqueFacultyAI.DecreaseByBonus(UniqueFacultyAI.FacultyBonus.Law, crimeAccumulation);
                if (Singleton<UnlockManager>.instance.Unlocked(ItemClass.Service.PoliceDepartment) == false)
                {
                    crimeAccumulation = 0;
                }
            }
            // The building's crime buffer is capped at 100 per citizen.
            data.m_crimeBuffer = (ushort)Mathf.Min(citizenCount * 100, (int)(data.m_crimeBuffer + crimeAccumulation));
            // Transfers follow the garbage rules: limited by the gate's free room under 65535,
            // nothing to an inactive gate, and at most half this tick's crime to a rate-reduced
            // one.
            ushort crimeBuffer = (ushort)Mathf.Min((int)data.m_crimeBuffer, 65535 - buildingManager.m_buildings.m_buffer[gate].m_crimeBuffer);
            if (gateDisabled)
            {
                crimeBuffer = 0;
            }
            else if (gateRateReduced)
            {
                crimeBuffer = (ushort)Mathf.Min((int)crimeBuffer, crimeAccumulation >> 1);
            }
            buildingManager.m_buildings.m_buffer[gate].m_crimeBuffer += crimeBuffer;
            data.m_crimeBuffer -= crimeBuffer;
            Notification.Problem problems = Notification.RemoveProblems(data.m_problems, Notification.Problem.Crime);
            // Problems are measured on what stays behind. With 20 citizens, more than 1200 is
            // minor and more than 1800 is major.
            if (data.m_crimeBuffer > citizenCount * 90)
            {
                problems = Notification.AddProblems(problems, Notification.Problem.Crime | Notification.Problem.MajorProblem);
            }
            else if (data.m_crimeBuffer > citizenCount * 60)
            {
                problems = Notification.AddProblems(problems, Notification.Problem.Crime);
            }
            data.m_problems = problems;
        }
    }

    /// <summary>
    /// Reports hazard only for an active building while helicopter priority is available, with the
    /// fire size fixed at 255. Fires are possible when the prefab has a hazard and the building has
    /// road access, or when disasters are on (random probability or a scenario) and helicopter
    /// priority is available.
    /// </summary>
    public override bool GetFireParameters(ushort buildingID, ref Building buildingData, out int fireHazard, out int fireSize, out int fireTolerance)
    {
        bool helicopterAccess = Singleton<LoadingManager>.instance.SupportsExpansion(ICities.Expansion.NaturalDisasters) && Singleton<UnlockManager>.instance.Unlocked(DistrictPolicies.Policies.HelicopterPriority);
        bool roadAccess = base.FindRoadAccess(buildingID, ref buildingData, buildingData.CalculateSidewalkPosition());
        bool disastersEnabled = Singleton<DisasterManager>.instance.m_randomDisastersProbability != 0 || !string.IsNullOrEmpty(Singleton<SimulationManager>.instance.m_metaData.m_ScenarioAsset);
        fireHazard = ((((buildingData.m_flags & Building.Flags.Active) == Building.Flags.None) || !helicopterAccess) ? 0 : buildingData.m_fireHazard);
        fireSize = 255;
        fireTolerance = m_fireTolerance;
        return (m_fireHazard != 0) && ((disastersEnabled && helicopterAccess) || roadAccess);
    }

    /// <summary>
    /// Collapsed buildings count as connected. Otherwise the sidewalk probe is moved to one corner
    /// for CornerLeft or CornerRight zoning, 4 units per cell of width, and placed centrally
    /// otherwise.
    /// </summary>
    public override void CheckRoadAccess(ushort buildingID, ref Building data)
    {
        bool checkRoadAccessFailed = true;
        if ((data.m_flags & Building.Flags.Collapsed) == Building.Flags.None && RequireRoadAccess())
        {
            Vector3 sidewalkPosition;
            if (this.m_info.m_zoningMode == BuildingInfo.ZoningMode.CornerLeft)
            {
                sidewalkPosition = data.CalculateSidewalkPosition(data.Width * 4f, 4f);
            }
            else if (this.m_info.m_zoningMode == BuildingInfo.ZoningMode.CornerRight)
            {
                sidewalkPosition = data.CalculateSidewalkPosition(-data.Width * 4f, 4f);
            }
            else
            {
                sidewalkPosition = data.CalculateSidewalkPosition(0f, 4f);
            }
            // This calls the override below, which accepts campus paths when the building stands
            // in a campus with a gate.
            if (FindRoadAccess(buildingID, ref data, sidewalkPosition))
            {
                checkRoadAccessFailed = false;
            }
        }
        else
        {
            checkRoadAccessFailed = false;
        }
        Notification.Problem notif = data.m_problems;
        if (checkRoadAccessFailed)
        {
            // Outside any park the building shows RoadNotConnected. Inside any park it shows
            // PathNotConnectedCampus, and each replaces the other.
            if (DistrictManager.instance.GetPark(data.m_position) == 0)
            {
                data.m_problems = Notification.AddProblems(Notification.RemoveProblems(data.m_problems, Notification.Problem.PathNotConnectedCampus), Notification.Problem.RoadNotConnected);
            }
            else
            {
                data.m_problems = Notification.AddProblems(Notification.RemoveProblems(data.m_problems, Notification.Problem.RoadNotConnected), Notification.Problem.PathNotConnectedCampus);
            }
        }
        else
        {
            data.m_problems = Notification.RemoveProblems(data.m_problems, Notification.Problem.RoadNotConnected | Notification.Problem.PathNotConnectedCampus);
        }
        // Notifications refresh only when the problem set really changed.
        if (data.m_problems != notif)
        {
            Singleton<BuildingManager>.instance.UpdateNotifications(buildingID, notif, data.m_problems);
        }
    }

    /// <summary>
    /// The gate comes from any campus park at the building's position, with no type check. With no
    /// gate this is just the base test. It sets RoadAccessFailed when it fails but does not clear
    /// it when it succeeds.
    /// </summary>
    protected override bool FindRoadAccess(ushort buildingID, ref Building data, Vector3 position)
    {
        DistrictManager districtManager = Singleton<DistrictManager>.instance;
        byte park = districtManager.GetPark(data.m_position);
        if (park != 0 && !districtManager.m_parks.m_buffer[park].IsCampus)
        {
            park = 0;
        }
        ushort gate = 0;
        if (park != 0)
        {
            gate = districtManager.m_parks.m_buffer[park].m_randomGate;
            if (gate == 0)
            {
                gate = districtManager.m_parks.m_buffer[park].m_mainGate;
            }
        }
        if (gate == 0)
        {
            return base.FindRoadAccess(buildingID, ref data, position);
        }
        NetManager netManager = Singleton<NetManager>.instance;
        // Prefabs with their own pedestrian paths pass as soon as any of their building nodes has
        // a lane or joins any segment that is not Untouchable. Each node has at most 8 segment
        // slots, and the node chain stops after 32768 links.
        if (m_info.m_hasPedestrianPaths)
        {
            ushort node = data.m_netNode;
            int nodeCount = 0;
            while (node != 0)
            {
                if (netManager.m_nodes.m_buffer[node].m_lane != 0u)
                {
                    return true;
                }
                for (int m = 0; m < 8; m++)
                {
                    ushort segment = netManager.m_nodes.m_buffer[node].GetSegment(m);
                    if (segment != 0 && (netManager.m_segments.m_buffer[segment].m_flags & NetSegment.Flags.Untouchable) == NetSegment.Flags.None)
                    {
                        return true;
                    }
                }
                node = netManager.m_nodes.m_buffer[node].m_nextBuildingNode;
                if (++nodeCount > 32768)
                {
                    CODebugBase<LogChannel>.Error(LogChannel.Core, "Invalid list detected!\n" + Environment.StackTrace);
                    break;
                }
            }
            data.m_flags |= Building.Flags.RoadAccessFailed;
            return false;
        }
        // Otherwise the search uses a 40-unit box around the probe, widened by 64 and mapped onto
        // the 270 x 270 grid of 64-unit cells centred at index 135. For x = 0, (-84 / 64) + 135
        // truncates to 133 and (84 / 64) + 135 to 136, so cells 133..136 are scanned.
        Bounds bounds = new Bounds(position, new Vector3(40f, 40f, 40f));
        int minX = Mathf.Max((int)((bounds.min.x - 64f) / 64f + 135f), 0);
        int minZ = Mathf.Max((int)((bounds.min.z - 64f) / 64f + 135f), 0);
        int maxX = Mathf.Min((int)((bounds.max.x + 64f) / 64f + 135f), 269);
        int maxZ = Mathf.Min((int)((bounds.max.z + 64f) / 64f + 135f), 269);
        for (int j = minZ; j <= maxZ; j++)
        {
            for (int k = minX; k <= maxX; k++)
            {
                ushort segment = netManager.m_segmentGrid[j * 270 + k];
                int segmentCount = 0;
                while (segment != 0)
                {
                    NetInfo info = netManager.m_segments.m_buffer[segment].Info;
                    // Only above-ground road or beautification segments with pedestrian lanes
                    // count, the same rule RenderNetOverlay uses for its arrow.
                    if (info.m_class.m_service == ItemClass.Service.Road || info.m_class.m_service == ItemClass.Service.Beautification)
                    {
                        if (!info.m_netAI.IsUnderground() && info.m_hasPedestrianLanes)
                        {
                            ushort startNode = netManager.m_segments.m_buffer[segment].m_startNode;
                            ushort endNode = netManager.m_segments.m_buffer[segment].m_endNode;
                            Vector3 startPosition = netManager.m_nodes.m_buffer[startNode].m_position;
                            Vector3 endPosition = netManager.m_nodes.m_buffer[endNode].m_position;
                            float startDistance = Mathf.Max(Mathf.Max(bounds.min.x - 64f - startPosition.x, bounds.min.z - 64f - startPosition.z), Mathf.Max(startPosition.x - bounds.max.x - 64f, startPosition.z - bounds.max.z - 64f));
                            float endDistance = Mathf.Max(Mathf.Max(bounds.min.x - 64f - endPosition.x, bounds.min.z - 64f - endPosition.z), Mathf.Max(endPosition.x - bounds.max.x - 64f, endPosition.z - bounds.max.z - 64f));
                            // An endpoint within the widened box is required first, a cheap filter
                            // ahead of the exact bounds and lane tests.
                            if (startDistance < 0f || endDistance < 0f)
                            {
                                if (netManager.m_segments.m_buffer[segment].m_bounds.Intersects(bounds))
                                {
                                    Vector3 vector;
                                    int laneIndex;
                                    float lanePos;
                                    Vector3 vector2;
                                    int laneIndex2;
                                    float lanePos2;
                                    if (netManager.m_segments.m_buffer[segment].GetClosestLanePosition(position, NetInfo.LaneType.Pedestrian, VehicleInfo.VehicleType.None, VehicleInfo.VehicleType.None, false, out vector, out laneIndex, out lanePos, out vector2, out laneIndex2, out lanePos2))
                                    {
                                        float sqrDistance = Vector3.SqrMagnitude(position - vector);
                                        // The closest pedestrian lane point must lie within 20
                                        // units, since 400 is 20 squared.
                                        if (sqrDistance < 400f)
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    segment = netManager.m_segments.m_buffer[segment].m_nextGridSegment;
                    if (++segmentCount >= 36864)
                    {
                        CODebugBase<LogChannel>.Error(LogChannel.Core, "Invalid list detected!\n" + Environment.StackTrace);
                        break;
                    }
                }
            }
        }
        data.m_flags |= Building.Flags.RoadAccessFailed;
        return false;
    }
    /// <summary>
    /// Always true, so CheckRoadAccess always probes and RenderBuildOverlay always considers the
    /// arrow.
    /// </summary>
    public override bool RequireRoadAccess()
    {
        return true;
    }

    public override void PlayAudio(AudioManager.ListenerInfo listenerInfo, ushort buildingID, ref Building data)
    {
        base.PlayAudio(listenerInfo, buildingID, ref data);
        // Party and graduation clips play only for an active building that is neither collapsed
        // nor burning, and both can play in the same call.
        if ((data.m_flags & Building.Flags.Active) != Building.Flags.None && (data.m_flags & Building.Flags.Collapsed) == Building.Flags.None)
        {
            if (data.m_fireIntensity == 0)
            {
                if (IsHostingGraduation(buildingID, ref data))
                {
                    // Range grows with footprint: width 4 and length 4 give 50 + min(64, 100) =
                    // 114, never more than 150.
                    float maxDistance = 50f + Mathf.Min((data.Width + data.Length) * 8f, 100f);
                    AudioInfo selected = Singleton<DistrictManager>.instance.m_properties.m_graduationClip;
                    if (selected != null)
                    {
                        PlayAudio(listenerInfo, buildingID, ref data, 1f, selected, maxDistance);
                    }
                }
                if (IsHostingParty(buildingID, ref data))
                {
                    float maxDistance = 50f + Mathf.Min((data.Width + data.Length) * 8f, 100f);
                    AudioInfo selected = Singleton<DistrictManager>.instance.m_properties.m_togaPartyClip;
                    if (selected != null)
                    {
                        PlayAudio(listenerInfo, buildingID, ref data, 1f, selected, maxDistance);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Student lines are added only when studentCount is not 0. The academic chance is added only
    /// when m_bonusEffect is exactly Academics and the building's park has the same type, without
    /// the IsCampus check. The chance is base plus addend plus bonus, rounded: 10 + 2.4 + 3.3 shows
    /// as "16%".
    /// </summary>
    public override string GetLocalizedStats(ushort buildingID, ref Building data)
    {
        string result = string.Empty;
        int count;
        int studentCount;
        int outsideStudents;
        this.GetStudentCount(buildingID, ref data, out count, out studentCount, out outsideStudents);
        if (studentCount != 0)
        {
            result = LocaleFormatter.FormatGeneric("AIINFO_STUDENTS", new object[]
            {
                count,
                studentCount
            }) + Environment.NewLine;
            string key = "AIINFO_UNIVERSITY_STUDENTCOUNT";
            result += LocaleFormatter.FormatGeneric(key, new object[]
            {
                outsideStudents
            });
        }
        if (this.m_bonusEffect == CampusBuildingAI.BonusEffects.Academics)
        {
            BuildingManager instance = Singleton<BuildingManager>.instance;
            DistrictManager districtManager = Singleton<DistrictManager>.instance;
            byte park = districtManager.GetPark(data.m_position);
            if (park != 0 && districtManager.m_parks.m_buffer[park].m_parkType == this.m_campusType)
            {
                int academicWorkBaseChance = Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_academicWorkBaseChance;
                float addend;
                float bonus;
                districtManager.m_parks.m_buffer[park].CalculateAcademicWorkChance(out addend, out bonus);
                string chanceText = Mathf.RoundToInt((float)academicWorkBaseChance + addend + bonus) + "%";
                result = result + Environment.NewLine + LocaleFormatter.FormatGeneric("AIINFO_ACADEMICWORKSCHANCE", new object[]
                {
                    chanceText
                });
            }
        }
        return result;
    }
}
