/*
 * Registers this component's event prefabs with PrefabCollection<EventInfo> and unregisters them
 * when the component is destroyed. Awake does not register them directly but queues a coroutine
 * with the LoadingManager, which times the work under this object's name; OnDestroy undoes it with
 * the same name and arrays.
 */
using ColossalFramework;
using ColossalFramework.Globalization;
using System.Collections;
using UnityEngine;

public class EventCollection : MonoBehaviour
{
    public EventInfo[] m_prefabs;
    public string[] m_replacedNames;

    private void Awake()
    {
        LoadingManager.instance.QueueLoadingAction(EventCollection.InitializePrefabs(this.name, m_prefabs, m_replacedNames));
    }

    private void OnDestroy()
    {
        LoadingManager.instance.m_loadingProfilerMain.BeginLoading(this.name);
        PrefabCollection<EventInfo>.DestroyPrefabs(this.name, this.m_prefabs, this.m_replacedNames);
        LoadingManager.instance.m_loadingProfilerMain.EndLoading();
    }

    private static IEnumerator InitializePrefabs(string name, EventInfo[] prefabs, string[] replaces)
    {
        LoadingManager.instance.m_loadingProfilerMain.BeginLoading(name);
        PrefabCollection<EventInfo>.InitializePrefabs(name, prefabs, replaces);
        LoadingManager.instance.m_loadingProfilerMain.EndLoading();
        // The coroutine yields once after the synchronous registration, which ends the queued
        // action.
        yield return 0;
    }

}
