/*
 * Holds the state the simulation keeps for each event: money totals, frame stamps, counters and a
 * bit set of lifecycle flags. The prefab is kept as a 16-bit index and resolved on demand through
 * Info, and StartTime turns the stored start frame into game time.
 */
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.Math;
using ColossalFramework.UI;
using System;
using UnityEngine;

public struct EventData
{
    public ulong m_rewardMoney;
    public ulong m_totalReward;
    public ulong m_ticketMoney;
    public ulong m_totalTicket;
    public ulong m_customSeed;
    public EventData.Flags m_flags;
    public Color32 m_color;
    public uint m_createdFrame;
    public uint m_startFrame;
    public uint m_expireFrame;
    public ushort m_infoIndex;
    public ushort m_building;
    public ushort m_nextBuildingEvent;
    public ushort m_ticketPrice;
    public ushort m_successCount;
    public ushort m_failureCount;
    public ushort m_securityBudget;
    public short m_popularityDelta;
    public float m_togaPartyStartTime1;
    public float m_togaPartyStartTime2;

    public EventInfo Info
    {
        get
        {
            return PrefabCollection<EventInfo>.GetPrefab(this.m_infoIndex);
        }
        set
        {
            // Clamps the prefab data index into 0..65535 so it fits the ushort field; an index of
            // -1 is stored as 0, and one above 65535 is stored as 65535.
            this.m_infoIndex = (ushort)Mathf.Clamp(value.m_prefabDataIndex, 0, ushort.MaxValue);
        }
    }

    public DateTime StartTime
    {
        get
        {
            return Singleton<SimulationManager>.instance.FrameToTime(this.m_startFrame);
        }
    }

    /// <summary>
    /// Each value is a separate bit, so an event can carry several states at once, and code tests
    /// them with masks such as Preparing | Active.
    /// </summary>
    [Flags]
    public enum Flags
    {
        None = 0,
        Created = 1,
        Deleted = 2,
        Success = 4,
        Failure = 8,
        Preparing = 16, // 0x00000010
        Active = 32, // 0x00000020
        Expired = 64, // 0x00000040
        Completed = 128, // 0x00000080
        Disorganizing = 256, // 0x00000100
        Cancelled = 512, // 0x00000200
        CustomSeed = 1024, // 0x00000400
        CustomName = 2048, // 0x00000800
        Ready = 4096, // 0x00001000
        Loading = 8192, // 0x00002000
    }
}
