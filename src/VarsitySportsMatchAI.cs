/*
 * Runs varsity sports matches: it chooses animation and audio states, ticket prices and win odds,
 * builds names and colors, and records outcomes. Most methods first ask IsCampusEvent whether the
 * host building lies in a campus park. If it does, they read that park's settings (ticket price,
 * coaches, cheerleading budget, varsity color, identity) and write to its ledger; otherwise they
 * fall back to the SportMatchAI base. Ticket takings build up in data.m_ticketMoney through
 * VisitorEnter and are booked by EndEvent or cleared by Cancel.
 */
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.Math;
using ColossalFramework.UI;
using System;
using System.Linq;
using UnityEngine;

public class VarsitySportsMatchAI : SportMatchAI
{
    public DistrictPark.SportIndex m_sport;

    public override void GetAnimationState(ushort eventID, ref EventData data, ref float active, ref int state, ref bool playActiveState, ref Color color1, ref Color color2)
    {
        // Colors are overwritten only when no info view is open, so info modes keep the colors
        // passed in.
        if (InfoManager.instance.CurrentMode == InfoManager.InfoMode.None)
        {
            color1 = data.m_color;
            color2 = GetOpponentColor(eventID, ref data);
        }

        // An event that is neither preparing, active nor disorganizing is drawn fully idle, with
        // active set to 0.
        if ((data.m_flags & (EventData.Flags.Preparing | EventData.Flags.Active | EventData.Flags.Disorganizing)) == EventData.Flags.None)
        {
            active = 0;
            state = 0;
        } 
        else if ((data.m_flags & (EventData.Flags.Active)) != EventData.Flags.None)
        {
            // The match runs m_eventDuration hours, so matchProgress is 0 at kickoff and 1 at the
            // end. With a 2 hour match, cheerleading lasts about the first 17%, roughly 20 minutes
            // of game time.
            uint durationFrames = (uint)Mathf.RoundToInt(m_eventDuration * SimulationManager.DAYTIME_HOUR_TO_FRAME);
            uint elapsedFrames = SimulationManager.instance.m_referenceFrameIndex - data.m_startFrame;
            float matchProgress = (float)elapsedFrames / (float)durationFrames;
            Vector3 position = BuildingManager.instance.m_buildings.m_buffer[data.m_building].m_position;
            byte park = DistrictManager.instance.GetPark(position);
            // Cheerleading happens only at a specific, non-generic campus; matches anywhere else
            // go straight to the plain active state 2.
            if (park != 0 && DistrictManager.instance.m_parks.m_buffer[park].IsCampus && DistrictManager.instance.m_parks.m_buffer[park].m_parkType != DistrictPark.ParkType.GenericCampus)
            {
                if (DistrictManager.instance.m_parks.m_buffer[park].m_cheerleadingBudget > 0 && matchProgress <= (0.17f))
                {
                    ///State 1 is cheerleading state
                    state = 1;
                }
                else
                {
                    state = 2;
                }
            }
            else
            {
                state = 2;
            }
        }
        else
        {
            // Preparing or disorganizing but not active: state stays 0 and the active animation is
            // switched off.
            state = 0;
            playActiveState = false;
        }
    }

    /// <summary>
    /// Returns whether the given clip should play now. During an active match the Cheerleader clip
    /// plays only in a cheerleading area and every other clip only outside one; nothing plays when
    /// the event is not active.
    /// </summary>
    public override bool GetAudioState(ushort eventID, ref EventData data, ref float volume, ref float maxDistance, ref AudioInfo clip)
    {
        maxDistance = 200;
        bool cheerleadingArea = false;
        if ((data.m_flags & (EventData.Flags.Active)) != EventData.Flags.None)
        {
            uint durationFrames = (uint)Mathf.RoundToInt(m_eventDuration * SimulationManager.DAYTIME_HOUR_TO_FRAME);
            uint elapsedFrames = SimulationManager.instance.m_referenceFrameIndex - data.m_startFrame;
            float matchProgress = (float)elapsedFrames / (float)durationFrames;
            // The cheer sound window covers the first 20% of the match, a little longer than the
            // 17% used for the animation state.
            if (matchProgress <= (0.2f))
            {

                Vector3 position = BuildingManager.instance.m_buildings.m_buffer[data.m_building].m_position;
                byte park = DistrictManager.instance.GetPark(position);
                if (park != 0 && DistrictManager.instance.m_parks.m_buffer[park].IsCampus 
                && DistrictManager.instance.m_parks.m_buffer[park].m_parkType != DistrictPark.ParkType.GenericCampus && DistrictManager.instance.m_parks.m_buffer[park].m_cheerleadingBudget > 0)
                {
                    cheerleadingArea = true;
                }
            }
        }

        return (data.m_flags & (EventData.Flags.Active)) != EventData.Flags.None && ((!cheerleadingArea && clip.name != "Cheerleader") || (clip.name == "Cheerleader" && cheerleadingArea));
    }

    public override int GetTicketPrice(ushort eventID, ref EventData data)
    {
        byte park;
        // Campus matches charge the park's own ticket price; others use the base price.
        return IsCampusEvent(eventID, ref data, out park) ? DistrictManager.instance.m_parks.m_buffer[park].m_ticketPrice : base.GetTicketPrice(eventID, ref data);
    }

    /// <summary>
    /// Builds a percentage chance from attendance, policy, price, coaching, cheerleading and
    /// merchandise, then clamps it to 0..100; non-campus matches use the base calculation.
    /// </summary>
    protected override float GetWinProbability(ushort eventID, ref EventData data)
    {
        byte park = 0;
        if(!IsCampusEvent(eventID, ref data, out park))
        {
            return base.GetWinProbability(eventID, ref data);
        }
        int otherCount = 0;
        int visitorCount;
        int capacity;
        CountVisitors(eventID, ref data, out visitorCount, out otherCount, out capacity);
        // Attendance term in integer math before the clamp: 300 visitors at capacity 500 give
        // 35100 / 500 = 70, while 100 visitors give 23, which is raised to the floor of 30. A
        // capacity of 0 is treated as 1.
        float result = Mathf.Clamp(visitorCount * 117 / Mathf.Max(1, capacity), 30, 70);
        
        BuildingManager buildingManager = ColossalFramework.Singleton<BuildingManager>.instance;
        if (data.m_building != 0)
        {
            DistrictManager districtManager = ColossalFramework.Singleton<DistrictManager>.instance;
            byte district = districtManager.GetDistrict(buildingManager.m_buildings.m_buffer[data.m_building].m_position);
            DistrictPolicies.Event eventPolicies = districtManager.m_districts.m_buffer[district].m_eventPolicies;
            if ((eventPolicies & DistrictPolicies.Event.SubsidizedYouth) != 0)
            {
                result += 10f;
            }
        }
        int ticketPrice = this.GetTicketPrice(eventID, ref data);
        // Price deviation as a rounded percentage of the prefab price m_ticketPrice, clamped to
        // ±30. Example: a price of 25 against 20 gives (2500 + 10) / 20 - 100 = 25.
        int priceDelta = Mathf.Clamp((ticketPrice * 100 + (m_ticketPrice >> 1)) / Mathf.Max(1, m_ticketPrice) - 100, -30,30);
        // Lower prices raise the chance and higher ones lower it, with a steeper slope beyond ±20.
        // The branches use integer division: a delta of 25 subtracts 7 + 5 / 2 = 9, a delta of -30
        // adds 7 - (-10) / 2 = 12, and a delta of 5 subtracts only 2.
        if (priceDelta < -20)
        {
            result += 7 - (20 + priceDelta) / 2;
        }
        else if (priceDelta < -10)
        {
            result += 5 - (10 + priceDelta) / 5;
        }
        else if (priceDelta < 10)
        {
            result -= priceDelta / 2;
        }
        else if (priceDelta < 20)
        {
            result -= 5 + (priceDelta - 10) / 5;
        }
        else
        {
            result -= 7 + (priceDelta - 20) / 2;
        }

        byte coachCount = DistrictManager.instance.m_parks.m_buffer[park].m_coachCount;
        float hiringBoost = 0;
        float hiringBoostPerDay = 0.0035714286f;
        // Each coach adds 0.0035714286 per full day since hiring, capped at 280 days, so one coach
        // contributes at most about 1.0 point; slots holding DateTime.MinValue are skipped.
        for (int i = 0; i < coachCount; i++)
        {
            DateTime sourceTime = DistrictManager.instance.m_parks.m_buffer[park].m_coachHireTimes[i];
            if (sourceTime == DateTime.MinValue)
            {
                continue;
            }
            float days = Mathf.Clamp((SimulationManager.instance.m_currentGameTime - sourceTime).Days, 0, 280);
            float daysBoost = days * hiringBoostPerDay;
            hiringBoost += daysBoost;

        }

        result += hiringBoost;
        float boostPerSpirit = 0.014f;

        // Each unit of cheerleading budget adds 0.014 points, so a budget of 100 adds 1.4.
        result += DistrictManager.instance.m_parks.m_buffer[park].m_cheerleadingBudget * boostPerSpirit;

        // Free fan merchandise at the park adds a flat 7 points before the final clamp.
        if (DistrictManager.instance.IsParkPolicySet(DistrictPolicies.Policies.FreeFanMerchandise, park))
        {
            result += 7;
        }

        return Mathf.Clamp(result, 0f, 100f);
    }


    public override void CreateEvent(ushort eventID, ref EventData data)
    {
        base.CreateEvent(eventID, ref data);
        byte park;
        Color color;
        // Campus teams use the park's varsity color; other matches get a random opaque RGB color.
        // Either color is then stored through SetColor.
        if (this.IsCampusEvent(eventID, ref data, out park))
        {
            color = DistrictManager.instance.m_parks.m_buffer[park].m_varsityColor;
        }
        else
        {
            Randomizer randomizer = SimulationManager.instance.m_randomizer;
            color = (Color)new Color32((byte)randomizer.Int32(255u), (byte)randomizer.Int32(255u), (byte)randomizer.Int32(255u), byte.MaxValue);
        }
        this.SetColor(eventID, ref data, color);
    }

    protected override void BeginEvent(ushort eventID, ref EventData data)
    {
        MessageManager.instance.TryCreateMessage("VARSITYSPORTSCHIRP_GENERIC", null, MessageManager.instance.GetRandomResidentID());
        base.BeginEvent(eventID, ref data);
    }

    protected override void EndEvent(ushort eventID, ref EventData data)
    {
        base.EndEvent(eventID, ref data);
        ColossalFramework.Singleton<EventManager>.instance.m_globalEventDataDirty = true;
        byte park;
        bool isCampus = this.IsCampusEvent(eventID, ref data, out park);
        // Ticket income is booked only for campus matches that took some money; takings from other
        // matches are not written to any ledger here.
        if (data.m_ticketMoney != 0UL && isCampus)
        {
            DistrictManager.instance.m_parks.m_buffer[park].m_ledger.WriteTicketsIncome(m_sport, data.m_ticketMoney);
        }
        
        // Success is tested before Failure, so an event carrying both flags records only the win.
        // Non-campus matches record neither result and post no chirp.
        if ((data.m_flags & EventData.Flags.Success) != EventData.Flags.None)
        {
            if (isCampus)
            {
                DistrictManager.instance.m_parks.m_buffer[park].m_ledger.WriteMatchWon(park, this.m_sport);
                MessageManager.instance.TryCreateMessage("VARSITYSPORTSCHIRP_WIN", null, MessageManager.instance.GetRandomResidentID());
            }
        } else if ((data.m_flags & EventData.Flags.Failure) != EventData.Flags.None && isCampus)
        {
            DistrictManager.instance.m_parks.m_buffer[park].m_ledger.WriteMatchLost(park, this.m_sport);
            MessageManager.instance.TryCreateMessage("VARSITYSPORTSCHIRP_LOSE", null, MessageManager.instance.GetRandomResidentID());
        }

        // A custom seed is generated after the outcome is recorded; GetOpponentName draws the
        // opponent from m_customSeed.
        GenerateCustomSeed(eventID, ref data);
    }

    protected override void Cancel(ushort eventID, ref EventData data)
    {
        base.Cancel(eventID, ref data);
        EventManager eventManager = ColossalFramework.Singleton<EventManager>.instance;
        // A cancelled match keeps no takings: m_ticketMoney is zeroed, and the campus ledger logs
        // a cancellation instead of income.
        data.m_ticketMoney = 0UL;
        eventManager.m_globalEventDataDirty = true;
        byte park;
        bool isCampus = this.IsCampusEvent(eventID, ref data, out park);
        if (isCampus)
            DistrictManager.instance.m_parks.m_buffer[park].m_ledger.WriteMatchCancelled(this.m_sport);
        ushort nextEvent = data.m_nextBuildingEvent;
        if (nextEvent != 0 && (eventManager.m_events.m_buffer[nextEvent].m_flags & EventData.Flags.Cancelled) != EventData.Flags.None)
        {
            EventInfo info = eventManager.m_events.m_buffer[nextEvent].Info;
            uint duration = (uint)Mathf.RoundToInt(info.m_eventAI.m_eventDuration * SimulationManager.DAYTIME_HOUR_TO_FRAME);
            uint currentFrameIndex = SimulationManager.instance.m_currentFrameIndex;
            uint endFrame = eventManager.m_events.m_buffer[nextEvent].m_startFrame + duration;
            if (currentFrameIndex < endFrame)
                ColossalFramework.Singleton<EventManager>.instance.ReleaseEvent(eventID);
        }
    }

    public override void VisitorEnter(ushort eventID, ref EventData data, ushort buildingID, uint citizenID)
    {
        // Only visitors entering the event's own building while it is preparing or active add the
        // current ticket price; EndEvent later books the sum.
        if (buildingID == data.m_building && (data.m_flags & (EventData.Flags.Preparing | EventData.Flags.Active)) != EventData.Flags.None)
            data.m_ticketMoney += (ulong)this.GetTicketPrice(eventID, ref data);
    }

    public override Color32 GetCitizenColor(ushort eventID, ref EventData data, uint citizen)
    {
        // Transparent black is returned only when the event is neither preparing nor active and
        // citizen is 0; otherwise the event color is used.
        if ((data.m_flags & (EventData.Flags.Preparing | EventData.Flags.Active)) == EventData.Flags.None && citizen == 0U)
            return new Color32(0, 0, 0, 0);
        return data.m_color;
    }

    public override Color32 GetBuildingColor(ushort eventID, ref EventData data)
    {
        return !m_allowChangeColor ? base.GetBuildingColor(eventID, ref data) : data.m_color;
    }

    public override string GetDefaultName(ushort eventID, ref EventData data)
    {
        return string.Format("{0} vs {1}", this.GetTeamName(eventID, ref data), this.GetOpponentName(eventID, ref data));
    }

    public override string GetTeamName(ushort eventID, ref EventData data)
    {
        if (m_info.m_prefabDataIndex != -1)
        {
            Vector3 position = BuildingManager.instance.m_buildings.m_buffer[data.m_building].m_position;
            byte park = DistrictManager.instance.GetPark(position);
            bool isCampus = park != 0 && DistrictManager.instance.m_parks.m_buffer[park].IsCampus;
            // The randomizer is seeded with the building ID, so a non-campus team keeps the same
            // identity on every call for that building.
            Randomizer randomizer = new Randomizer((int)data.m_building);
            string parkOrCityName = string.Empty;
            // Specific campuses are named after the park; generic campuses and non-campus
            // buildings use the city name, though a generic campus still takes its identity index
            // from the park.
            if (isCampus && DistrictManager.instance.m_parks.m_buffer[park].m_parkType != DistrictPark.ParkType.GenericCampus)
                parkOrCityName = DistrictManager.instance.GetParkName(park);
            else
                parkOrCityName = SimulationManager.instance.m_metaData.m_CityName;
            int identityIndex = isCampus ? DistrictManager.instance.m_parks.m_buffer[park].m_varsityIdentityIndex : randomizer.Int32(0, 6);
            string identity = Locale.Get("CAMPUSPANEL_VARSITYSPORTS_TEAMSUFFIX", DistrictPark.VARSITY_IDENTITIES[identityIndex]);
            return parkOrCityName + " " + identity;
        }
        return null;
    }

    public override string GetOpponentName(ushort eventID, ref EventData data)
    {
        if (this.m_info.m_prefabDataIndex != -1)
        {
            Randomizer randomizer;
            randomizer = new Randomizer();
            // Seeding from m_customSeed makes the opponent name repeatable for a given seed. The
            // city name is drawn before the identity index, so changing the order of these draws
            // changes the result.
            randomizer.seed = data.m_customSeed;
            string cityName = string.Empty;
            cityName = GenerateOpponentCityName(ref randomizer);
            int identityIndex = randomizer.Int32(7u);
            string identity = Locale.Get("CAMPUSPANEL_VARSITYSPORTS_TEAMSUFFIX", DistrictPark.VARSITY_IDENTITIES[identityIndex]);
            return cityName + " " + identity;
        }
        return null;
    }

    public override Color GetOpponentColor(ushort eventID, ref EventData data)
    {
        // The seed mixes start frame, building and event ID, so the opponent color stays fixed for
        // one event from frame to frame.
        Randomizer randomizer = new Randomizer(data.m_startFrame ^ data.m_building ^ eventID);
        int index = randomizer.Int32((uint)m_opponentColors.Length);
        Color ownColor = data.m_color;
        Color candidate = m_opponentColors[index];
        // The alternative lies half the palette away: with 8 colors, index 3 pairs with 7 and
        // index 6 with 2. Whichever has the larger summed RGB difference from the team color is
        // kept; on a tie the first pick stays.
        Color oppositeCandidate = m_opponentColors[(index + m_opponentColors.Length / 2) % m_opponentColors.Length];
        float distance = Mathf.Abs(candidate.r - ownColor.r) + Mathf.Abs(candidate.g - ownColor.g) + Mathf.Abs(candidate.b - ownColor.b);
        float oppositeDistance = Mathf.Abs(oppositeCandidate.r - ownColor.r) + Mathf.Abs(oppositeCandidate.g - ownColor.g) + Mathf.Abs(oppositeCandidate.b - ownColor.b);
        if (oppositeDistance > distance)
            candidate = oppositeCandidate;
        return candidate;
    }
}
