using System;
using System.Collections.Generic;
using ColossalFramework;
using ColossalFramework.Math;
using ColossalFramework.Threading;
using UnityEngine;

/// <summary>
/// Instances live in the district manager's park buffer and are addressed by a byte park ID. That
/// ID is not stored in the struct; methods that need it take it as parkID or park and use it for
/// messages, effects, GetPark comparisons and the entry-0 check.
/// </summary>
public struct DistrictPark
{
    /// <summary>
    /// Evaluates to 1/(5+1), about 0.1667. The away-game loop in CampusSimulationStep plays game i
    /// once year progress passes (i+1)/6, so the five games fall after 1/6, 2/6, 3/6, 4/6 and 5/6
    /// of the year, and none is played in the last sixth.
    /// </summary>
    private const float AWAY_GAMES_FREQUENCY = 1.0f / (AWAY_GAMES_COUNT + 1);
    /// <summary>
    /// Seven names in the same order as the Team enum. m_varsityIdentityIndex indexes this array
    /// and is cast to Team to pick the team's ad event policy, so reordering either list changes
    /// which ad bit goes with which name.
    /// </summary>
    public static string[] VARSITY_IDENTITIES =
    {
        "Alligators",
        "Broncos",
        "Buccaneers",
        "Chirpers",
        "Eagles",
        "Lions",
        "Spartans"
    };

    /// <summary>
    /// The byte values matter: None is 0 and the 13 typed values follow in order, which is what
    /// PARK_TYPE_COUNT counts. Tables are indexed by the raw value (m_parkAreaUpkeepCost by type,
    /// m_parkLevelInfo by type*6+level), so inserting or reordering members shifts every lookup.
    /// The three groups decide which step SimulationStep runs and what IsParkType, IsIndustryType
    /// and IsCampusType return.
    /// </summary>
    public enum ParkType : byte
    {
        None = 0,

        // Public Parks
        Generic,
        AmusementPark,
        Zoo,
        NatureReserve,

        // Economy Parks
        Industry,
        Farming,
        Forestry,
        Ore,
        Oil,

        // Academic Parks
        GenericCampus,
        TradeSchool,
        LiberalArts,
        University,
    }

    /// <summary>
    /// Six values from None to Level5, which is why the park level table uses type*6+level.
    /// Example: Zoo (3) at Level2 (2) reads m_parkLevelInfo[3*6+2] = m_parkLevelInfo[20]. Checks
    /// such as m_parkLevel &lt; Level5 rely on this numeric order.
    /// </summary>
    public enum ParkLevel : byte
    {
        None = 0,

        Level1,
        Level2,
        Level3,
        Level4,
        Level5,
    }
    /// <summary>
    /// Years are named relative to the running one: Current is the year in progress and Last is the
    /// year most recently sealed by the ledger's AdvanceYear, which is what the year-end code reads
    /// trophies from. Count is 10, the number of named year slots.
    /// </summary>
    public enum AcademicYear :  int
    {
        Current = 0,
        Last,
        TwoAgo,
        ThreeAgo,
        FourAgo,
        FiveAgo,
        SixAgo,
        SevenAgo,
        EightAgo,
        NineAgo,


        Count,
    }

    /// <summary>
    /// Bit values stored in m_flags. Created, CustomName and Invalid describe the area record; the
    /// upper bits are runtime modes: NightMode and SpecialMode are set and cleared by
    /// ParkSimulationStep, Preferred is consumed there once, TogaParty is set by StartTogaParty and
    /// cleared by EndTogaParty, and Graduation is set in CampusSimulationStep and cleared at year
    /// end. All is -1, every bit set.
    /// </summary>
    [Flags]
    public enum Flags
    {
        None = 0,

        Created = 1 << 0,  // Created park
        CustomName = 1 << 2,  // Renamed park with custom name
        Invalid = 1 << 3,  // Deleted park

        Preferred = 1 << 8,  // Marked as preferred
        NightMode = 1 << 9,  // Night visitor mode
        SpecialMode = 1 << 10, // Special events mode
        TogaParty = 1 << 11, // When the toga party is in effect
        Graduation = 1 << 12, // When graduation is in effect

        All = -1,
    }

    /// <summary>
    /// Identifies a (varsity) sport
    /// </summary>
    [Flags]
    public enum Sports
    {
        /// <summary>
        /// Bit flags so that m_sports can hold any set of sports at once. SportIndex holds the same
        /// sports as dense values 0..4 for loops and dictionary keys, and the two converters below
        /// translate a single sport between the forms.
        /// </summary>
        None = 0,
        Baseball = 1 << 0,
        Basketball = 1 << 1,
        Football = 1 << 2,
        Swimming = 1 << 3,
        TrackAndField = 1 << 4,
    }

    /// <summary>
    /// Stores the sports as consecutive integers
    /// </summary>
    public enum SportIndex
    {
        /// <summary>
        /// None is -1 so that Baseball starts at 0 and Count comes out as 5, the bound used by
        /// every per-sport loop over arenas, ledger data, prizes and colors.
        /// </summary>
        None = -1,
        Baseball,
        Basketball,
        Football,
        Swimming,
        TrackAndField,
        Count,
    };

    /// <summary>
    /// Transforms a sport to its corresponding sport index
    /// </summary>
    /// <param name="sport"></param>
    /// <returns>The sport's index</returns>
    public static SportIndex SportsToSportsIndex(Sports sport)
    {
        // Only single-bit values map to an index. A combination such as Baseball|Football, or
        // None, falls to the default and returns SportIndex.None, so callers pass one sport at a
        // time, as CalculateVarsityAttractiveness does with its list.
        switch (sport)
        {
            case Sports.Baseball:
                return SportIndex.Baseball;
            case Sports.Basketball:
                return SportIndex.Basketball;
            case Sports.Football:
                return SportIndex.Football;
            case Sports.Swimming:
                return SportIndex.Swimming;
            case Sports.TrackAndField:
                return SportIndex.TrackAndField;
            default:
                return SportIndex.None;
        }
    }

    /// <summary>
    /// Transforms a sport index to its corresponding sport
    /// </summary>
    /// <param name="sport"></param>
    /// <returns>The sport</returns>
    public static Sports SportIndexToSports(SportIndex sportIndex)
    {
        // Inverse of SportsToSportsIndex. None, Count or any value outside 0..4 returns
        // Sports.None.
        switch (sportIndex)
        {
            case SportIndex.Baseball:
                return Sports.Baseball;
            case SportIndex.Basketball:
                return Sports.Basketball;
            case SportIndex.Football:
                return Sports.Football;
            case SportIndex.Swimming:
                return Sports.Swimming;
            case SportIndex.TrackAndField:
                return Sports.TrackAndField;
            default:
                return Sports.None;
        }
    }

    /// <summary>
    /// Varsity sports team names and color parameters
    /// </summary>
    public enum Team : int
    {
        /// <summary>
        /// The values 0..6 are the indexes into VARSITY_IDENTITIES and the values kept in
        /// m_varsityIdentityIndex; ResetVarsity and SetVarsityIdentity cast that index to Team to
        /// find the team's ad policy.
        /// </summary>
        Team01 = 0,     // Alligators
        Team02 = 1,     // Broncos
        Team03 = 2,     // Buccaneers
        Team04 = 3,     // Chirpers
        Team05 = 4,     // Eagles
        Team06 = 5,     // Lions
        Team07 = 6,     // Spartans
    };

    /// <summary>
    /// Transforms a team to its corresponding ad event policy
    /// </summary>
    /// <param name="team"></param>
    /// <returns>The team's ad policy</returns>
    public static DistrictPolicies.Event TeamToEventPolicy(Team team)
    {
        // Each team owns one ad bit in m_eventPolicies. A value outside 0..6 returns Event.None,
        // so OR-ing the result adds no bit and masking it with &= ~ removes none.
        switch (team)
        {
            case Team.Team01:
                return DistrictPolicies.Event.Team01Ad;
            case Team.Team02:
                return DistrictPolicies.Event.Team02Ad;
            case Team.Team03:
                return DistrictPolicies.Event.Team03Ad;
            case Team.Team04:
                return DistrictPolicies.Event.Team04Ad;
            case Team.Team05:
                return DistrictPolicies.Event.Team05Ad;
            case Team.Team06:
                return DistrictPolicies.Event.Team06Ad;
            case Team.Team07:
                return DistrictPolicies.Event.Team07Ad;
            default:
                return DistrictPolicies.Event.None;
        }
    }

    /// <summary>
    /// Identifies which party StartTogaParty writes into the ledger together with its start-time
    /// seed.
    /// </summary>
    public enum TogaParty : int
    {
        First = 0,
        Second = 1,
    };

    /// <summary>
    /// Number of ParkType values other than None: four public parks, five economy areas and four
    /// campus types.
    /// </summary>
    public const int PARK_TYPE_COUNT = 13;
    /// <summary>
    /// Multiplier applied to the entertainment level-up requirement in ParkSimulationStep; a table
    /// requirement of 500 becomes 1500.
    /// </summary>
    public const int HACKED_PARK_ENTERTAINMENTBOOST_FACTOR = 3;

    /// <summary>
    /// Number of away games per academic year and the required length of m_awayMatchesDone.
    /// </summary>
    public const int AWAY_GAMES_COUNT = 5;
    public const int MAX_CHEERLEADING_BONUS = 25;

    /// <summary>
    /// Maps a varsity identity index to a citizen age phase: 0..6 map one to one onto Young0
    /// through Adult3, and any other index, negative ones included, falls back to Adult3.
    /// </summary>
    public static Citizen.AgePhase VarsityIdentityToAgePhaseID(int index)
    {
        switch (index)
        {
            case 0: return Citizen.AgePhase.Young0;
            case 1: return Citizen.AgePhase.Young1;
            case 2: return Citizen.AgePhase.Young2;
            case 3: return Citizen.AgePhase.Adult0;
            case 4: return Citizen.AgePhase.Adult1;
            case 5: return Citizen.AgePhase.Adult2;
            case 6: return Citizen.AgePhase.Adult3;
            default: return Citizen.AgePhase.Adult3;
        }
    }

    /// <summary>
    /// Rebuilds the shared m_campusBuildings list with every PlayerEducation service building whose
    /// AI is a CampusBuildingAI and whose GetArea answer equals campus; buildings with other AIs
    /// are skipped. The same list object is cleared and refilled on each call, so a list returned
    /// earlier changes under the caller at the next call and must be copied if it has to be kept.
    /// </summary>
    public FastList<ushort> GetCampusBuildings(byte campus)
    {
        if (m_campusBuildings == null)
        {
            m_campusBuildings = new FastList<ushort>();
        }
        else
        {
            m_campusBuildings.Clear();
        }

        FastList<ushort> buildings = Singleton<BuildingManager>.instance.GetServiceBuildings(ItemClass.Service.PlayerEducation);

        for (int i = 0; i < buildings.m_size; i++)
        {
            CampusBuildingAI ai = Singleton<BuildingManager>.instance.m_buildings.m_buffer[buildings[i]].Info.m_buildingAI as CampusBuildingAI;

            if (ai != null && ai.GetArea(buildings[i], ref Singleton<BuildingManager>.instance.m_buildings.m_buffer[buildings[i]]) == campus)
            {
                m_campusBuildings.Add(buildings[i]);
            }
        }

        return m_campusBuildings;
    }

    /// <summary>
    /// Chooses a random campus building from a park
    /// </summary>
    /// <param name="campus">Id of the campus area</param>
    /// <param name="seed">Id of the park</param>
    public ushort GetRandomCampusBuilding(byte campus, ushort seed)
    {
        // Picks from the filtered list built by GetCampusBuildings, whose order follows the
        // manager's service building list.
        FastList<ushort> campusBuildings = GetCampusBuildings(campus);

        // Choose building
        Randomizer randomizer = new Randomizer(seed);
        // A fresh Randomizer seeded from seed is made on each call, so the same seed and the same
        // building list always give the same index, one below m_size.
        int buildingIndex = randomizer.Int32((uint)campusBuildings.m_size);
        return campusBuildings[buildingIndex];
    }

    /// <summary>
    /// Controls whether the specified policy is set in this district
    /// </summary>
    /// <param name="policy"></param>
    /// <returns></returns>
    public bool IsPolicySet(DistrictPolicies.Policies policy)
    {
        // A policy value carries its group and its bit: bits 5 and up select
        // DistrictPolicies.Types, and 1 << policy uses only the low five bits because C# masks an
        // int shift count to 0..31. Example: a value of 70 gives group 70>>5 = 2 and bit 1<<6.
        // Only the Park group is stored in this struct, so any other group returns false.
        switch ((DistrictPolicies.Types)((int)policy >> 5))
        {
            case DistrictPolicies.Types.Park:
                return (m_parkPolicies & (DistrictPolicies.Park)(1 << (int)policy)) != 0;
        }

        return false;
    }

    /// <summary>
    /// Sets a policy in this district
    /// </summary>
    /// <param name="policy"></param>
    public void SetPolicy(DistrictPolicies.Policies policy)
    {
        // Decodes the policy the same way as IsPolicySet. The bit is written only when it changes
        // from clear to set, so setting a policy twice changes nothing and triggers no second
        // refresh; groups other than Park are ignored.
        switch ((DistrictPolicies.Types)((int)policy >> 5))
        {
            case DistrictPolicies.Types.Park:
                DistrictPolicies.Park parkPolicy = (DistrictPolicies.Park)(1 << (int)policy);
                if ((m_parkPolicies & parkPolicy) == 0)
                {
                    m_parkPolicies |= parkPolicy;
                    // ParkAdvertisement changes the manager's hidden park policy list and the two
                    // sports-ad policies change the hidden campus list, so only the list that
                    // depends on the changed bit is refreshed.
                    if (parkPolicy == DistrictPolicies.Park.ParkAdvertisement)
                    {
                        Singleton<DistrictManager>.instance.RefreshHiddenParkPolicies();
                    }
                    if (parkPolicy == DistrictPolicies.Park.VarsitySportsAds || parkPolicy == DistrictPolicies.Park.SponsorshipDeal)
                    {
                        Singleton<DistrictManager>.instance.RefreshHiddenCampusPolicies();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Unsets a policy in this district
    /// </summary>
    /// <param name="policy"></param>
    public void UnsetPolicy(DistrictPolicies.Policies policy)
    {
        // Mirror of SetPolicy: the Park bit is cleared only if it was set, and the same two hidden
        // lists are refreshed for the same policies; other groups are ignored.
        switch ((DistrictPolicies.Types)((int)policy >> 5))
        {
            case DistrictPolicies.Types.Park:
                DistrictPolicies.Park parkPolicy = (DistrictPolicies.Park)(1 << (int)policy);
                if ((m_parkPolicies & parkPolicy) != 0)
                {
                    m_parkPolicies &= ~parkPolicy;
                    if (parkPolicy == DistrictPolicies.Park.ParkAdvertisement)
                    {
                        Singleton<DistrictManager>.instance.RefreshHiddenParkPolicies();
                    }
                    if (parkPolicy == DistrictPolicies.Park.VarsitySportsAds || parkPolicy == DistrictPolicies.Park.SponsorshipDeal)
                    {
                        Singleton<DistrictManager>.instance.RefreshHiddenCampusPolicies();
                    }
                }
                break;
        }
    }


    /// <summary>
    /// Gets the campus type the park is currently
    /// </summary>
    /// <returns></returns>
    public ItemClass.SubService CampusTypeToSubservice()
    {
        // Gives the campus subservice under which campus costs and rewards are booked with the
        // economy. GenericCampus and every non-campus type return SubService.None.
        switch (m_parkType)
        {
            case ParkType.TradeSchool:
                return ItemClass.SubService.PlayerEducationTradeSchool;

            case ParkType.LiberalArts:
                return ItemClass.SubService.PlayerEducationLiberalArts;

            case ParkType.University:
                return ItemClass.SubService.PlayerEducationUniversity;

            default:
                return ItemClass.SubService.None;
        }
    }

    /// <summary>
    /// Simulates the attactiveness of the varsity department
    /// </summary>
    /// <returns>Campus attractiveness</returns>
    public int GetCampusAttractiveness()
    {
        // Adds the varsity part, which GetVarsityAttractiveness caps, to the buildings part, which
        // has no cap; both are already raised by UniversalEducation. GetNextCampusLevel and the
        // ledger's year record read this total.
        int varsityAttractivenessBonus = GetVarsityAttractiveness();
        int buildingsAttractivenessBonus = GetBuildingsAttractiveness();

        return varsityAttractivenessBonus + buildingsAttractivenessBonus;
    }

    /// <summary>
    /// Get the attractiveness of all the campus' buildings
    /// </summary>
    /// <returns>Building attraction bonus for the park</returns>
    public int GetBuildingsAttractiveness()
    {
        // Starts from the attractiveness accumulated by ActivateCampusBuilding and
        // DeactivateCampusBuilding. With UniversalEducation, (x*120+99)/100 raises it by 20%
        // rounding up: 50 gives (6000+99)/100 = 60 and 51 gives (6120+99)/100 = 62.
        int buildingsAttractivenessBonus = (int)Mathf.Max((float)m_campusBuildingAttractiveness, 0f);
        if ((m_parkPolicies & DistrictPolicies.Park.UniversalEducation) != 0)
            buildingsAttractivenessBonus = (buildingsAttractivenessBonus * 120 + 99) / 100;
        return buildingsAttractivenessBonus;
    }

    /// <summary>
    /// Gets the attractiveness of the university sports department
    /// </summary>
    /// <returns>Varsity sports attraction bonus for the park</returns>
    public int GetVarsityAttractiveness()
    {
        // The static and dynamic modifiers are summed and floored at 0, since the dynamic one can
        // be negative. The UniversalEducation boost is applied before the cap, so the campus
        // properties cap is the final ceiling: a sum of 90 becomes 108 and a cap of 100 then gives
        // 100.
        int totalAttractivenessBonus = Mathf.Max(m_staticVarsityAttractivenessModifier + m_dynamicVarsityAttractivenessModifier, 0);
        if ((m_parkPolicies & DistrictPolicies.Park.UniversalEducation) != 0)
            totalAttractivenessBonus = (totalAttractivenessBonus * 120 + 99) / 100;

        // Get the cap of other attractiveness
        int maxVarsityAttractivenessBonus =
                    Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_maxVarsityAttractivenessBonus;

        // Apply the cap
        totalAttractivenessBonus = Mathf.Min(totalAttractivenessBonus, maxVarsityAttractivenessBonus);
        return totalAttractivenessBonus;
    }

    /// <summary>
    /// Alters the static (recalculated) varsity attractiveness
    /// </summary>
    /// <param name="attractiveness">The amount added (or subbed, if negative value) to the bonus</param>
    public void ModifyStaticAttractiveness(int attractiveness)
    {
        // Floored at zero, so a removal that hits the floor is not undone exactly: 5 plus -8 gives
        // 0, and a later +8 gives 8 rather than 5. ActivateArena and DeactivateArena feed
        // cheerleading bonus changes in here.
        m_staticVarsityAttractivenessModifier = Math.Max(m_staticVarsityAttractivenessModifier + attractiveness, 0);
    }

    /// <summary>
    /// Alters the dynamic (year based) varsity attractiveness
    /// </summary>
    /// <param name="attractiveness">The amount added (or subbed, if negative value) to the bonus</param>
    public void ModifyDynamicAttractiveness(int attractiveness)
    {
        // Not floored, so it may go negative; GetVarsityAttractiveness floors the sum instead.
        // OnAcademicYearEnded sets it to 0 and then adds the trophy bonus, so it holds only the
        // current year's changes.
        m_dynamicVarsityAttractivenessModifier += attractiveness;
    }

    /// <summary>
    /// Gets information on the park maintenance
    /// </summary>
    /// <param name="deteriorationRate">Percentual rate of deterioration between 0 to 100</param>
    /// <param name="upkeepCost">The upkeep cost in game time</param>
    public void CalculateUpkeep(out int deteriorationRate, out int upkeepCost)
    {
        // Both outputs are derived from sizeInCells through curves in the park properties; when
        // the manager has no properties the generic defaults below are used instead.
        DistrictManager instance = Singleton<DistrictManager>.instance;

        // Get the actual size in grid cells
        float sizeInCells = this.sizeInCells;

        if (instance.m_properties != null)
        {
            // The deterioration rate is read from the size curve and rounded; ParkSimulationStep
            // subtracts (rate*7+8)/16 from the condition on every step.
            deteriorationRate = Mathf.RoundToInt(instance.m_properties.m_parkProperties.m_parkAreaDeteriorationRate.Evaluate(sizeInCells));
            // Upkeep is size times the per-cell cost from this park type's curve times 6.25,
            // rounded. Example: 20 cells with a curve value of 3 gives 20*3*6.25 = 375. The curve
            // array is indexed by the raw ParkType value.
            upkeepCost = Mathf.RoundToInt(sizeInCells * instance.m_properties.m_parkProperties.m_parkAreaUpkeepCost[(int)m_parkType].Evaluate(sizeInCells) * 6.25f);
        }
        else
        {
            //Default to generic park values
            deteriorationRate = 75;
            // The default equals a per-cell curve value of 3 times 6.25: 20 cells cost 375 with a
            // deterioration rate of 75.
            upkeepCost = Mathf.RoundToInt(sizeInCells * 18.75f);
        }
    }

    /// <summary>
    /// Size of the park area in grid cells
    /// </summary>
    public float sizeInCells
    {
        // Converts m_totalAlpha to grid cells by a fixed factor: a total of 1000 gives about 22.59
        // cells. Every size-based curve, the upkeep and the maintenance maximum read this value.
        get { return (float)m_totalAlpha * 0.022588236f; }
    }

    /// <summary>
    /// Residents and tourists that visited the park during the last week
    /// </summary>
    public int currentWeeklyVisitors
    {
        // Built from the final counts, which change only in the roll-over window, so the value
        // holds steady between windows.
        get { return m_finalResidentCount + m_finalTouristCount; }
    }

    /// <summary>
    /// Simulates a step for the area depending on its kind
    /// </summary>
    public void SimulationStep(byte parkID)
    {
        // Each kind of area gets its own step, and every typed area runs CheckPolicies afterwards
        // so that policy effects flagged during the step can post a message; type None runs only
        // the base step. Temp counts added before this call are consumed here, while counts added
        // later wait for the next step.
        switch (m_parkType)
        {
            case ParkType.None:
                BaseSimulationStep(parkID);
                break;
            case ParkType.Generic:
            case ParkType.AmusementPark:
            case ParkType.Zoo:
            case ParkType.NatureReserve:
                ParkSimulationStep(parkID);
                CheckPolicies(parkID);
                break;
            case ParkType.Industry:
            case ParkType.Farming:
            case ParkType.Forestry:
            case ParkType.Ore:
            case ParkType.Oil:
                IndustrySimulationStep(parkID);
                CheckPolicies(parkID);
                break;
            case ParkType.GenericCampus:
            case ParkType.TradeSchool:
            case ParkType.LiberalArts:
            case ParkType.University:
                CampusSimulationStep(parkID);
                CheckPolicies(parkID);
                break;
        }
    }

    /// <summary>
    /// Posts a message about the policies that had an effect during this step
    /// </summary>
    private void CheckPolicies(byte parkID)
    {
        // The message throttle lives on the district manager, so it is shared by all areas rather
        // than kept per park.
        SimulationManager simulationManager = Singleton<SimulationManager>.instance;
        DistrictManager districtManager = Singleton<DistrictManager>.instance;

        // A policy counts only if it is both set and was flagged in m_parkPoliciesEffect during
        // this step. The effect mask is cleared at once, whatever happens to the message, so the
        // next step starts with no flags.
        DistrictPolicies.Park effectivePolicies = m_parkPolicies & m_parkPoliciesEffect;
        m_parkPoliciesEffect = DistrictPolicies.Park.None;

        // No message is posted for an area nobody visits, works in or studies at; the sum is
        // computed as long because the student count is a uint.
        if (effectivePolicies != DistrictPolicies.Park.None
            && m_finalResidentCount + m_finalTouristCount + m_finalWorkerCount + (long)m_studentCount != 0)
        {
            // Scans the low 18 Park bits in order, so a lower bit gets the first chance at the
            // message; policies on higher bits never post here.
            for (int i = 0; i < 18; i++)
            {
                DistrictPolicies.Park policy = (DistrictPolicies.Park)(1 << i);
                if ((effectivePolicies & policy) != DistrictPolicies.Park.None)
                {
                    uint currentFrame = simulationManager.m_currentFrameIndex;
                    // Once a message is posted the shared next-message frame moves 5000 to 10000
                    // frames ahead, so the remaining bits in this loop, and other areas calling
                    // this method before that frame, skip their messages.
                    if (districtManager.m_nextPolicyMessageFrame1 <= currentFrame)
                    {
                        districtManager.m_nextPolicyMessageFrame1 = currentFrame + simulationManager.m_randomizer.UInt32(5000u, 10000u);
                        Singleton<MessageManager>.instance.TryCreateParkMessage("CHIRP_POLICY", policy.ToString(), parkID);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Simulate a step for the area that holds the totals of all parks
    /// </summary>
    private void BaseSimulationStep(byte parkID)
    {
        // The base step computes no entertainment, upkeep or level; it only finalizes the
        // capacities, visitor counts and resource data that other areas add into entry 0.
        SimulationManager simulationManager = Singleton<SimulationManager>.instance;

        // Capacities roll over on every step, not only in the window; park steps add into the temp
        // fields of entry 0 during their own steps.
        m_finalVisitorCapacity = m_tempVisitorCapacity;
        m_finalMainCapacity = m_tempMainCapacity;
        m_tempVisitorCapacity = 0;
        m_tempMainCapacity = 0;

        // The total is the value saved at the last roll-over plus this period's temp counts, so it
        // grows across periods. Example: last 1000 with 30 residents and 20 tourists gives 1050,
        // and at the roll-over the saved value becomes 1050.
        m_totalVisitorCount = m_lastVisitorCount + m_tempResidentCount + m_tempTouristCount;

        // Masking with 0xFFF keeps the position in a 4096-frame cycle; the test is true for frames
        // 3840..4095, the last 256 of each cycle. Every step that lands in that window copies the
        // counts and zeroes the temp values.
        if ((simulationManager.m_currentFrameIndex & 0xFFF) >= 0xF00)
        {
            m_finalResidentCount = m_tempResidentCount;
            m_finalTouristCount = m_tempTouristCount;

            m_tempResidentCount = 0;
            m_tempTouristCount = 0;

            m_lastVisitorCount = m_totalVisitorCount;

            // All thirteen resource records get Update before any Reset, so each record is
            // processed before it is cleared; this entry's records receive the Add calls that
            // industry steps make into entry 0 in the same window.
            m_grainData.Update();
            m_logsData.Update();
            m_oreData.Update();
            m_oilData.Update();
            m_animalProductsData.Update();
            m_floursData.Update();
            m_paperData.Update();
            m_planedTimberData.Update();
            m_petroleumData.Update();
            m_plasticsData.Update();
            m_glassData.Update();
            m_metalsData.Update();
            m_luxuryProductsData.Update();

            m_grainData.Reset();
            m_logsData.Reset();
            m_oreData.Reset();
            m_oilData.Reset();
            m_animalProductsData.Reset();
            m_floursData.Reset();
            m_paperData.Reset();
            m_planedTimberData.Reset();
            m_petroleumData.Reset();
            m_plasticsData.Reset();
            m_glassData.Reset();
            m_metalsData.Reset();
            m_luxuryProductsData.Reset();
        }
    }

    /// <summary>
    /// Calculates the expenses with losses due to the Stadium Shortage policy
    /// </summary>
    /// <param name="upkeep">Generic upkeep data</param>
    /// <param name="coaching">Staff wages</param>
    /// <param name="cheerleading">Cheerleading department wages</param>
    /// <param name="total">Total losses</param>
    public void CalculateVarsityExpenses(out ulong upkeep, out int coaching, out int cheerleading, out int policies, out ulong total)
    {
        // The upkeep cost in game time
        upkeep = FetchArenasUpkeep();

        // Calculate coaching staff costs
        coaching = CalculateCoachingStaffCost() / 100;

        // Calculate cheerleading cost
        int activeArenasCount = GetActiveArenasCount();
        // The cheerleading budget counts once per active arena: a budget of 50 with 3 active
        // arenas gives 150.
        cheerleading = m_cheerleadingBudget * activeArenasCount;

        // Calculate policy costs
        policies = 0;
        DistrictPolicies.Park p = m_parkPolicies;
        // Free merchandise costs 180 and sports ads 200 per active arena: with 2 arenas and both
        // policies set the total is 760.
        if ((p & DistrictPolicies.Park.FreeFanMerchandise) != 0)
        {
            policies += 180 * activeArenasCount;
        }
        if ((p & DistrictPolicies.Park.VarsitySportsAds) != 0)
        {
            policies += 200 * activeArenasCount;
        }

        // The upkeep comes from FetchArenasUpkeep and the coaching figure is
        // CalculateCoachingStaffCost()/100, so 2 coaches give 200000/100 = 2000. Nothing is
        // charged here; CampusSimulationStep charges these items on its own scales.
        total = upkeep + (ulong)coaching + (ulong)cheerleading + (ulong)policies;
    }

    /// <summary>
    /// Simulate a step for the park area for both parks and industries
    /// </summary>
    private void ParkSimulationStep(byte parkID)
    {
        // Runs in order: add entertainment from props, trees and decorations, finalize it with the
        // size curve and the attractiveness cap, roll temp values to final, apply deterioration
        // and night modes, then for real areas (parkID not 0) charge costs, spread entertainment
        // and attractiveness, try a level-up and add capacities into entry 0.
        SimulationManager simulationManager = Singleton<SimulationManager>.instance;
        DistrictManager districtManager = Singleton<DistrictManager>.instance;

        int entertainmentFactor;
        int attractivenessFactor;
        int visitorCapacityFactor;
        // Factors come from the level table for this park's own type and level, with the
        // entertainment factor tripled; without properties all three are 100.
        GetEffectFactors(m_parkType, out entertainmentFactor, out attractivenessFactor, out visitorCapacityFactor);

        // Each source is clamped and then scaled by the factor as a percentage with +50 rounding.
        // Example: 40 props give 80, and factor 100 gives (8000+50)/100 = 80; 100 props clamp to
        // 150. The decoration lines divide by 10000 because their counts are multiplied by 5 or
        // 10: 1000 decorations give 5000, and factor 300 gives (1500000+5000)/10000 = 150.
        AddEntertainment((Mathf.Clamp((int)m_propCount * 2, 0, 150) * entertainmentFactor + 0x32) / 0x64, 0f);
        AddEntertainment((Mathf.Clamp((int)m_treeCount, 0, 60) * entertainmentFactor + 0x32) / 0x64, 0f);
        AddEntertainment((Mathf.Clamp((int)m_decorationCount * 5, 0, 15000) * entertainmentFactor + 5000) / 10000, 0f);
        AddEntertainment((Mathf.Clamp((int)m_decorationCount2 * 10, 0, 10000) * entertainmentFactor + 5000) / 10000, 0f);
        // Only the second decoration count adds attractiveness, clamped to 300 before the factor
        // is applied.
        AddAttractiveness((Mathf.Clamp((int)m_decorationCount2, 0, 300) * attractivenessFactor + 0x32) / 0x64);

        if (districtManager.m_properties != null)
        {
            float sizeInCells = this.sizeInCells;
            // The final entertainment is the temp sum times the size-curve value, rounded to a
            // ushort; the final attractiveness is the temp sum capped by the level's maximum for
            // index type*6+level.
            m_finalEntertainmentAccumulation = (ushort)Mathf.RoundToInt(districtManager.m_properties.m_parkProperties.m_parkAreaEntertainmentFactor.Evaluate(sizeInCells) * m_tempEntertainmentAccumulation);
            m_finalAttractivenessAccumulation = (ushort)Mathf.Min((int)m_tempAttractivenessAccumulation, districtManager.m_properties.m_parkProperties.m_parkLevelInfo[((byte)m_parkType) * 6 + (byte)m_parkLevel].m_maxAttractiveness);
        }
        else
        {
            // Without properties the temp sums pass through unchanged.
            m_finalEntertainmentAccumulation = m_tempEntertainmentAccumulation;
            m_finalAttractivenessAccumulation = m_tempAttractivenessAccumulation;
        }

        // Gate count and capacities roll over every step, independent of the window, and the temp
        // fields are zeroed for buildings to add into again.
        m_finalGateCount = m_tempGateCount;
        m_finalVisitorCapacity = m_tempVisitorCapacity;
        m_finalMainCapacity = m_tempMainCapacity;
        m_tempEntertainmentAccumulation = 0;
        m_tempAttractivenessAccumulation = 0;
        m_tempGateCount = 0;
        m_tempVisitorCapacity = 0;
        m_tempMainCapacity = 0;

        // Same running total as in BaseSimulationStep: the value saved at the last roll-over plus
        // this period's temp counts.
        m_totalVisitorCount = m_lastVisitorCount + m_tempResidentCount + m_tempTouristCount;

        if ((simulationManager.m_currentFrameIndex & 0xFFF) >= 0xF00)
        {
            m_finalResidentCount = m_tempResidentCount;
            m_finalTouristCount = m_tempTouristCount;
            m_finalTicketIncome = m_tempTicketIncome;

            m_tempResidentCount = 0;
            m_tempTouristCount = 0;
            m_tempTicketIncome = 0;

            m_lastVisitorCount = m_totalVisitorCount;

            // In the window each real area adds its final counts into entry 0's temp counts,
            // clamped to 65535 because the fields are ushort; entry 0 itself is skipped so it
            // never adds into itself.
            if (parkID != 0)
            {
                int finalVisitors = districtManager.m_parks.m_buffer[0].m_tempResidentCount + m_finalResidentCount;
                int finalTourists = districtManager.m_parks.m_buffer[0].m_tempTouristCount + m_finalTouristCount;
                districtManager.m_parks.m_buffer[0].m_tempResidentCount = (ushort)Mathf.Min(0xFFFF, finalVisitors);
                districtManager.m_parks.m_buffer[0].m_tempTouristCount = (ushort)Mathf.Min(0xFFFF, finalTourists);
            }
        }

        // Calculate drop rate of the maintenance status on this simulation step
        int deteriorationRate;
        int upkeepCost;
        // The upkeep cost is also charged further down, and the deterioration rate sets how much
        // condition is lost on this step.
        CalculateUpkeep(out deteriorationRate, out upkeepCost);

        int current;
        int max;
        GetMaintenanceLevel(out current, out max);
        // The loss per step is (rate*7+8)/16, rate times 7/16 rounded: a rate of 75 gives
        // (525+8)/16 = 33. GetMaintenanceLevel has already capped current at the maximum, and
        // SetMaintenanceLevel floors the result at 0.
        current -= (deteriorationRate * 7 + 8) / 0x10;

        SetMaintenanceLevel(current);

        if (simulationManager.m_isNightTime)
        {
            if ((m_flags & Flags.NightMode) == Flags.None)
            {
                // m_dayNightCount counts nights: it rises once when NightMode is first set in a
                // night, and stops at 7.
                if (m_dayNightCount < 7)
                {
                    m_dayNightCount++;
                }
                m_flags |= Flags.NightMode;
            }
            // The fireworks policies take precedence: FireworksBan turns SpecialMode off,
            // FireworksBoost turns it on every night and resets the count, and otherwise
            // SpecialMode starts once 7 nights are counted, after which the count restarts so the
            // next such night comes 7 nights later.
            if ((m_parkPolicies & DistrictPolicies.Park.FireworksBan) != DistrictPolicies.Park.None)
            {
                m_parkPoliciesEffect |= DistrictPolicies.Park.FireworksBan;
                m_flags &= ~Flags.SpecialMode;
            }
            else if ((m_parkPolicies & DistrictPolicies.Park.FireworksBoost) != DistrictPolicies.Park.None)
            {
                m_parkPoliciesEffect |= DistrictPolicies.Park.FireworksBoost;
                m_dayNightCount = 0;
                m_flags |= Flags.SpecialMode;
            }
            else if ((m_flags & Flags.SpecialMode) == Flags.None && m_dayNightCount >= 7)
            {
                m_dayNightCount = 0;
                m_flags |= Flags.SpecialMode;
            }
        }
        else
        {
            // Daytime clears both modes, so the first night step afterwards is seen as a new
            // night.
            m_flags &= ~(Flags.NightMode | Flags.SpecialMode);
        }

        // Money and city effects are handled only for real areas; entry 0 takes only the earlier
        // roll-over steps.
        if (parkID != 0)
        {
            // Spend some money to make the park look good
            if ((m_flags & Flags.Preferred) != Flags.None)
            {
                // The Preferred flag costs 625 once and is cleared, so it is charged again only if
                // set again.
                Singleton<EconomyManager>.instance.FetchResource(EconomyManager.Resource.PolicyCost, 625, ItemClass.Service.Beautification, ItemClass.SubService.BeautificationParks, ItemClass.Level.None);
                m_flags &= ~(Flags.Preferred);
            }
            if ((m_parkPolicies & DistrictPolicies.Park.ParkAdvertisement) != DistrictPolicies.Park.None)
            {
                // ParkAdvertisement costs 1250 on every step while it is set.
                Singleton<EconomyManager>.instance.FetchResource(EconomyManager.Resource.PolicyCost, 1250, ItemClass.Service.Beautification, ItemClass.SubService.BeautificationParks, ItemClass.Level.None);
            }
            if ((m_parkPolicies & DistrictPolicies.Park.NightTours) != DistrictPolicies.Park.None)
            {
                // Alternate the price of night tours to average it out
                if ((simulationManager.m_currentFrameIndex & 0x100) != 0)
                {
                    // 313 and 312 alternate with bit 0x100 of the frame index, averaging 312.5 per
                    // step.
                    Singleton<EconomyManager>.instance.FetchResource(EconomyManager.Resource.PolicyCost, 313, ItemClass.Service.Beautification, ItemClass.SubService.BeautificationParks, ItemClass.Level.None);
                }
                else
                {
                    Singleton<EconomyManager>.instance.FetchResource(EconomyManager.Resource.PolicyCost, 312, ItemClass.Service.Beautification, ItemClass.SubService.BeautificationParks, ItemClass.Level.None);
                }
            }
            // The upkeep from CalculateUpkeep is charged as maintenance; a zero cost skips the
            // call.
            if (upkeepCost != 0)
            {
                Singleton<EconomyManager>.instance.FetchResource(EconomyManager.Resource.Maintenance, upkeepCost, ItemClass.Service.Beautification, ItemClass.SubService.BeautificationParks, ItemClass.Level.None);
            }


            if (m_finalEntertainmentAccumulation > 0)
            {
                int entertainment = (int)m_finalEntertainmentAccumulation;
                float radius = this.GetEntertainmentRadius();
                if (max > 0)
                {
                    // The ratio is the condition as a percentage of the maximum, scaled by 111 and
                    // rounded up, then capped at 100, so the full ratio is reached near 90%
                    // condition: 2700 of 3000 gives (299700+2999)/3000 = 100.
                    int maintenanceRatio = Mathf.Min(100, (current * 0x6f + max - 1) / max);
                    // Good condition adds up to 15% entertainment, rounded up, and up to 21%
                    // radius: entertainment 200 at ratio 100 gains (300000+9999)/10000 = 30 to
                    // become 230, and a radius of 100 becomes 121.
                    entertainment += ((entertainment * maintenanceRatio * 15) + 9999) / 10000;
                    radius += radius * maintenanceRatio * 0.0021f;
                }
                // The area figure is round(radius squared times a fixed factor) times
                // entertainment: a radius of 121 gives 14641 times the factor, about 7.80, rounded
                // to 8, and 8*230 = 1840.
                int areaEntertainment = Mathf.RoundToInt(radius * radius * 0.00053263217f) * entertainment;
                if (areaEntertainment != 0)
                {
                    // Both figures are scaled by m_areaFactor as a percentage; when the area
                    // figure is 0 this whole block is skipped and the factor keeps its value.
                    areaEntertainment = ((areaEntertainment * (int)m_areaFactor) + 0x32) / 0x64;
                    entertainment = (entertainment * (int)m_areaFactor + 50) / 100;
                    int actualEntertainment = Singleton<ImmaterialResourceManager>.instance.AddParkResource(ImmaterialResourceManager.Resource.Entertainment, entertainment, parkID, radius);
                    // Values below 100 count as 100, so the division below never uses zero or a
                    // very small divisor.
                    if (actualEntertainment < 100)
                    {
                        actualEntertainment = 100;
                    }
                    // The new factor is the scaled area figure as a percentage of what the
                    // resource manager accepted, rounded and clamped to 1..255. Example: 1840
                    // against 920 accepted gives (184000+460)/920 = 200. A factor of 0 cannot stay
                    // at 0 since the clamp lifts it to 1.
                    m_areaFactor = (byte)Mathf.Clamp((areaEntertainment * 100 + (actualEntertainment >> 1)) / actualEntertainment, 1, 0xff);
                }
            }
            // Attractiveness is held in hundredths and rounded: 149 gives 1 and 150 gives 2; zero
            // adds nothing.
            int attractiveness = ((int)m_finalAttractivenessAccumulation + 50) / 100;
            if (attractiveness != 0)
            {
                Singleton<ImmaterialResourceManager>.instance.AddResource(ImmaterialResourceManager.Resource.Attractiveness, attractiveness);
            }
            if (m_parkLevel < ParkLevel.Level5 && districtManager.m_properties != null)
            {
                // Below Level5, a level-up needs both the cumulative visitor total and the final
                // entertainment to meet the current level's requirements, with the entertainment
                // requirement tripled by HACKED_PARK_ENTERTAINMENTBOOST_FACTOR.
                int visitorRequirement = districtManager.m_properties.m_parkProperties.m_parkLevelInfo[((byte)m_parkType) * 6 + (byte)m_parkLevel].m_visitorLevelupRequirement;
                int entertainmentRequirement = districtManager.m_properties.m_parkProperties.m_parkLevelInfo[((byte)m_parkType) * 6 + (byte)m_parkLevel].m_entertainmentLevelupRequirement;
                entertainmentRequirement = entertainmentRequirement * HACKED_PARK_ENTERTAINMENTBOOST_FACTOR;
                if ((m_totalVisitorCount >= visitorRequirement) && (m_finalEntertainmentAccumulation >= entertainmentRequirement))
                {
                    LevelUp(parkID);
                }
            }
            // Capacities are added into entry 0 on every step, clamped to 65535, where the base
            // step finalizes them.
            int visitorCapacity = districtManager.m_parks.m_buffer[0].m_tempVisitorCapacity + (int)m_finalVisitorCapacity;
            int mainCapacity = districtManager.m_parks.m_buffer[0].m_tempMainCapacity + (int)m_finalMainCapacity;
            districtManager.m_parks.m_buffer[0].m_tempVisitorCapacity = (ushort)Mathf.Min(0xFFFF, visitorCapacity);
            districtManager.m_parks.m_buffer[0].m_tempMainCapacity = (ushort)Mathf.Min(0xFFFF, mainCapacity);
        }
    }

    /// <summary>
    /// Rolls temp counters, then, for specialised campuses only, recounts students, collects
    /// tuition, advances the academic-year state, charges staff, coaches, cheerleading and
    /// policies, adds exchange-student attractiveness, ends old toga parties and tracks a balance
    /// that feeds only the achievement check.
    /// </summary>
    private void CampusSimulationStep(byte parkID)
    {
        SimulationManager simulationManager = Singleton<SimulationManager>.instance;
        DistrictManager districtManager = Singleton<DistrictManager>.instance;

        // Temp counters roll over as in the park step; temp entertainment and attractiveness are
        // simply zeroed. Students and capacity are recounted from zero below, so entry 0 and
        // GenericCampus areas keep 0.
        m_finalGateCount = m_tempGateCount;
        m_finalVisitorCapacity = m_tempVisitorCapacity;
        m_finalMainCapacity = m_tempMainCapacity;
        m_tempEntertainmentAccumulation = 0;
        m_tempAttractivenessAccumulation = 0;
        m_tempGateCount = 0;
        m_tempVisitorCapacity = 0;
        m_tempMainCapacity = 0;
        m_studentCount = 0;
        m_studentCapacity = 0;

        // Only specialised campus areas are simulated
        if (parkID != 0 && m_parkType != ParkType.GenericCampus)
        {
            var bm = Singleton<BuildingManager>.instance;
            // Buildings are matched by GetPark on their position, unlike GetCampusBuildings, which
            // asks the building AI for its area.
            FastList<ushort> parkBuildings = bm.GetServiceBuildings(ItemClass.Service.PlayerEducation);

            for (int i = 0; i < parkBuildings.m_size; ++i)
            {
                ushort buildingID = parkBuildings.m_buffer[i];

                byte parkCompare = Singleton<DistrictManager>.instance.GetPark(bm.m_buildings.m_buffer[buildingID].m_position);

                // If the building is not part of this campus, go on
                if (parkCompare != parkID)
                    continue;

                int count = 0, capacity = 0;
                int global = 0;

                CampusBuildingAI campusAI = Singleton<BuildingManager>.instance.m_buildings.m_buffer[parkBuildings[i]].Info.m_buildingAI as CampusBuildingAI;
                UniqueFacultyAI uniqueFacultyAI = Singleton<BuildingManager>.instance.m_buildings.m_buffer[parkBuildings[i]].Info.m_buildingAI as UniqueFacultyAI;

                // A building whose AI is neither a CampusBuildingAI nor a UniqueFacultyAI leaves
                // count and capacity at 0 and adds nothing.
                if (campusAI != null)
                {
                    campusAI.GetStudentCount(parkBuildings[i],
                    ref Singleton<BuildingManager>.instance.m_buildings.m_buffer[parkBuildings[i]],
                    out count, out capacity, out global);
                }

                if (uniqueFacultyAI != null)
                {
                    uniqueFacultyAI.GetStudentCount(parkBuildings[i],
                    ref Singleton<BuildingManager>.instance.m_buildings.m_buffer[parkBuildings[i]],
                    out count, out capacity, out global);
                }

                // Count students of this building
                m_studentCount += (uint)count;
                // Students and capacity accumulate as uint across every matching building.
                m_studentCapacity += (uint)capacity;
            }

            int balance = 0;

            // Get this week's ticket incomes
            if (bm.m_buildings.m_buffer[m_mainGate].m_productionRate > 0
                && (bm.m_buildings.m_buffer[m_mainGate].m_flags & Building.Flags.Collapsed) == Building.Flags.None
                && ((uint)(m_parkPolicies & DistrictPolicies.Park.UniversalEducation) == 0))
            {
                // Tuition is collected only when the main gate produces, is not collapsed and
                // UniversalEducation is off. Income is students times the tuition per student for
                // the current level; the campus level table is indexed by level only, not by type.
                m_finalTicketIncome = (m_studentCount
                * Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusLevelInfo[(byte)m_parkLevel].m_tuitionMoneyPerStudent);

                // Cash in the ticket incomes
                int cityIncome = (int)(m_finalTicketIncome / 16) * 100;
                // The city receives (income/16)*100 with integer division: 3200 gives 20000 and
                // 3215 also gives 20000, since the remainder is dropped.
                Singleton<EconomyManager>.instance.AddResource(EconomyManager.Resource.PublicIncome,
                    cityIncome,
                    bm.m_buildings.m_buffer[m_mainGate].Info.m_class);
            }
            else
            {
                // Without tuition the income is 0, so the balance below starts at 0.
                m_finalTicketIncome = 0;
            }

            // Add income to our dedicated ledger
            balance += (int)m_finalTicketIncome;

            // Simulate the academic year of the park
            if (m_mainGate != 0)
            {
                // Progress comes from the academic-year event of the main gate and is 0 when no
                // year is running.
                float yearProgress = GetAcademicYearProgress();
                // When progress falls, a new year has begun, so the previous value is set to the
                // current one and the delta becomes 0: 0.9 followed by 0.05 gives a delta of 0
                // rather than -0.85.
                if (m_previousYearProgress > yearProgress)
                {
                    // In case the year changed, restart the db
                    m_previousYearProgress = yearProgress;
                }

                float progressDelta = yearProgress - m_previousYearProgress;
                m_previousYearProgress = yearProgress;

                // Simulate effect of academic staff on university's economy
                m_academicStaffCount = (byte)Mathf.Clamp((int)m_academicStaffCount,
                    Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_academicStaffCountMin,
                    Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_academicStaffCountMax);

                // The staff count is first clamped to the allowed range, so the ratio lies in
                // 0..1: with a range of 2..12 and 7 staff the ratio is 0.5.
                float ratio = (m_academicStaffCount - Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_academicStaffCountMin)
                    / (float)(Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_academicStaffCountMax - Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_academicStaffCountMin);

                // The accumulation grows by the year fraction passed times the staff ratio and is
                // clamped to 0..1: half a year at ratio 0.5 adds 0.25. CalculateAcademicWorkChance
                // reads it and year end resets it.
                m_academicStaffAccumulation += progressDelta * ratio;
                m_academicStaffAccumulation = Mathf.Clamp(m_academicStaffAccumulation, 0f, 1f);

                // Wages are 100 times the rounded curve value, divided by 0.16 and then by 100: a
                // curve value of 8 gives 800, about 5000, then 50, charged as maintenance under
                // this campus subservice.
                int staffWagesWeekly = (int)(CalculateAcademicStaffWages() / 0.16f) / 100;
                Singleton<EconomyManager>.instance.FetchResource(EconomyManager.Resource.Maintenance,
                    staffWagesWeekly,
                    ItemClass.Service.PlayerEducation,
                    this.CampusTypeToSubservice(),
                    ItemClass.Level.None);

                balance -= staffWagesWeekly;

                // Simulate the progress made on varsity sports arena
                if (m_awayMatchesDone == null || m_awayMatchesDone.Length != AWAY_GAMES_COUNT)
                {
                    // The array is rebuilt when missing or of the wrong length, so clearing it at
                    // year end restarts all away games.
                    m_awayMatchesDone = new bool[AWAY_GAMES_COUNT];
                }

                for (int i = 0; i < AWAY_GAMES_COUNT; i++)
                {
                    // Each game plays at most once per array, when progress strictly exceeds
                    // (i+1)/6; if progress jumps past several marks in one step, several games
                    // play in that step.
                    if (!m_awayMatchesDone[i] && (yearProgress > AWAY_GAMES_FREQUENCY * (i + 1)))
                    {
                        // Compete in an away game
                        SimulateVarsityAwayGame(parkID);
                        m_awayMatchesDone[i] = true;
                    }
                }

                // Graduation is set from 95% of the year and stays set until OnAcademicYearEnded
                // clears it.
                if (yearProgress >= 0.95f)
                {
                    m_flags |= Flags.Graduation;
                }
            }

            // Calculate the coaches wages
            if (m_coachCount != 0)
            {
                // Coaching cost is 100000 per coach, divided by 0.16 and then by 100: one coach
                // costs 6250 per step.
                int coachWagesWeekly = (int)(CalculateCoachingStaffCost() / 0.16f) / 100;
                Singleton<EconomyManager>.instance.FetchResource(EconomyManager.Resource.Maintenance,
                    coachWagesWeekly,
                    ItemClass.Service.PlayerEducation,
                    this.CampusTypeToSubservice(),
                    ItemClass.Level.None);

                balance -= coachWagesWeekly;
            }

            // The active arena count scales the cheerleading, sports-ad and merchandise charges
            // below.
            int activeVarsityArenasCount = GetActiveArenasCount();

            // Calculate the cheerleading department budget
            if (m_cheerleadingBudget != 0)
            {
                // The budget counts once per active arena and is divided by 0.16, then truncated:
                // 50 with 2 arenas gives 625.
                int cheerleadingBudget = (int)(m_cheerleadingBudget * activeVarsityArenasCount / 0.16f);
                Singleton<EconomyManager>.instance.FetchResource(EconomyManager.Resource.Maintenance,
                    cheerleadingBudget,
                    ItemClass.Service.PlayerEducation,
                    this.CampusTypeToSubservice(),
                    ItemClass.Level.None);

                balance -= cheerleadingBudget;
            }

            // Activate and charge the campus policies
            if (((m_parkPolicies & DistrictPolicies.Park.UniversalEducation) != 0))
            {
                // UniversalEducation costs nothing here; its flag lets CheckPolicies post a
                // message, and its tuition effect was applied above.
                m_parkPoliciesEffect |= DistrictPolicies.Park.UniversalEducation;
            }

            if (((m_parkPolicies & DistrictPolicies.Park.StudentHealthcare) != 0))
            {
                m_parkPoliciesEffect |= DistrictPolicies.Park.StudentHealthcare;

                // Healthcare costs 3125 per 100 students: 1000 students cost 31250.
                int cost = (int)(m_studentCount * 3125u) / 100;
                Singleton<EconomyManager>.instance.FetchResource(EconomyManager.Resource.PolicyCost, cost,
                    ItemClass.Service.PlayerEducation, this.CampusTypeToSubservice(), ItemClass.Level.None);

                balance -= cost;
            }

            if (((m_parkPolicies & DistrictPolicies.Park.FreeLunch) != 0))
            {
                m_parkPoliciesEffect |= DistrictPolicies.Park.FreeLunch;

                // Free lunch costs 625 per 100 students: 1000 students cost 6250.
                int cost = (int)(m_studentCount * 625u) / 100;
                Singleton<EconomyManager>.instance.FetchResource(EconomyManager.Resource.PolicyCost, cost,
                    ItemClass.Service.PlayerEducation, this.CampusTypeToSubservice(), ItemClass.Level.None);

                balance -= cost;
            }

            if (((m_parkPolicies & DistrictPolicies.Park.VarsitySportsAds) != 0))
            {
                m_parkPoliciesEffect |= DistrictPolicies.Park.VarsitySportsAds;

                // Scale this year's sports policy costs
                int upkeep = 0;
                // Sports ads cost 2000*10/16 = 1250 per active arena; with no active arena the
                // charge is 0 but the effect is still flagged.
                int cost = 2000 * 10 / 16;
                upkeep = cost * activeVarsityArenasCount;
                Singleton<EconomyManager>.instance.FetchResource(EconomyManager.Resource.PolicyCost, upkeep,
                    ItemClass.Service.PlayerEducation, this.CampusTypeToSubservice(), ItemClass.Level.None);

                balance -= upkeep;
            }

            if (((m_parkPolicies & DistrictPolicies.Park.FreeFanMerchandise) != 0))
            {
                m_parkPoliciesEffect |= DistrictPolicies.Park.FreeFanMerchandise;

                // Scale this year's sports policy costs
                int upkeep = 0;
                // Free merchandise costs 1800*10/16 = 1125 per active arena, with the same
                // zero-arena behaviour.
                int cost = 1800 * 10 / 16;
                upkeep = cost * activeVarsityArenasCount;
                Singleton<EconomyManager>.instance.FetchResource(EconomyManager.Resource.PolicyCost, upkeep,
                    ItemClass.Service.PlayerEducation, this.CampusTypeToSubservice(), ItemClass.Level.None);

                balance -= upkeep;
            }

            // Change campus attactiveness to match exchange student policy, per frame
            if (CanAddExchangeStudentAttractiveness())
            {
                // The base value comes from the campus level table and is raised by 50% while a
                // toga party runs.
                int attr = CalculateExchangeStudentAttractiveness();

                if (attr != 0)
                {
                    // The division happens first, so small values truncate: 7 gives 1*10 = 10 and
                    // 3 gives 0, which then still adds 1 below because (0+99)/100 = 0.99 rounds to
                    // 1.
                    attr = (attr / 4) * 10;
                    float rate = Singleton<ImmaterialResourceManager>.instance.CheckActualTourismResource();
                    // The added attractiveness is that percentage of the current tourism resource,
                    // with +99 before dividing: tourism 200 with 10 gives (2000+99)/100 = 20.99,
                    // rounded to 21.
                    rate = (rate * attr + 99f) / 100f;
                    Singleton<ImmaterialResourceManager>.instance.AddResource(ImmaterialResourceManager.Resource.Attractiveness, Mathf.RoundToInt(rate));
                }
            }

            // Stop the party after some days
            long partySeed = m_ledger.ReadCurrentTogaPartySeed();
            // The seed is the game time in ticks written by StartTogaParty; 0 means no party is
            // recorded.
            if (partySeed != 0)
            {
                DateTime t = new DateTime(partySeed);
                // The party ends once more than 20 whole game days have passed since its start.
                if ((Singleton<SimulationManager>.instance.m_currentGameTime - t).Days > 20)
                {
                    EndTogaParty(parkID);
                }
            }

            // Unique guides
            if (m_mainGate != 0)
            {
                // Activate guide for end of year summary, only if there is any academic worrk at all
                if (m_ledger.ReadYearData(AcademicYear.Last).m_reputationLevel != 0)
                {
                    // The year-report guide is activated only when last year's record holds a
                    // nonzero reputation level.
                    GuideController guideController = Singleton<GuideManager>.instance.m_properties;
                    if (guideController != null)
                    {
                        Singleton<DistrictManager>.instance.m_academicYearReportClosed.Activate(guideController.m_academicYearReportClosed, m_mainGate);
                    }
                }
            }

            // Check if the player has achieved the "For-Profit Education" achievement
            if (balance >= 0 && m_studentCount >= 5000
                && Singleton<SimulationManager>.instance.m_metaData.m_disableAchievements != SimulationMetaData.MetaBool.True)
            {
                // The achievement needs a non-negative balance for this step (tuition at least
                // equal to the charges) and at least 5000 students. The unlock is dispatched
                // through ThreadHelper.dispatcher and checks achieved first, so later steps do not
                // unlock it again.
                ThreadHelper.dispatcher.Dispatch(delegate
                {
                    if (!ColossalFramework.PlatformServices.PlatformService.achievements["ForForProfitEducation"].achieved)
                    {
                        ColossalFramework.PlatformServices.PlatformService.achievements["ForForProfitEducation"].Unlock();
                    }
                });
            }
        }
    }

    /// <summary>
    /// Calculates the percentage of the academic year that has passed
    /// </summary>
    /// <returns>Time of the year as a percentage</returns>
    public float GetAcademicYearProgress()
    {
        // Get the event linked to the main campus
        BuildingManager bm = Singleton<BuildingManager>.instance;
        // The event index is read from the main gate building; with m_mainGate at 0 it is read
        // from building 0.
        ushort eventIndex = bm.m_buildings.m_buffer[m_mainGate].m_eventIndex;
        // Between two years (none made yet, or the last one ended) no year runs.
        if ((Singleton<EventManager>.instance.m_events.m_buffer[eventIndex].m_flags & (EventData.Flags.Created | EventData.Flags.Completed)) != EventData.Flags.Created)
        {
            // Returns 0 unless the event is Created and not Completed.
            return 0f;
        }

        // Get the year
        AcademicYearAI eventAI = (AcademicYearAI)Singleton<EventManager>.instance.m_events.m_buffer[eventIndex].Info.m_eventAI;
        // The cast requires the event's AI to be an AcademicYearAI; any other AI type throws an
        // InvalidCastException.
        float yearProgress = eventAI.GetYearProgress(eventIndex, ref Singleton<EventManager>.instance.m_events.m_buffer[eventIndex]);

        return yearProgress;
    }

    /// <summary>
    /// True while the Graduation flag set near the end of the year is still on.
    /// </summary>
    public bool GraduationInProgress()
    {
        return (uint)(m_flags & Flags.Graduation) != 0;
    }

    private void EndGraduationCeremony()
    {
        m_flags &= ~(Flags.Graduation);
    }

    /// <summary>
    /// Resets the whole campus area development
    /// </summary>
    public void ResetCampus(byte park)
    {
        // Clears the academic state, replaces the ledger (losing year records and any toga party
        // seed) and clears every park policy and effect flag before resetting the varsity
        // department.
        m_academicStaffCount = 0;
        m_academicStaffAccumulation = 0f;
        m_campusBuildingAttractiveness = 0;
        m_academicWorksData = new AcademicWorksData();
        m_ledger = new DistrictYearReportLedger();

        m_parkPolicies = 0;
        m_parkPoliciesEffect = 0;

        ResetVarsity(park);
    }

    /// <summary>
    /// Resets the varsity sports department of the campus
    /// </summary>
    public void ResetVarsity(byte park)
    {
        // Shared for whole center
        m_sports = Sports.None;
        // m_winProbability should not need to be reset
        m_lifetimeTrophies = 0;
        // The varsity ticket price goes back to 3000, the value GetTicketPrice scales by the
        // level's default price.
        m_ticketPrice = 3000;
        m_cheerleadingBudget = 0;

        // Coaching staff
        m_coachCount = 0;
        // The hire-time array is dropped together with the coach count; GetWinProbability indexes
        // it for each of m_coachCount coaches, so hiring a coach needs an array at least that
        // long.
        m_coachHireTimes = null;

        // Varsity attractiveness
        m_dynamicVarsityAttractivenessModifier = 0;
        m_staticVarsityAttractivenessModifier = 0;

        // Set varsity sports policies
        m_hadCheerleadingBudget = false;

        // Set sports games simulation
        m_awayMatchesDone = null;

        // Set varsity identity
        m_eventPolicies &= ~(TeamToEventPolicy((Team)m_varsityIdentityIndex));

        // The old team's ad bit was removed above, so after the new bit is set only one team ad
        // remains.
        Randomizer randomizer = Singleton<SimulationManager>.instance.m_randomizer;
        // The new identity is drawn from the shared simulation randomizer, so the draw also
        // advances that randomizer's sequence.
        int id = randomizer.Int32(0, VARSITY_IDENTITIES.Length - 1);
        m_varsityIdentityIndex = id;

        // The ad bit follows the same index as the identity through TeamToEventPolicy.
        m_eventPolicies |= TeamToEventPolicy((Team)id);

        // Set varsity colors
        SetVarsityColor(park, new Color32(242, 199, 1, 255));
    }

    /// <summary>
    /// Starts a Toga Party event
    /// </summary>
    public void StartTogaParty(byte park, TogaParty party)
    {
        // Set up ledger
        long seed = Singleton<SimulationManager>.instance.m_currentGameTime.Ticks;

        // The seed is written first because FindPartyBuilding reads it back from the ledger; in
        // the other order the venue would be drawn with the previous party's seed.
        m_ledger.WriteCurrentTogaParty(party, seed);

        // Select venue
        m_partyVenue = FindPartyBuilding(park);

        // We're done
        m_flags |= Flags.TogaParty;
    }

    public bool PartyInProgress()
    {
        return (uint)(m_flags & Flags.TogaParty) != 0;
    }

    private void EndTogaParty(byte parkID)
    {
        // Clearing the flag also ends the 50% exchange-student boost in
        // CalculateExchangeStudentAttractiveness.
        m_flags &= ~(Flags.TogaParty);

        // Calculate income at past event venue
        BuildingManager bm = Singleton<BuildingManager>.instance;
        // A venue of 0 or one whose AI is not a CampusBuildingAI gets no EndParty call.
        CampusBuildingAI ai = bm.m_buildings.m_buffer[m_partyVenue].Info.m_buildingAI as CampusBuildingAI;
        if (ai != null)
        {
            // EndParty receives the arrival count before the counters are zeroed below.
            ai.EndParty(parkID, m_partyVenue, ref bm.m_buildings.m_buffer[m_partyVenue], m_arrivedAtParty);
        }

        m_partyVenue = 0;
        m_arrivedAtParty = 0;
        m_goingToParty = 0;
    }

    private ushort FindPartyBuilding(byte park)
    {
        BuildingManager bm = Singleton<BuildingManager>.instance;
        DistrictManager dm = Singleton<DistrictManager>.instance;
        ushort candidate = 0;
        uint candidatesCount = 0;

        // The randomizer is seeded from the party seed, so the same party and the same building
        // list always choose the same venue.
        long seed = m_ledger.ReadCurrentTogaPartySeed();
        Randomizer randomizer = new Randomizer(seed);

        FastList<ushort> buildingList = bm.GetServiceBuildings(ItemClass.Service.PlayerEducation);
        for (int i = 0; i < buildingList.m_size; ++i)
        {
            ushort buildingID = buildingList.m_buffer[i];
            if (park != dm.GetPark(bm.m_buildings.m_buffer[buildingID].m_position))
            {
                continue;
            }
            BuildingInfo info = bm.m_buildings.m_buffer[buildingID].Info;
            // A candidate lies in this park, has the HangAround door type, is Active and has a
            // CampusBuildingAI.
            if (info != null
                && (info.m_doorMask & PropInfo.DoorType.HangAround) == PropInfo.DoorType.HangAround
                && (bm.m_buildings.m_buffer[buildingID].m_flags & Building.Flags.Active) != 0)
            {
                CampusBuildingAI campusBuildingAI = info.m_buildingAI as CampusBuildingAI;
                if (campusBuildingAI != null)
                {
                    // Reservoir sampling: the k-th candidate, counted from 0, replaces the choice
                    // with probability 1/(k+1), so each candidate ends equally likely; with 3
                    // candidates the odds are 1, 1/2 and 1/3 in turn. With no candidate the result
                    // is 0.
                    if (randomizer.Int32(candidatesCount + 1) == candidatesCount)
                    {
                        candidate = buildingID;
                    }

                    candidatesCount++;
                }
            }
        }

        return candidate;
    }


    /// <summary>
    /// Calculates the estimated time of the next party
    /// </summary>
    public float GetNextTogaPartyTime()
    {
        // Get event manager
        BuildingManager bm = Singleton<BuildingManager>.instance;
        ushort eventNum = bm.m_buildings.m_buffer[m_mainGate].m_eventIndex;

        EventData eventData = Singleton<EventManager>.instance.m_events.m_buffer[eventNum];

        // The first start time is used unless it is exactly 0, in which case the second one is
        // returned.
        return eventData.m_togaPartyStartTime1 != 0.0f ? eventData.m_togaPartyStartTime1 : eventData.m_togaPartyStartTime2;
    }

    public int CalculateAcademicStaffWages()
    {
        // Wages are 100 times the wage curve at the staff count, rounded first: a curve value of
        // 7.6 gives 800.
        return 100 * Mathf.RoundToInt(Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_academicStaffWageCost.Evaluate((float)m_academicStaffCount));
    }

    public int CalculateExchangeStudentAttractiveness()
    {
        int attr = Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusLevelInfo[(byte)m_parkLevel].m_exchangeStudentAttractiveness;
        if ((m_flags & Flags.TogaParty) != 0)
        {
            // During a toga party the value is raised by 50%, rounded up: 10 gives 15 and 7 gives
            // (1050+99)/100 = 11.
            attr = (attr * 150 + 99) / 100;
        }
        return attr;
    }

    public bool CanAddExchangeStudentAttractiveness()
    {
        return (uint)m_flags != 0 && m_parkType == ParkType.TradeSchool ||
            m_parkType == ParkType.LiberalArts || m_parkType == ParkType.University;
    }

    /// <summary>
    /// The order is: end graduation, clear away games, turn the grant into a work, roll for new
    /// works, refresh the level, seal the ledger year, reset the dynamic modifier and then apply
    /// trophies. AdvanceYear receives m_parkLevel as it stands after RefreshCampusLevel, and the
    /// dynamic modifier is zeroed before the trophy bonus is added, so the new year starts with
    /// only that bonus.
    /// </summary>
    public void OnAcademicYearEnded(byte parkID)
    {
        // Check if the grad ceremony is over
        EndGraduationCeremony();

        // Reset away games
        m_awayMatchesDone = null;

        // Add a new work from the granted work type
        if (m_grantType != 0)
        {
            // A granted type adds one random work of that type, recorded in the ledger, and
            // m_grantType is cleared so each grant is used once.
            AcademicWorksData.AcademicWorkGenericType workType = (AcademicWorksData.AcademicWorkGenericType)m_grantType;
            int grantWorkIndex;
            AcademicWorksData.AddRandomWorkToType(ref m_academicWorksData, m_parkType, workType, out grantWorkIndex);
            m_ledger.WriteGrant(m_grantType, grantWorkIndex);

            m_grantType = 0;
        }

        // Break into academix work?
        if (m_studentCount >= Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_studentsNeededForAcademicWorkChance)
        {
            // One roll per threshold's worth of students, capped at 4: with a threshold of 500,
            // 1800 students give 3 rolls and 5000 give 4.
            long cycles = m_studentCount / Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_studentsNeededForAcademicWorkChance;

            if (cycles > 4)
            {
                cycles = 4;
            }

            float projProbability;
            float buildingsChance;
            // The chance is base plus accumulated staff bonus plus buildings bonus, as
            // CalculateAcademicWorkChance returns it.
            float chance = CalculateAcademicWorkChance(out projProbability, out buildingsChance);

            for (int i = 0; i < cycles; i++)
            {
                // Each roll is drawn from the shared simulation randomizer; a chance at or above
                // the roll adds a work, so each roll can add one.
                int roll = Singleton<SimulationManager>.instance.m_randomizer.Int32(0, 100);

                if (chance >= roll)
                {
                    AddAcademicWork();
                }
            }
        }

        // Check if the university can level up
        RefreshCampusLevel(parkID);

        // Seal the ledger
        m_ledger.AdvanceYear((byte)m_parkLevel, (int)m_studentCount, GetCampusAttractiveness(), m_academicWorksData.m_worksCount);

        // Reset year attractiveness bonus
        m_dynamicVarsityAttractivenessModifier = 0;

        // Check if there is any varsity sports related yearly results
        if (m_sports != Sports.None)
        {
            // Count the last year's trophies won
            m_ledger.CalculateTrophies();
            // Prize money is paid for last year's trophies after CalculateTrophies; Last is the
            // year that AdvanceYear has just sealed.
            AssignTrophyPrizeMoney();
            m_lifetimeTrophies += m_ledger.ReadTrophyCount(AcademicYear.Last);

            int trophyAttractivenessBonus = m_ledger.CalculateTrophyAttractivenessBonus();
            // The trophy bonus becomes the whole dynamic modifier of the new year, since that
            // modifier was zeroed just before.
            ModifyDynamicAttractiveness(trophyAttractivenessBonus);
        }

        // Post a graduation message
        Singleton<MessageManager>.instance.TryCreateMessage("GRADUATIONCHIRP_GENERIC", null, Singleton<MessageManager>.instance.GetRandomResidentID());

        // Reset academic staff accumulation
        m_academicStaffAccumulation = 0f;
    }

    public float CalculateAcademicWorkChance(out float academicStaffProjectedChance, out float buildingsChance)
    {
        // The base chance comes straight from the campus properties.
        float baseProbability = Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_academicWorkBaseChance;

        // Simulate effect of academic staff on university's economy
        float academicStaffBonus = Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_academicStaffMaxChanceBonus * m_academicStaffAccumulation;

        // Simulate effect of number of academic staff
        float academicStaffCountRatio = (m_academicStaffCount - Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_academicStaffCountMin)
            / (float)(Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_academicStaffCountMax - Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_academicStaffCountMin);
        // The projected part assumes the current staff ratio holds for the rest of the year:
        // accumulation 0.3 with a maximum bonus of 20 gives 6, and a ratio of 0.5 with 0.4 of the
        // year left adds 20*0.5*0.4 = 4, for 10, capped at 20.
        float yearProgressRemaining = 1f - m_previousYearProgress;

        // Projected bonus
        float projectedBonus = Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_academicStaffMaxChanceBonus
            * academicStaffCountRatio * yearProgressRemaining;

        // Calculate projected bonus of effect of academic staff bonus, but clamp it if needed
        academicStaffProjectedChance = academicStaffBonus + projectedBonus;
        academicStaffProjectedChance = Mathf.Min(academicStaffProjectedChance, (float)Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_academicStaffMaxChanceBonus);

        // Loop active campus buildings
        FastList<ushort> serviceBuildings = Singleton<BuildingManager>.instance.GetServiceBuildings(ItemClass.Service.PlayerEducation);
        // The loop checks only campus type and the Academics bonus flag, so matching buildings in
        // any area of the same campus type add their boost.
        buildingsChance = 0f;

        for (int i = 0; i < serviceBuildings.m_size; ++i)
        {
            BuildingInfo info = Singleton<BuildingManager>.instance.m_buildings.m_buffer[serviceBuildings[i]].Info;

            // Address relevant campus buildings
            if (info != null)
            {
                CampusBuildingAI campusAI = Singleton<BuildingManager>.instance.m_buildings.m_buffer[serviceBuildings[i]].Info.m_buildingAI as CampusBuildingAI;
                if (campusAI != null && campusAI.m_campusType == m_parkType && (campusAI.m_bonusEffect & CampusBuildingAI.BonusEffects.Academics) != 0)
                {
                    buildingsChance += campusAI.m_academicBoostBonus;
                }
            }
        }

        // Clamp bonus from buildings
        int maximumCampusBonusChance = Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_campusBuildingMaxAcademicChanceBonus;
        // The buildings bonus is clamped to 0..the configured maximum.
        buildingsChance = Mathf.Clamp(buildingsChance, 0f, (float)maximumCampusBonusChance);

        // The result uses the accumulated staff bonus, not the projected one, which goes only to
        // the out parameter.
        return baseProbability + academicStaffBonus + buildingsChance;
    }

    public void AddAcademicWork()
    {
        AcademicWorksData.AcademicWorkGenericType workType;
        int workIndex;
        // A random work of this campus type is added and its type and index are recorded in the
        // ledger.
        AcademicWorksData.AddRandomWork(ref m_academicWorksData, m_parkType, out workType, out workIndex);
        m_ledger.WriteAcademicWork(workType, workIndex);
    }

    /// <summary>
    /// Scratch list reused by GetCampusBuildings; it is cleared and refilled on every call.
    /// </summary>
    public FastList<ushort> m_campusBuildings;

    private void RefreshCampusLevel(byte parkID)
    {
        BuildingManager bm = Singleton<BuildingManager>.instance;
        DistrictManager dm = Singleton<DistrictManager>.instance;

        // The old level is kept because SetParkTypeLevel changes the level while this method runs.
        DistrictPark.ParkLevel oldLevel = m_parkLevel;
        int newLevel = GetNextCampusLevel();
        if (newLevel > (byte)oldLevel)
        {
            // Levels are raised one at a time so the manager handles every step: from 2 to 4 it is
            // called with 3 and then 4.
            for (int level = (byte)oldLevel + 1; level <= newLevel; ++level)
            {
                Singleton<DistrictManager>.instance.SetParkTypeLevel(parkID, m_parkType, (DistrictPark.ParkLevel)((byte)level));
            }
        }
        else
        {
            // unset for sponsorship deal
            if( (byte)oldLevel >= (byte)DistrictPark.ParkLevel.Level4 && newLevel <= (int)DistrictPark.ParkLevel.Level3
                && Singleton<DistrictManager>.instance.IsParkPolicySet(DistrictPolicies.Policies.SponsorshipDeal, parkID))
            {
                // A drop from Level4 or above to Level3 or below removes the sponsorship deal
                // policy.
                Singleton<DistrictManager>.instance.UnsetParkPolicy(DistrictPolicies.Policies.SponsorshipDeal, parkID);
            }

            // Properly decay the level
            Singleton<DistrictManager>.instance.SetParkTypeLevel(parkID, m_parkType, (DistrictPark.ParkLevel)((byte)newLevel));
        }

        // Force reprocessing of the names
        dm.ParkNamesModified();

        // Unique achievement
        if (newLevel == 5
            && Singleton<SimulationManager>.instance.m_metaData.m_disableAchievements != SimulationMetaData.MetaBool.True)
        {
            // The achievement is tried whenever the computed level is 5, and the achieved check
            // keeps repeats from unlocking again.
            ThreadHelper.dispatcher.Dispatch(delegate
            {
                if (!ColossalFramework.PlatformServices.PlatformService.achievements["DistinguishedAcademics"].achieved)
                {
                    ColossalFramework.PlatformServices.PlatformService.achievements["DistinguishedAcademics"].Unlock();
                }
            });
        }

        // If a change occured
        if (m_parkLevel != oldLevel)
        {
            // Activate a notification bubble, possibly when campus ugrades
            FastList<ushort> buildings = bm.GetServiceBuildings(ItemClass.Service.PlayerEducation);
            for (int i = 0; i < buildings.m_size; ++i)
            {
                ushort buildingID = buildings.m_buffer[i];
                byte parkCompare = dm.GetPark(bm.m_buildings.m_buffer[buildingID].m_position);
                if (parkCompare == parkID)
                {
                    BuildingInfo info = bm.m_buildings.m_buffer[buildingID].Info;
                    if (info != null)
                    {
                        if (info.m_buildingAI is MainCampusBuildingAI || info.m_buildingAI is CampusBuildingAI)
                        {
                            Vector3 pos = bm.m_buildings.m_buffer[buildingID].m_position;
                            pos.y += info.m_size.y;
                            // Buildings show a level-down bubble when the new level is lower than
                            // the old one, and a level-up bubble otherwise.
                            NotificationEvent.Type notificationEventType = newLevel < (byte)oldLevel ? NotificationEvent.Type.LevelDown : NotificationEvent.Type.PlayerLevelUp;
                            Singleton<NotificationManager>.instance.AddEvent(notificationEventType, pos, 1f);
                        }
                    }
                }
            }
        }

        // Create levelup effect
        if (dm.m_properties != null)
        {
            // The effect is dispatched whenever properties and the effect exist, including years
            // where the level did not change.
            EffectInfo effectInfo = dm.m_properties.m_campusLevelupEffect;
            if (effectInfo != null)
            {
                InstanceID instanceID = default(InstanceID);
                instanceID.Park = parkID;
                var spawnArea = new EffectInfo.SpawnArea(m_nameLocation, Vector3.up, 100f);
                Singleton<EffectManager>.instance.DispatchEffect(effectInfo, instanceID, spawnArea, Vector3.zero, 0f, 1f, 
                    Singleton<AudioManager>.instance.DefaultGroup);
            }
        }
    }

    /// <summary>
    /// Registers an active campus building and its attractiveness
    /// </summary>
    public void ActivateCampusBuilding(uint attractiveness)
    {
        // The attractiveness feeds GetBuildingsAttractiveness; DeactivateCampusBuilding must be
        // passed the same amount to undo this.
        ModifyBuildingCampusAttractiveness((int)attractiveness);
        m_campusBuildingCount++;
    }

    /// <summary>
    /// Unregisters a campus building and its attractiveness
    /// </summary>
    public void DeactivateCampusBuilding(uint attractiveness)
    {
        // Subtracts the amount and the count; the attractiveness floors at 0 while the count can
        // drop below 0.
        ModifyBuildingCampusAttractiveness(-(int)attractiveness);
        m_campusBuildingCount--;
    }

    private void ModifyBuildingCampusAttractiveness(int attractiveness)
    {
        // The sum is computed as long so a negative change cannot wrap the uint, then floored at
        // 0: 30 minus 50 gives 0.
        m_campusBuildingAttractiveness = (uint)Mathf.Max((float)((long)m_campusBuildingAttractiveness + attractiveness), 0f);
    }

    /// <summary>
    /// Activates the guide matching the kind of area created
    /// </summary>
    public void UpdateGuide(GuideController guideController)
    {
        // Activates the guide for the area's group; type None activates nothing.
        switch (m_parkType)
        {
            case ParkType.Generic:
            case ParkType.AmusementPark:
            case ParkType.Zoo:
            case ParkType.NatureReserve:
                Singleton<DistrictManager>.instance.m_parkAreaCreated.Activate(guideController.m_parkAreaCreated);
                break;
            case ParkType.Industry:
            case ParkType.Farming:
            case ParkType.Forestry:
            case ParkType.Ore:
            case ParkType.Oil:
                Singleton<DistrictManager>.instance.m_industryAreaCreated.Activate(guideController.m_industryAreaCreated);
                break;
            case ParkType.GenericCampus:
            case ParkType.TradeSchool:
            case ParkType.LiberalArts:
            case ParkType.University:
                Singleton<DistrictManager>.instance.m_campusAreaCreated.Activate(guideController.m_campusAreaCreated);
                break;
        }
    }

    /// <summary>
    /// Controls if the park is valid for automatic maintenance distribution
    /// </summary>
    public bool IsPark
    {
        // True only for the four public park types.
        get { return IsParkType(m_parkType); }
    }
    /// <summary>
    /// Makes sure the park type provided is of the right kind
    /// </summary>
    public static bool IsParkType(ParkType type)
    {
        switch (type)
        {
            case ParkType.Generic:
            case ParkType.AmusementPark:
            case ParkType.Zoo:
            case ParkType.NatureReserve:
                return true;

            default:
                return false;
        }
    }

    /// <summary>
    /// Controls if the park is valid for industry usage
    /// </summary>
    public bool IsIndustry
    {
        // True only for the five economy area types.
        get { return IsIndustryType(m_parkType); }
    }
    /// <summary>
    /// Makes sure the park type provided is of the right kind
    /// </summary>
    public static bool IsIndustryType(ParkType type)
    {
        switch (type)
        {
            case ParkType.Industry:
            case ParkType.Farming:
            case ParkType.Forestry:
            case ParkType.Ore:
            case ParkType.Oil:
                return true;

            default:
                return false;
        }
    }

    /// <summary>
    /// Controls if the park is valid for academic purposes
    /// </summary>
    public bool IsCampus
    {
        // True only for the four campus types.
        get { return IsCampusType(m_parkType); }
    }

    /// <summary>
    /// Makes sure the park type provided is of the right kind
    /// </summary>
    public static bool IsCampusType(ParkType type)
    {
        switch (type)
        {
            case ParkType.GenericCampus:
            case ParkType.TradeSchool:
            case ParkType.LiberalArts:
            case ParkType.University:
                return true;

            default:
                return false;
        }
    }

    public void LevelUp(byte parkID)
    {
        // Raises the level by exactly one; at Level5 nothing happens.
        if (m_parkLevel < ParkLevel.Level5)
        {
            DistrictManager instance = Singleton<DistrictManager>.instance;
            // The level change goes through the manager with the next level value.
            instance.SetParkTypeLevel(parkID, m_parkType, (DistrictPark.ParkLevel)((byte)(m_parkLevel + 1)));

            BuildingManager buildingManager = Singleton<BuildingManager>.instance;
            if (IsPark)
            {
                FastList<ushort> buildings = buildingManager.GetServiceBuildings(ItemClass.Service.Beautification);
                for (int i = 0; i < buildings.m_size; ++i)
                {
                    ushort buildingid = buildings.m_buffer[i];
                    byte park = instance.GetPark(buildingManager.m_buildings.m_buffer[buildingid].m_position);
                    if (park == parkID)
                    {
                        BuildingInfo info = buildingManager.m_buildings.m_buffer[buildingid].Info;
                        if (info != null)
                        {
                            // Only park gates and park buildings in this park receive the level-up
                            // bubble.
                            if (info.m_buildingAI is ParkGateAI || info.m_buildingAI is ParkBuildingAI)
                            {
                                Vector3 pos = buildingManager.m_buildings.m_buffer[buildingid].m_position;
                                pos.y += info.m_size.y;
                                Singleton<NotificationManager>.instance.AddEvent(NotificationEvent.Type.PlayerLevelUp, pos, 1f);
                            }
                        }
                    }
                }
            }
            else if (IsIndustry)
            {
                FastList<ushort> buildings = buildingManager.GetServiceBuildings(ItemClass.Service.PlayerIndustry);
                for (int i = 0; i < buildings.m_size; ++i)
                {
                    ushort buildingid = buildings.m_buffer[i];
                    byte park = instance.GetPark(buildingManager.m_buildings.m_buffer[buildingid].m_position);
                    if (park == parkID)
                    {
                        BuildingInfo info = buildingManager.m_buildings.m_buffer[buildingid].Info;
                        if (info != null)
                        {
                            if (info.m_buildingAI is MainIndustryBuildingAI || info.m_buildingAI is IndustryBuildingAI || info.m_buildingAI is WarehouseAI)
                            {
                                // Buildings are upgraded when the level, read after
                                // SetParkTypeLevel, is 3 or 5; other levels only show the bubble.
                                if (m_parkLevel == ParkLevel.Level3 || m_parkLevel == ParkLevel.Level5)
                                {
                                    if (buildingManager.UpgradeBuilding(buildingid, false))
                                    {
                                        // After a successful upgrade the building info is read
                                        // again, so the bubble height uses the new building's
                                        // size.
                                        info = buildingManager.m_buildings.m_buffer[buildingid].Info;
                                    }
                                }
                                Vector3 pos = buildingManager.m_buildings.m_buffer[buildingid].m_position;
                                pos.y += info.m_size.y;
                                Singleton<NotificationManager>.instance.AddEvent(NotificationEvent.Type.PlayerLevelUp, pos, 1f);
                            }
                        }
                    }
                }
            }
            if (instance.m_properties != null)
            {
                // Industry areas use the industry effect and every other area the park effect.
                EffectInfo effectInfo = (!IsIndustry) ? instance.m_properties.m_parkLevelupEffect : instance.m_properties.m_industryLevelupEffect;
                if (effectInfo != null)
                {
                    InstanceID instanceID = default(InstanceID);
                    instanceID.Park = parkID;
                    var spawnArea = new EffectInfo.SpawnArea(m_nameLocation, Vector3.up, 100f);
                    Singleton<EffectManager>.instance.DispatchEffect(effectInfo, instanceID, spawnArea, Vector3.zero, 0f, 1f, 
                        Singleton<AudioManager>.instance.DefaultGroup);
                }
            }
            // Names are reprocessed after every level-up.
            instance.ParkNamesModified();
        }
    }

    /// <summary>
    /// Calculates the highest campus level whose requirements are met
    /// </summary>
    /// <returns>The campus level</returns>
    public int GetNextCampusLevel()
    {
        // Returns the highest level from 0 to 5 whose works, students and attractiveness
        // requirements are all met, and 0 if none are; levels are not checked as a chain, so if
        // level 2 fails but level 3 passes the result is 3.
        int level = 0;
        for (int i = 0; i <= 5; ++i)
        {
            // Check for unfinished requirements
            if (m_academicWorksData.m_worksCount >= Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusLevelInfo[i].m_academicWorksRequirement
                && m_studentCount >= Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusLevelInfo[i].m_studentsRequirement
                && GetCampusAttractiveness() >= Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusLevelInfo[i].m_attractivenessRequirement)
            {
                level = i;
            }
        }

        return level;
    }

    public void SetMaintenanceLevel(int current)
    {
        // The condition is clamped to 0..65535 to fit the ushort field.
        current = Mathf.Clamp(current, 0, 0xFFFF);
        m_condition = (ushort)current;
    }

    /// <summary>
    /// Calculates the maintenance level of the park
    /// </summary>
    /// <param name="current">The score</param>
    /// <param name="max">The maximum score</param>
    public void GetMaintenanceLevel(out int current, out int max)
    {
        DistrictManager instance = Singleton<DistrictManager>.instance;

        if (instance.m_properties != null)
        {
            float sizeInCells = this.sizeInCells;
            // The maximum comes from the size curve for the current level; without properties it
            // is 3000.
            max = Mathf.RoundToInt(instance.m_properties.m_parkProperties.m_parkAreaMaxMaintenanceLevel[(int)m_parkLevel].Evaluate(sizeInCells));
        }
        else
        {
            //Default to generic park values
            max = 50 * 60;
        }

        // The current value is the stored condition capped at that maximum.
        current = Mathf.Min((int)m_condition, max);
    }

    public void AddEntertainment(int amount, float radius)
    {
        // Saturating add: with 65500 already stored, an amount of 100 is cut to 35 so the sum
        // stops at 65535.
        amount = Mathf.Min(amount, 0xFFFF - (int)m_tempEntertainmentAccumulation);
        m_tempEntertainmentAccumulation += (ushort)amount;
    }

    public void AddAttractiveness(int amount)
    {
        // The same saturating add as AddEntertainment, capping the sum at 65535.
        amount = Mathf.Min(amount, 0xFFFF - (int)m_tempAttractivenessAccumulation);
        m_tempAttractivenessAccumulation += (ushort)amount;
    }

    /// <summary>
    /// Calculates the radius of the park's entertainment area
    /// </summary>
    /// <returns></returns>
    public float GetEntertainmentRadius()
    {
        DistrictManager instance = Singleton<DistrictManager>.instance;
        if (instance.m_properties != null)
        {
            // The radius comes from the level table at type*6+level; without properties it is 0.
            return instance.m_properties.m_parkProperties.m_parkLevelInfo[((byte)m_parkType) * 6 + (byte)m_parkLevel].m_entertainmentRange;
        }
        return 0f;
    }

    /// <summary>
    /// Controls the price tag of entry in the park
    /// </summary>
    /// <returns>The price (in-game)</returns>
    public int GetTicketPrice()
    {
        DistrictManager instance = Singleton<DistrictManager>.instance;

        if (instance.m_properties != null)
        {
            int defaultPrice = instance.m_properties.m_parkProperties.m_parkLevelInfo[((byte)m_parkType) * 6 + (byte)m_parkLevel].m_defaultTicketPrice;
            // m_ticketPrice scales the level's default price in tenths, rounded: default 20 with
            // m_ticketPrice 15 gives (300+5)/10 = 30.
            return (defaultPrice * m_ticketPrice + 5) / 10;
        }

        // Without properties the stored value is returned unscaled.
        return m_ticketPrice;
    }

    public void AddWorkers(int number)
    {
        // Saturating add that caps the temp worker count at 65535.
        number = Mathf.Min(number, 0xFFFF - (int)m_tempWorkerCount);
        m_tempWorkerCount += (ushort)number;
    }

    /// <summary>
    /// Gets effect factors depending on the park type
    /// </summary>
    public void GetEffectFactors(ParkType type, out int entertainmentFactor, out int attractivenessFactor, out int visitorCapacityFactor)
    {
        DistrictManager instance = Singleton<DistrictManager>.instance;
        // Level values are used only when type is this park's own type; any other type gets 100
        // for all three factors.
        if (type == this.m_parkType && instance.m_properties != null)
        {
            // The entertainment factor is tripled.
            entertainmentFactor = instance.m_properties.m_parkProperties.m_parkLevelInfo[((byte)m_parkType) * 6 + (byte)m_parkLevel].m_entertainmentFactor * 3;
            attractivenessFactor = instance.m_properties.m_parkProperties.m_parkLevelInfo[((byte)m_parkType) * 6 + (byte)m_parkLevel].m_attractivenessFactor;
            visitorCapacityFactor = instance.m_properties.m_parkProperties.m_parkLevelInfo[((byte)m_parkType) * 6 + (byte)m_parkLevel].m_visitorCapacityFactor;
        }
        else
        {
            entertainmentFactor = 100;
            attractivenessFactor = 100;
            visitorCapacityFactor = 100;
        }
    }

    /// <summary>
    /// Gets effect factors when processsing resources
    /// </summary>
    public void GetProductionFactors(out int processingFactor, out int pollutionFactor)
    {
        DistrictManager instance = Singleton<DistrictManager>.instance;
        if (instance.m_properties != null)
        {
            if (m_mainGate != 0)
            {
                Building.Flags flags = Singleton<BuildingManager>.instance.m_buildings.m_buffer[m_mainGate].m_flags;
                if ((flags & Building.Flags.Active) != Building.Flags.None)
                {
                    if ((flags & Building.Flags.RateReduced) != Building.Flags.None)
                    {
                        processingFactor = instance.m_properties.m_parkProperties.m_industryLevelInfo[(int)m_parkLevel].m_processingRateFactor;
                        // A reduced rate moves both factors halfway back toward 100: 140 becomes
                        // 120 and 60 becomes 80.
                        processingFactor = (100 + processingFactor) / 2;
                        pollutionFactor = instance.m_properties.m_parkProperties.m_industryLevelInfo[(int)m_parkLevel].m_pollutionFactor;
                        pollutionFactor = (100 + pollutionFactor) / 2;
                    }
                    else
                    {
                        processingFactor = instance.m_properties.m_parkProperties.m_industryLevelInfo[(int)m_parkLevel].m_processingRateFactor;
                        pollutionFactor = instance.m_properties.m_parkProperties.m_industryLevelInfo[(int)m_parkLevel].m_pollutionFactor;
                    }
                }
                else
                {
                    // With an inactive or missing main gate both factors are 100.
                    processingFactor = 100;
                    pollutionFactor = 100;
                }
            }
            else
            {
                processingFactor = 100;
                pollutionFactor = 100;
            }
        }
        else
        {
            processingFactor = 100;
            pollutionFactor = 100;
        }
        // The work efficiency delta is applied in every case: 120 with a delta of 10 gives
        // (13200+50)/100 = 132.
        processingFactor = (processingFactor * (100 + m_finalWorkEfficiencyDelta) + 50) / 100;
    }

    #region Industry area simulation
    private void IndustrySimulationStep(byte parkID)
    {
        // Industry step: rolls counters, moves resource data into entry 0 in the window, and tries
        // a level-up.
        DistrictManager instance = Singleton<DistrictManager>.instance;

        m_finalGateCount = m_tempGateCount;
        // Workers are finalized only while the main gate is active; otherwise the last final count
        // stays while the temp count is still cleared.
        if (m_mainGate != 0 && (Singleton<BuildingManager>.instance.m_buildings.m_buffer[m_mainGate].m_flags & Building.Flags.Active) != Building.Flags.None)
        {
            m_finalWorkerCount = m_tempWorkerCount;
        }
        m_tempGateCount = 0;
        m_tempWorkerCount = 0;
        // Efficiency and storage deltas roll over on every step.
        m_finalWorkEfficiencyDelta = m_tempWorkEfficiencyDelta;
        m_finalStorageDelta = m_tempStorageDelta;
        m_tempWorkEfficiencyDelta = 0;
        m_tempStorageDelta = 0;

        if ((Singleton<SimulationManager>.instance.m_currentFrameIndex & 0xFFF) >= 0xF00)
        {
            //Copy the ones from park 0
            instance.m_parks.m_buffer[0].m_grainData.Add(ref m_grainData);
            // Each record is added into entry 0 before its own Update and Reset, so the totals
            // include this period.
            instance.m_parks.m_buffer[0].m_logsData.Add(ref m_logsData);
            instance.m_parks.m_buffer[0].m_oreData.Add(ref m_oreData);
            instance.m_parks.m_buffer[0].m_oilData.Add(ref m_oilData);
            instance.m_parks.m_buffer[0].m_animalProductsData.Add(ref m_animalProductsData);
            instance.m_parks.m_buffer[0].m_floursData.Add(ref m_floursData);
            instance.m_parks.m_buffer[0].m_paperData.Add(ref m_paperData);
            instance.m_parks.m_buffer[0].m_planedTimberData.Add(ref m_planedTimberData);
            instance.m_parks.m_buffer[0].m_petroleumData.Add(ref m_petroleumData);
            instance.m_parks.m_buffer[0].m_plasticsData.Add(ref m_plasticsData);
            instance.m_parks.m_buffer[0].m_glassData.Add(ref m_glassData);
            instance.m_parks.m_buffer[0].m_metalsData.Add(ref m_metalsData);
            instance.m_parks.m_buffer[0].m_luxuryProductsData.Add(ref m_luxuryProductsData);

            // Update for all thirteen records runs before any Reset.
            m_grainData.Update();
            m_logsData.Update();
            m_oreData.Update();
            m_oilData.Update();
            m_animalProductsData.Update();
            m_floursData.Update();
            m_paperData.Update();
            m_planedTimberData.Update();
            m_petroleumData.Update();
            m_plasticsData.Update();
            m_glassData.Update();
            m_metalsData.Update();
            m_luxuryProductsData.Update();

            m_grainData.Reset();
            m_logsData.Reset();
            m_oreData.Reset();
            m_oilData.Reset();
            m_animalProductsData.Reset();
            m_floursData.Reset();
            m_paperData.Reset();
            m_planedTimberData.Reset();
            m_petroleumData.Reset();
            m_plasticsData.Reset();
            m_glassData.Reset();
            m_metalsData.Reset();
            m_luxuryProductsData.Reset();
        }
        else
        {
            // Outside the window only the buffer data is cleared each step, while the period's
            // production, consumption, import and export figures keep adding up.
            m_grainData.ResetBuffers();
            m_logsData.ResetBuffers();
            m_oreData.ResetBuffers();
            m_oilData.ResetBuffers();
            m_animalProductsData.ResetBuffers();
            m_floursData.ResetBuffers();
            m_paperData.ResetBuffers();
            m_planedTimberData.ResetBuffers();
            m_petroleumData.ResetBuffers();
            m_plasticsData.ResetBuffers();
            m_glassData.ResetBuffers();
            m_metalsData.ResetBuffers();
            m_luxuryProductsData.ResetBuffers();
        }

        if (m_parkLevel < ParkLevel.Level5 && instance.m_properties != null)
        {
            // The industry level table is indexed by level only, so all industry types share the
            // same requirements.
            int productionRequirement = instance.m_properties.m_parkProperties.m_industryLevelInfo[((int)m_parkLevel)].m_productionLevelupRequirement;
            int workerRequirement = instance.m_properties.m_parkProperties.m_industryLevelInfo[((int)m_parkLevel)].m_workerLevelupRequirement;
            // Needs cumulative production, final workers and an active main gate; production
            // counts only while the gate was active, as AddProductionAmount shows.
            if (m_totalProductionAmount >= (uint)productionRequirement && m_finalWorkerCount >= workerRequirement && m_mainGate != 0 && (Singleton<BuildingManager>.instance.m_buildings.m_buffer[m_mainGate].m_flags & Building.Flags.Active) != Building.Flags.None)
            {
                LevelUp(parkID);
            }
        }
    }

    public void AddConsumptionAmount(TransferManager.TransferReason material, int amount)
    {
        // Adds to the material's temp consumption; materials not listed are ignored.
        switch (material)
        {
            case TransferManager.TransferReason.Grain:
                m_grainData.m_tempConsumption += (uint)amount;
                break;
            case TransferManager.TransferReason.Logs:
                m_logsData.m_tempConsumption += (uint)amount;
                break;
            case TransferManager.TransferReason.Ore:
                m_oreData.m_tempConsumption += (uint)amount;
                break;
            case TransferManager.TransferReason.Oil:
                m_oilData.m_tempConsumption += (uint)amount;
                break;
            case TransferManager.TransferReason.AnimalProducts:
                m_animalProductsData.m_tempConsumption += (uint)amount;
                break;
            case TransferManager.TransferReason.Flours:
                m_floursData.m_tempConsumption += (uint)amount;
                break;
            case TransferManager.TransferReason.Paper:
                m_paperData.m_tempConsumption += (uint)amount;
                break;
            case TransferManager.TransferReason.PlanedTimber:
                m_planedTimberData.m_tempConsumption += (uint)amount;
                break;
            case TransferManager.TransferReason.Petroleum:
                m_petroleumData.m_tempConsumption += (uint)amount;
                break;
            case TransferManager.TransferReason.Plastics:
                m_plasticsData.m_tempConsumption += (uint)amount;
                break;
            case TransferManager.TransferReason.Glass:
                m_glassData.m_tempConsumption += (uint)amount;
                break;
            case TransferManager.TransferReason.Metals:
                m_metalsData.m_tempConsumption += (uint)amount;
                break;
            case TransferManager.TransferReason.LuxuryProducts:
                m_luxuryProductsData.m_tempConsumption += (uint)amount;
                break;
        }
    }

    public void AddProductionAmount(TransferManager.TransferReason material, int amount)
    {
        // The cumulative total used for level-ups grows only while the main gate is active, while
        // the per-material figure below always grows.
        if (m_mainGate != 0 && (Singleton<BuildingManager>.instance.m_buildings.m_buffer[m_mainGate].m_flags & Building.Flags.Active) != Building.Flags.None)
        {
            m_totalProductionAmount += (uint)amount;
        }
        switch (material)
        {
            case TransferManager.TransferReason.Grain:
                m_grainData.m_tempProduction += (uint)amount;
                break;
            case TransferManager.TransferReason.Logs:
                m_logsData.m_tempProduction += (uint)amount;
                break;
            case TransferManager.TransferReason.Ore:
                m_oreData.m_tempProduction += (uint)amount;
                break;
            case TransferManager.TransferReason.Oil:
                m_oilData.m_tempProduction += (uint)amount;
                break;
            case TransferManager.TransferReason.AnimalProducts:
                m_animalProductsData.m_tempProduction += (uint)amount;
                break;
            case TransferManager.TransferReason.Flours:
                m_floursData.m_tempProduction += (uint)amount;
                break;
            case TransferManager.TransferReason.Paper:
                m_paperData.m_tempProduction += (uint)amount;
                break;
            case TransferManager.TransferReason.PlanedTimber:
                m_planedTimberData.m_tempProduction += (uint)amount;
                break;
            case TransferManager.TransferReason.Petroleum:
                m_petroleumData.m_tempProduction += (uint)amount;
                break;
            case TransferManager.TransferReason.Plastics:
                m_plasticsData.m_tempProduction += (uint)amount;
                break;
            case TransferManager.TransferReason.Glass:
                m_glassData.m_tempProduction += (uint)amount;
                break;
            case TransferManager.TransferReason.Metals:
                m_metalsData.m_tempProduction += (uint)amount;
                break;
            case TransferManager.TransferReason.LuxuryProducts:
                m_luxuryProductsData.m_tempProduction += (uint)amount;
                break;
        }
    }

    public void AddBufferStatus(TransferManager.TransferReason material, int amount, int incoming, int capacity)
    {
        // Passes the material's buffer status to its record; materials not listed are ignored.
        switch (material)
        {
            case TransferManager.TransferReason.Grain:
                m_grainData.Add(amount, incoming, capacity);
                break;
            case TransferManager.TransferReason.Logs:
                m_logsData.Add(amount, incoming, capacity);
                break;
            case TransferManager.TransferReason.Ore:
                m_oreData.Add(amount, incoming, capacity);
                break;
            case TransferManager.TransferReason.Oil:
                m_oilData.Add(amount, incoming, capacity);
                break;
            case TransferManager.TransferReason.AnimalProducts:
                m_animalProductsData.Add(amount, incoming, capacity);
                break;
            case TransferManager.TransferReason.Flours:
                m_floursData.Add(amount, incoming, capacity);
                break;
            case TransferManager.TransferReason.Paper:
                m_paperData.Add(amount, incoming, capacity);
                break;
            case TransferManager.TransferReason.PlanedTimber:
                m_planedTimberData.Add(amount, incoming, capacity);
                break;
            case TransferManager.TransferReason.Petroleum:
                m_petroleumData.Add(amount, incoming, capacity);
                break;
            case TransferManager.TransferReason.Plastics:
                m_plasticsData.Add(amount, incoming, capacity);
                break;
            case TransferManager.TransferReason.Glass:
                m_glassData.Add(amount, incoming, capacity);
                break;
            case TransferManager.TransferReason.Metals:
                m_metalsData.Add(amount, incoming, capacity);
                break;
            case TransferManager.TransferReason.LuxuryProducts:
                m_luxuryProductsData.Add(amount, incoming, capacity);
                break;
        }
    }

    public void AddImportAmount(TransferManager.TransferReason material, int amount)
    {
        // Adds to the material's temp import; materials not listed are ignored.
        switch (material)
        {
            case TransferManager.TransferReason.Grain:
                m_grainData.m_tempImport += (uint)amount;
                break;
            case TransferManager.TransferReason.Logs:
                m_logsData.m_tempImport += (uint)amount;
                break;
            case TransferManager.TransferReason.Ore:
                m_oreData.m_tempImport += (uint)amount;
                break;
            case TransferManager.TransferReason.Oil:
                m_oilData.m_tempImport += (uint)amount;
                break;
            case TransferManager.TransferReason.AnimalProducts:
                m_animalProductsData.m_tempImport += (uint)amount;
                break;
            case TransferManager.TransferReason.Flours:
                m_floursData.m_tempImport += (uint)amount;
                break;
            case TransferManager.TransferReason.Paper:
                m_paperData.m_tempImport += (uint)amount;
                break;
            case TransferManager.TransferReason.PlanedTimber:
                m_planedTimberData.m_tempImport += (uint)amount;
                break;
            case TransferManager.TransferReason.Petroleum:
                m_petroleumData.m_tempImport += (uint)amount;
                break;
            case TransferManager.TransferReason.Plastics:
                m_plasticsData.m_tempImport += (uint)amount;
                break;
            case TransferManager.TransferReason.Glass:
                m_glassData.m_tempImport += (uint)amount;
                break;
            case TransferManager.TransferReason.Metals:
                m_metalsData.m_tempImport += (uint)amount;
                break;
            case TransferManager.TransferReason.LuxuryProducts:
                m_luxuryProductsData.m_tempImport += (uint)amount;
                break;
        }
    }

    public void AddExportAmount(TransferManager.TransferReason material, int amount)
    {
        // Adds to the material's temp export; materials not listed are ignored.
        switch (material)
        {
            case TransferManager.TransferReason.Grain:
                m_grainData.m_tempExport += (uint)amount;
                break;
            case TransferManager.TransferReason.Logs:
                m_logsData.m_tempExport += (uint)amount;
                break;
            case TransferManager.TransferReason.Ore:
                m_oreData.m_tempExport += (uint)amount;
                break;
            case TransferManager.TransferReason.Oil:
                m_oilData.m_tempExport += (uint)amount;
                break;
            case TransferManager.TransferReason.AnimalProducts:
                m_animalProductsData.m_tempExport += (uint)amount;
                break;
            case TransferManager.TransferReason.Flours:
                m_floursData.m_tempExport += (uint)amount;
                break;
            case TransferManager.TransferReason.Paper:
                m_paperData.m_tempExport += (uint)amount;
                break;
            case TransferManager.TransferReason.PlanedTimber:
                m_planedTimberData.m_tempExport += (uint)amount;
                break;
            case TransferManager.TransferReason.Petroleum:
                m_petroleumData.m_tempExport += (uint)amount;
                break;
            case TransferManager.TransferReason.Plastics:
                m_plasticsData.m_tempExport += (uint)amount;
                break;
            case TransferManager.TransferReason.Glass:
                m_glassData.m_tempExport += (uint)amount;
                break;
            case TransferManager.TransferReason.Metals:
                m_metalsData.m_tempExport += (uint)amount;
                break;
            case TransferManager.TransferReason.LuxuryProducts:
                m_luxuryProductsData.m_tempExport += (uint)amount;
                break;
        }
    }
    #endregion

    internal void SetVarsityIdentity(byte park, int value)
    {
        m_varsityIdentityIndex = value;
        // All seven team ad bits are cleared before the new one is set, so only one remains; an
        // index outside 0..6 leaves none.
        m_eventPolicies &= ~(DistrictPolicies.Event.Team01Ad | DistrictPolicies.Event.Team02Ad | DistrictPolicies.Event.Team03Ad | DistrictPolicies.Event.Team04Ad | DistrictPolicies.Event.Team05Ad | DistrictPolicies.Event.Team06Ad | DistrictPolicies.Event.Team07Ad);
        m_eventPolicies |= TeamToEventPolicy((Team)value);
        // The hidden campus policy list depends on the team ad bits, so it is refreshed right
        // after they change.
        Singleton<DistrictManager>.instance.RefreshHiddenCampusPolicies();

        DistrictManager instance = Singleton<DistrictManager>.instance;
        BuildingManager buildingManager = Singleton<BuildingManager>.instance;

        // Arenas are found through the VarsitySports service list and matched to this park by
        // GetPark on their position.
        FastList<ushort> serviceBuildings = buildingManager.GetServiceBuildings(ItemClass.Service.VarsitySports);
        for (int i = 0; i < serviceBuildings.m_size; ++i)
        {
            ushort buildingID = serviceBuildings[i];
            byte parkCompare = instance.GetPark(buildingManager.m_buildings.m_buffer[buildingID].m_position);
            if (park == parkCompare)
            {
                VarsitySportsArenaAI ai = buildingManager.m_buildings.m_buffer[buildingID].Info.m_buildingAI as VarsitySportsArenaAI;
                if (ai != null)
                {
                    // Mascots are released in every matching arena whose AI is a
                    // VarsitySportsArenaAI.
                    ai.ReleaseMascots(buildingID, ref buildingManager.m_buildings.m_buffer[buildingID]);
                }
            }
        }
    }

    public void SetVarsityColor(byte park, Color color)
    {
        // The color is stored as the Color32 field, and each arena is then given the same color.
        m_varsityColor = color;

        // Update buildings
        BuildingManager bm = Singleton<BuildingManager>.instance;
        DistrictManager dm = Singleton<DistrictManager>.instance;
        EventManager em = Singleton<EventManager>.instance;

        // Get all arenas from the campus
        for (int sportsID = 0; sportsID < (int)SportIndex.Count; ++sportsID)
        {
            // m_arenas must be allocated before this call; the loop covers every registered arena,
            // active or not, and skips zero IDs.
            if (m_arenas.ContainsKey((SportIndex)sportsID))
            {
                for (int i = 0; i < m_arenas[(SportIndex)sportsID].m_size; ++i)
                {
                    ushort buildingID = m_arenas[(SportIndex)sportsID][i];
                    if (buildingID != 0)
                    {
                        VarsitySportsArenaAI ai = bm.m_buildings.m_buffer[buildingID].Info.m_buildingAI as VarsitySportsArenaAI;
                        if (ai != null)
                        {
                            ai.UpdateVarsityColor(buildingID, ref bm.m_buildings.m_buffer[buildingID], color);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plays an away game for every sport that has an arena
    /// </summary>
    private void SimulateVarsityAwayGame(byte parkID)
    {
        // One away game per sport that has at least one registered arena, active or not.
        for (int m = 0; m < (int)SportIndex.Count; ++m)
        {
            SportIndex sport = (SportIndex)m;
            bool hasArena = GetArenas(sport).m_size != 0;

            // If there's no arena, do not even compete
            if (!hasArena)
            {
                continue;
            }

            // Chance of winning this game
            bool win = GetMatchResult(ref Singleton<SimulationManager>.instance.m_randomizer);

            // Save match result
            if (win)
            {
                // The result is written per sport to the ledger's current year.
                m_ledger.WriteMatchWon(parkID, sport);
            }
            else
            {
                m_ledger.WriteMatchLost(parkID, sport);
            }
        }
    }

    public float GetWinProbability(int randomChanceModifier)
    {
        // Set the win probability
        float probability = Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_initialWinPercentageChance;

        // The random modifier from GetMatchResult is added to the base chance before the bonuses.
        probability += randomChanceModifier;

        // Calculate coaching staff's bonus
        byte coachCount = m_coachCount;
        float coachBonus = 0;
        // Each coach adds 0.5/140 per day employed, with days clamped to 0..280, so a coach is
        // worth at most 1.0: a coach hired 70 days ago adds 0.25.
        float deltaBonus = 0.5f / 140f;
        for (int m = 0; m < coachCount; ++m)
        {
            // m_coachHireTimes needs at least m_coachCount entries; entries equal to
            // DateTime.MinValue are skipped.
            DateTime coachStartWork = m_coachHireTimes[m];
            if (coachStartWork == DateTime.MinValue)
            {
                continue;
            }
            float daysActive = Mathf.Clamp((Singleton<SimulationManager>.instance.m_currentGameTime - coachStartWork).Days, 0, 280);
            float bonus = daysActive * deltaBonus;
            coachBonus += bonus;
        }
        probability += coachBonus;

        // Calculate cheerleader bonus
        float bonusPerBudgetUnit = 0.014f;
        // Each budget unit adds 0.014: a budget of 100 adds 1.4.
        probability += m_cheerleadingBudget * bonusPerBudgetUnit;

        // Apply policy bonuses
        if ((m_parkPolicies & DistrictPolicies.Park.FreeFanMerchandise) != 0)
        {
            // Free merchandise adds a flat 7.
            probability += 7;
        }

        // Restrain winning chance
        probability = Mathf.Clamp(probability, 0f, 100f);

        // The probability is clamped to 0..100 above, so it is a percentage.
        return probability;
    }

    private bool GetMatchResult(ref Randomizer randomizer)
    {
        // The random modifier is drawn from the randomizer passed by ref, so the caller's
        // randomizer advances.
        int randomChance = randomizer.Int32(0, Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_randomChanceModifier);

        // A second draw from 0..9999 is always made, and the match is won when it is below
        // probability*100: at 55 a draw under 5500 wins.
        float probability = GetWinProbability(randomChance);

        // Make sure to do it, even if no arena activity
        int matchResult = randomizer.Int32(10000u);

        // Simulate the competition, the "score" is just an arbritrary maximum value, seems reasonable
        if (matchResult < probability * (10000 / 100))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Gets the amount of prize money given for a trophy win
    /// </summary>
    private void AssignTrophyPrizeMoney()
    {
        // The prize is rounded down to its leading digit: 87 becomes 80, 4567 becomes 4000 and
        // 150000 becomes 100000; values below 10 stay as they are.
        int prizeSum = GetPrizeSum();

        // Round sum
        if (prizeSum < 10)
        {
            //Do nothing
        }
        else if (prizeSum < 100)
        {
            prizeSum = prizeSum / 10 * 10;
        }
        else if (prizeSum < 1000)
        {
            prizeSum = prizeSum / 100 * 100;
        }
        else if (prizeSum < 10000)
        {
            prizeSum = prizeSum / 1000 * 1000;
        }
        else if (prizeSum < 100000)
        {
            prizeSum = prizeSum / 10000 * 10000;
        }
        else
        {
            prizeSum = prizeSum / 100000 * 100000;
        }

        // Pay out the prize for each trophy won
        for (int i = 0; i < (int)SportIndex.Count; i++)
        {
            // Every sport with a trophy won last year is paid the prize times 100, recorded in the
            // ledger and added as reward income; the guide is activated for each such sport.
            if (prizeSum > 0 && m_ledger.CheckIfTrophyWasWon(AcademicYear.Last, (SportIndex)i))
            {
                m_ledger.WriteWinningsIncome((SportIndex)i, (ulong)prizeSum * 100u);
                Singleton<EconomyManager>.instance.AddResource(EconomyManager.Resource.RewardAmount, prizeSum * 100, ItemClass.Service.PlayerEducation, CampusTypeToSubservice(), ItemClass.Level.None);
                GenericGuide guide = Singleton<DistrictManager>.instance.m_vsTrophyEarned;
                if (guide != null)
                {
                    guide.Activate(Singleton<GuideManager>.instance.m_properties.m_vsTrophyEarned);
                }
            }
        }
    }

    /// <summary>
    /// Calculates the bonus gained by sports stadiums
    /// </summary>
    /// <returns>The prize size</returns>
    private int GetPrizeSum()
    {
        // Both values come from the campus properties.
        int minPrizePerTrophy = Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_minPrizePerTrophy;
        int prizeStep = Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties.m_prizeStep;

        int totalStudents = (int)m_studentCount;

        // Up to 1000 students give the minimum, each further 1000 up to 8000 adds one step, and
        // above 8000 each full 1000 adds one more: 9999 students give the minimum plus 9 steps and
        // 10000 give 10.
        if (totalStudents <= 1000)
        {
            return minPrizePerTrophy;
        }
        else if (totalStudents <= 2000)
        {
            return minPrizePerTrophy + prizeStep;
        }
        else if (totalStudents <= 3000)
        {
            return minPrizePerTrophy + prizeStep * 2;
        }
        else if (totalStudents <= 4000)
        {
            return minPrizePerTrophy + prizeStep * 3;
        }
        else if (totalStudents <= 5000)
        {
            return minPrizePerTrophy + prizeStep * 4;
        }
        else if (totalStudents <= 6000)
        {
            return minPrizePerTrophy + prizeStep * 5;
        }
        else if (totalStudents <= 7000)
        {
            return minPrizePerTrophy + prizeStep * 6;
        }
        else if (totalStudents <= 8000)
        {
            return minPrizePerTrophy + prizeStep * 7;
        }
        else
        {
            // Increase for every 1000 students above 8000
            return minPrizePerTrophy + prizeStep * 8 + (totalStudents - 8000) / 1000 * prizeStep;
        }
    }

    /// <summary>
    /// Calculates income gained by sports stadiums
    /// </summary>
    /// <param name="totalWinnings">The total amount of winnings</param>
    /// <param name="ticketIncome">The total amount of ticket incomes</param>
    /// <param name="income">The total amount of earnings</param>
    public void CalculateVarsityIncome(out ulong totalWinnings, out ulong totalTicketIncome, out ulong totalIncome)
    {
        // Sums the current year's winnings and ticket income over all five sports.
        totalWinnings = 0;
        totalTicketIncome = 0;

        for (int m = 0; m < (int)SportIndex.Count; m++)
        {
            byte wins = 0;
            byte losses = 0;
            byte cancelled = 0;
            ulong matchIncome = 0;
            ulong ticketIncome = 0;

            // The other tallies read here are not used by this method.
            m_ledger.ReadVarsitySportsData(AcademicYear.Current, (SportIndex)m,
                ref wins, ref losses, ref cancelled, ref matchIncome, ref ticketIncome);

            totalWinnings += matchIncome;
            totalTicketIncome += ticketIncome;
        }

        // The total is the sum of the two sums.
        totalIncome = totalWinnings + totalTicketIncome;
    }

    public int CalculateCheerleadingAttractivenessBonus()
    {
        // The bonus is the budget times 0.05, rounded: a budget of 100 gives 5.
        float PARK_CHEERLEADERS_ATTRACTIVENESS_FACTOR = 0.05f;

        float bonus = m_cheerleadingBudget * PARK_CHEERLEADERS_ATTRACTIVENESS_FACTOR;

        return Mathf.RoundToInt(bonus);
    }

    /// <summary>
    /// Calculates the actual varsity department attractiveness perdictor breakdown
    /// </summary>
    /// <param name="wins">Match victories bonus</param>
    /// <param name="losses">Match losses defalct</param>
    /// <param name="cheerleading">Cheerleading performance bonus</param>
    /// <param name="trophies">Trophy, yearly bonus</param>
    /// <param name="sports">Total varsity arenas attractiveness</param>
    /// <param name="total">Grand total</param>
    public void CalculateVarsityAttractiveness(out int wins, out int losses, out int cheerleading, out int trophies, out int sports, out int total)
    {
        // The tallies are declared once outside the loop and passed by ref for every sport.
        byte winsTally = 0;
        byte lossesTally = 0;
        byte cancelledTally = 0;
        ulong income = 0;
        ulong tickets = 0;

        // Get the variables
        for (int m = 0; m < (int)SportIndex.Count; m++)
        {
            m_ledger.ReadVarsitySportsData(AcademicYear.Current, (SportIndex)m, ref winsTally, ref lossesTally, ref cancelledTally, ref income, ref tickets);
        }

        // Campus properties supply the per-match attractiveness value.
        DistrictParkProperties.CampusProperties campusProperties = Singleton<DistrictManager>.instance.m_properties.m_parkProperties.m_campusProperties;

        // Calculate scores
        wins = winsTally * campusProperties.m_attractivenessBonusPerMatchWon;
        losses = lossesTally * campusProperties.m_attractivenessBonusPerMatchWon;

        cheerleading = CalculateCheerleadingAttractivenessBonus();

        trophies = m_ledger.CalculateTrophyAttractivenessBonus();

        // Get the tally of active arenas
        sports = 0;
        Sports[] sportsList =
        {
            Sports.Baseball,
            Sports.Basketball,
            Sports.Football,
            Sports.Swimming,
            Sports.TrackAndField
        };

        for (int i = 0; i < sportsList.Length; ++i)
        {
            // A sport counts only if it is in m_sports and has at least one active arena, and it
            // adds CampusAttractiveness once however many arenas it has.
            if ((m_sports & sportsList[i]) != 0 && GetActiveArenas(DistrictPark.SportsToSportsIndex(sportsList[i])).m_size != 0)
            {
                sports += VarsitySportsArenaAI.CampusAttractiveness;
            }
        }

        // Losses are subtracted from the sum of the other four parts.
        total = wins + cheerleading + trophies + sports - losses;
    }

    /// <summary>
    /// Calculates coaching staff's salary
    /// </summary>
    /// <returns>The staff's wages (in-game)</returns>
    public int CalculateCoachingStaffCost()
    {
        // Each coach costs 1000, times 100 afterwards: 3 coaches give 300000.
        int coachWage = 1000;
        int cost = 0;
        for (int i = 0; i < m_coachCount; i++)
        {
            cost += coachWage;
        }
        cost *= 100;

        return cost;
    }

    /// <summary>
    /// Calculates the amoung required for keeping the whole policy setup for the campus
    /// </summary>
    /// <returns></returns>
    public uint CalculatePolicyExpenses()
    {
        // Healthcare costs 5 and free lunch 1 per student: 1000 students with both cost 6000.
        uint policyCost = 0;

        DistrictPolicies.Park p = this.m_parkPolicies;
        if ((p & DistrictPolicies.Park.StudentHealthcare) != 0)
        {
            policyCost += 5 * m_studentCount;
        }

        if ((p & DistrictPolicies.Park.FreeLunch) != 0)
        {
            policyCost += 1 * m_studentCount;
        }

        return policyCost;
    }

    public ulong FetchArenasUpkeep()
    {
        ulong upkeep = 0;

        // Get all summary info for all sports arenas
        for (int i = 0; i < (int)SportIndex.Count; ++i)
        {
            // Only active arenas are charged; a sport without any is skipped.
            FastList<ushort> arenas = GetActiveArenas((SportIndex)i);
            if (arenas == null || arenas.m_size == 0)
            {
                continue;
            }
            for (int j = 0; j < arenas.m_size; ++j)
            {
                // The buldingID for the arena
                ushort buildingID = arenas[j];

                // Arenas whose AI is not a VarsitySportsArenaAI add nothing.
                VarsitySportsArenaAI ai = Singleton<BuildingManager>.instance.m_buildings.m_buffer[buildingID].Info.m_buildingAI as VarsitySportsArenaAI;
                if (ai == null)
                {
                    continue;
                }

                upkeep += (ulong)ai.GetFinalAdjustedMaintenanceCost(buildingID, ref Singleton<BuildingManager>.instance.m_buildings.m_buffer[buildingID]);
            }
        }

        // The summed building cost is scaled by 16/10000 in integer arithmetic, rounding down, as
        // the campus panel scales the campus buildings' upkeep (0.0016).
        return upkeep * 16 / 10000;
    }

    /// <summary>
    /// Adds a new arena stadium to the campus' sports department pool
    /// </summary>
    /// <param name="sport">Type of stadium</param>
    /// <param name="arenaID">Building ID of reference</param>
    public void AddArena(SportIndex sport, ushort arenaID)
    {
        FastList<ushort> arenas;
        // A sport's list is created the first time an arena of that sport is added.
        if (!m_arenas.TryGetValue(sport, out arenas))
        {
            arenas = new FastList<ushort>();
            m_arenas.Add(sport, arenas);
        }
        // The ID is appended without a duplicate check, so adding the same arena twice lists it
        // twice.
        arenas.Add(arenaID);

        // HACK: basic check for one of each type of sports
        if (m_arenas.Count == (int)SportIndex.Count
            && Singleton<SimulationManager>.instance.m_metaData.m_disableAchievements != SimulationMetaData.MetaBool.True)
        {
            // The key count reaches 5 once every sport has had a list, even if ReleaseArena later
            // emptied one.
            ThreadHelper.dispatcher.Dispatch(delegate
            {
                if (!ColossalFramework.PlatformServices.PlatformService.achievements["VarsitySportsPatron"].achieved)
                {
                    ColossalFramework.PlatformServices.PlatformService.achievements["VarsitySportsPatron"].Unlock();
                }
            });
        }
    }

    /// <summary>
    /// Activates a new arena stadium to the campus' sports department pool and updates the status of all related systems
    /// </summary>
    /// <param name="sport">Type of stadium</param>
    /// <param name="arenaID">Building ID of reference</param>
    public void ActivateArena(SportIndex sport, ushort arenaID)
    {
        // The cheerleading bonus is taken before and after the change, and only the difference
        // goes into the static modifier.
        int prevCheerleadingBonus = CalculateCheerleadingAttractivenessBonus();

        FastList<ushort> arenas;
        if (!m_activeArenas.TryGetValue(sport, out arenas))
        {
            arenas = new FastList<ushort>();
            m_activeArenas.Add(sport, arenas);
        }
        arenas.Add(arenaID);

        //HACK: APPROXIMATED CHEERLEADER BONUS ATTRACTIVENESS
        int newCheerleadingBonus = CalculateCheerleadingAttractivenessBonus();
        int delta = newCheerleadingBonus - prevCheerleadingBonus;
        ModifyStaticAttractiveness(delta);
    }

    /// <summary>
    /// Removes a stadium for the campus sports pool without updating the value of the varsity department's attractiveness
    /// </summary>
    /// <param name="sport">Type of stadium</param>
    /// <param name="arenaID">Building ID of reference</param>
    public void ReleaseArena(SportIndex sport, ushort arenaID)
    {
        // Removes the arena only from the registered list; its entry in the active list, if any,
        // is left to DeactivateArena.
        FastList<ushort> arenas;
        if(m_arenas.TryGetValue(sport, out arenas))
        {
            arenas.Remove(arenaID);
        }
    }

    /// <summary>
    /// Deactivates a stadium on the campus sports pool and updates the status of all related systems
    /// </summary>
    /// <param name="sport">Type of stadium</param>
    /// <param name="arenaID">Building ID of reference</param>
    public void DeactivateArena(SportIndex sport, ushort arenaID)
    {
        // Same before-and-after difference as ActivateArena, with the arena removed from the
        // active list.
        int prevCheerleadingBonus = CalculateCheerleadingAttractivenessBonus();

        FastList<ushort> arenas;
        if (m_activeArenas.TryGetValue(sport, out arenas))
        {
            arenas.Remove(arenaID);
        }

        //HACK: APPROXIMATED CHEERLEADER BONUS ATTRACTIVENESS
        int newCheerleadingBonus = CalculateCheerleadingAttractivenessBonus();
        int delta = newCheerleadingBonus - prevCheerleadingBonus;
        ModifyStaticAttractiveness(delta);
    }

    /// <summary>
    /// Gets the arenas available for a given type of sport
    /// </summary>
    /// <param name="sport">The type of sport</param>
    /// <returns>All buildings available</returns>
    public FastList<ushort> GetArenas(SportIndex sport)
    {
        FastList<ushort> arenas;
        if (!m_arenas.TryGetValue(sport, out arenas))
        {
            // The empty list is new on every call and is not stored, so items added to it are
            // lost.
            return new FastList<ushort>();
        }

        return arenas;
    }

    /// <summary>
    /// Gets the active arenas for a given type of sport
    /// </summary>
    /// <param name="sport">The type of sport</param>
    /// <returns>All buildings available</returns>
    public FastList<ushort> GetActiveArenas(SportIndex sport)
    {
        FastList<ushort> arenas;
        if (!m_activeArenas.TryGetValue(sport, out arenas))
        {
            return new FastList<ushort>();
        }

        return arenas;
    }

    /// <summary>
    /// Gets the number of all varsity sports arenas on campus
    /// </summary>
    /// <returns></returns>
    public int GetArenasCount()
    {
        // Counts every registered arena, active or not.
        int buildingCount = 0;

        for (int i = 0; i < (int)SportIndex.Count; ++i)
        {
            FastList<ushort> arenas = GetArenas((SportIndex)i);

            buildingCount += arenas.m_size;
        }

        return buildingCount;
    }

    /// <summary>
    /// Gets the number of active varsity sports arenas on campus
    /// </summary>
    /// <returns></returns>
    public int GetActiveArenasCount()
    {
        // Counts only active arenas; this is the count that scales cheerleading and policy costs.
        int buildingCount = 0;

        for (int i = 0; i < (int)SportIndex.Count; ++i)
        {
            FastList<ushort> arenas = GetActiveArenas((SportIndex)i);

            buildingCount += arenas.m_size;
        }

        return buildingCount;
    }

    /// <summary>
    /// Recounted from zero on every campus step, so it always reflects the latest step.
    /// </summary>
    public uint m_studentCount;
    public uint m_studentCapacity;
    /// <summary>
    /// Sum kept by ActivateCampusBuilding and DeactivateCampusBuilding, floored at 0.
    /// </summary>
    public uint m_campusBuildingAttractiveness;
    public AcademicWorksData m_academicWorksData;
    public DistrictYearReportData m_currentYearReportData;
    public DistrictYearReportData m_lastYearReportData;
    public DistrictYearReportData m_secondLastYearReportData;
    /// <summary>
    /// Year records, toga party seed, match results and trophies; replaced by ResetCampus.
    /// </summary>
    public DistrictYearReportLedger m_ledger;
    public bool m_isMainCampus;
    /// <summary>
    /// Work type granted for the year; 0 means none, and year end turns it into a work and clears
    /// it.
    /// </summary>
    public byte m_grantType;
    public byte m_academicStaffCount;
    /// <summary>
    /// Staff effect built up over the year, kept in 0..1 and reset at year end.
    /// </summary>
    public float m_academicStaffAccumulation;
    /// <summary>
    /// Year progress seen on the last campus step, used to get each step's progress delta.
    /// </summary>
    public float m_previousYearProgress;
    public int m_campusBuildingCount;
    public byte m_coachCount;
    public int m_cheerleadingBudget;
    /// <summary>
    /// Hire time per coach; GetWinProbability reads one entry per coach.
    /// </summary>
    public DateTime[] m_coachHireTimes;
    public byte m_winProbability;
    public int m_varsityIdentityIndex;
    public Color32 m_varsityColor;
    public int m_lifetimeTrophies;
    /// <summary>
    /// Floored at 0; changed by arena activation and deactivation.
    /// </summary>
    public int m_staticVarsityAttractivenessModifier;
    /// <summary>
    /// Reset at year end to the trophy bonus; may go negative.
    /// </summary>
    public int m_dynamicVarsityAttractivenessModifier;
    public Sports m_sports;
    public bool m_hadCheerleadingBudget;
    /// <summary>
    /// One flag per away game of the running year; null until the first campus step of a year.
    /// </summary>
    public bool[] m_awayMatchesDone;
    /// <summary>
    /// Registered arenas per sport; must be allocated before AddArena, ReleaseArena or
    /// SetVarsityColor.
    /// </summary>
    public Dictionary<SportIndex, FastList<ushort>> m_arenas;  // Identified sport arenas so far
    /// <summary>
    /// Active arenas per sport; they scale upkeep, cheerleading and policy costs.
    /// </summary>
    public Dictionary<SportIndex, FastList<ushort>> m_activeArenas;  // Active arenas so far
    /// <summary>
    /// Venue chosen by FindPartyBuilding, 0 when none; EndTogaParty resets it.
    /// </summary>
    public ushort m_partyVenue;
    public byte m_goingToParty;
    public byte m_arrivedAtParty;


    #region Members
    public DistrictAreaResourceData m_grainData;
    public DistrictAreaResourceData m_logsData;
    public DistrictAreaResourceData m_oreData;
    public DistrictAreaResourceData m_oilData;
    public DistrictAreaResourceData m_animalProductsData;
    public DistrictAreaResourceData m_floursData;
    public DistrictAreaResourceData m_paperData;
    public DistrictAreaResourceData m_planedTimberData;
    public DistrictAreaResourceData m_petroleumData;
    public DistrictAreaResourceData m_plasticsData;
    public DistrictAreaResourceData m_glassData;
    public DistrictAreaResourceData m_metalsData;
    public DistrictAreaResourceData m_luxuryProductsData;

    public Vector3 m_nameLocation;
    public Vector2 m_nameSize;
    public ulong m_randomSeed;
    public Flags m_flags;
    /// <summary>
    /// Event policies, including one team ad bit.
    /// </summary>
    public DistrictPolicies.Event m_eventPolicies;
    public DistrictPolicies.Park m_parkPolicies;
    /// <summary>
    /// Policies that acted during the current step; CheckPolicies reads and clears this.
    /// </summary>
    public DistrictPolicies.Park m_parkPoliciesEffect;
    /// <summary>
    /// Area measure that sizeInCells scales into grid cells.
    /// </summary>
    public uint m_totalAlpha;
    /// <summary>
    /// Cumulative visitor total checked against level-up requirements.
    /// </summary>
    public uint m_totalVisitorCount;
    public uint m_lastVisitorCount;
    public uint m_tempTicketIncome;
    public uint m_finalTicketIncome;
    public uint m_treeCount;
    public uint m_decorationCount;
    public uint m_decorationCount2;
    /// <summary>
    /// Cumulative production counted only while the main gate is active.
    /// </summary>
    public ulong m_totalProductionAmount;
    public ushort m_tempEntertainmentAccumulation;
    public ushort m_finalEntertainmentAccumulation;
    public ushort m_tempAttractivenessAccumulation;
    public ushort m_finalAttractivenessAccumulation;
    public ushort m_mainGate;
    public ushort m_randomGate;
    /// <summary>
    /// Park condition in 0..65535, lowered each step by deterioration.
    /// </summary>
    public ushort m_condition;
    public ushort m_ticketPrice;
    public ushort m_tempResidentCount;
    public ushort m_finalResidentCount;
    public ushort m_tempTouristCount;
    public ushort m_finalTouristCount;
    public ushort m_tempVisitorCapacity;
    public ushort m_finalVisitorCapacity;
    public ushort m_tempMainCapacity;
    public ushort m_finalMainCapacity;
    public ushort m_tempWorkerCount;
    public ushort m_finalWorkerCount;
    public ushort m_propCount;
    public ParkType m_parkType;
    public ParkLevel m_parkLevel;
    public byte m_tempGateCount;
    public byte m_finalGateCount;
    /// <summary>
    /// Nights counted toward special mode, capped at 7.
    /// </summary>
    public byte m_dayNightCount;
    /// <summary>
    /// Percentage feedback factor for spreading entertainment, kept in 1..255 after each update.
    /// </summary>
    public byte m_areaFactor;
    public byte m_tempWorkEfficiencyDelta;
    public byte m_tempStorageDelta;
    public byte m_finalWorkEfficiencyDelta;
    public byte m_finalStorageDelta;
    #endregion
}
