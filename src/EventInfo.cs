/*
 * Describes one kind of event as a prefab and ties it to the EventAI component on the same object.
 * Initialization finds that component, points it back at this info and initializes it; destruction
 * releases it before the base prefab teardown.
 */
using ColossalFramework;
using System;
using UnityEngine;

public class EventInfo : PrefabInfo
{
    public EventManager.EventType m_type;
    public EventManager.EventGroup m_group;
    public MilestoneInfo m_UnlockMilestone;
    [NonSerialized]
    public EventAI m_eventAI;
    [NonSerialized]
    public int m_popularityOffset;
    [NonSerialized]
    public int m_ticketPriceOffset;

    public override void InitializePrefab()
    {
        base.InitializePrefab();
        // Returns early when an AI is already attached, so a second InitializePrefab call does not
        // initialize the AI again.
        if (this.m_eventAI != null)
            return;
        this.m_eventAI = this.GetComponent<EventAI>();
        this.m_eventAI.m_info = this;
        this.m_eventAI.InitializeAI();
    }

    public override void DestroyPrefab()
    {
        // The AI is released and cleared before base teardown, so a later InitializePrefab fetches
        // and initializes it afresh.
        if (this.m_eventAI != null)
        {
            this.m_eventAI.ReleaseAI();
            this.m_eventAI = null;
        }
        base.DestroyPrefab();
    }

    public void CheckUnlocking()
    {
        MilestoneInfo unlockMilestone = this.m_UnlockMilestone;
        if ((object)unlockMilestone == null)
            return;
        Singleton<UnlockManager>.instance.CheckMilestone(unlockMilestone, false, false);
    }

    public override PrefabAI GetAI()
    {
        return this.m_eventAI;
    }

    public bool HasModifiedTypeData()
    {
        return this.m_popularityOffset != 0 || this.m_ticketPriceOffset != 0;
    }
}
