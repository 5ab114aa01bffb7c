/*
 * Holds one static registry per prefab type: a list whose position is each prefab's index, and a
 * name dictionary that also maps replaced names. InitializePrefabs registers the whole array
 * before initializing any prefab, so every prefab of the array can be found by name or index when
 * InitializePrefab runs. DestroyPrefabs nulls the list slot instead of removing it, so the other
 * prefabs keep their indices.
 */
using System.Collections.Generic;
using ColossalFramework;
using UnityEngine;

/// <summary>
/// The loaded prefabs of one kind. A collection object hands in its prefabs while loading; each
/// gets its index and is initialized. A prefab that replaces others takes their names too.
/// </summary>
public static class PrefabCollection<T> where T : PrefabInfo
{
	private static readonly List<T> m_prefabs = new List<T>();

	private static readonly Dictionary<string, T> m_prefabDict = new Dictionary<string, T>();

	public static void InitializePrefabs(string collection, T[] prefabs, string[] replaces)
	{
		if (prefabs == null)
		{
			return;
		}
		for (int i = 0; i < prefabs.Length; i++)
		{
			T prefab = prefabs[i];
			// A null, or a name already known (replaced names included), is skipped, so the first
			// prefab to claim a name keeps it.
			if (prefab == null || m_prefabDict.ContainsKey(prefab.gameObject.name))
			{
				continue;
			}
			prefab.m_prefabDataIndex = m_prefabs.Count;
			m_prefabs.Add(prefab);
			m_prefabDict[prefab.gameObject.name] = prefab;
			// replaces runs parallel to prefabs: an entry "A, B" maps both A and B to this prefab
			// and overwrites any earlier holder of those names.
			if (replaces != null && i < replaces.Length && !string.IsNullOrEmpty(replaces[i]))
			{
				foreach (string replaced in replaces[i].Split(','))
				{
					m_prefabDict[replaced.Trim()] = prefab;
				}
			}
		}
		for (int j = 0; j < prefabs.Length; j++)
		{
			T prefab = prefabs[j];
			// A PrefabException is only logged and leaves the prefab uninitialized, so the rest of
			// the array still loads.
			if (prefab != null && !prefab.m_prefabInitialized && prefab.m_prefabDataIndex >= 0)
			{
				try
				{
					prefab.InitializePrefab();
					prefab.m_prefabInitialized = true;
				}
				catch (PrefabException ex)
				{
					CODebugBase<LogChannel>.Error(LogChannel.Core, collection + ": " + prefab.gameObject.name + ": " + ex.Message);
				}
			}
		}
	}

	public static void DestroyPrefabs(string collection, T[] prefabs, string[] replaces)
	{
		if (prefabs == null)
		{
			return;
		}
		for (int i = 0; i < prefabs.Length; i++)
		{
			T prefab = prefabs[i];
			if (prefab == null || prefab.m_prefabDataIndex < 0 || m_prefabs[prefab.m_prefabDataIndex] != prefab)
			{
				continue;
			}
			if (prefab.m_prefabInitialized)
			{
				prefab.DestroyPrefab();
				prefab.m_prefabInitialized = false;
			}
			m_prefabs[prefab.m_prefabDataIndex] = null;
			// The dictionary is copied first because entries are removed while iterating.
			foreach (KeyValuePair<string, T> entry in new List<KeyValuePair<string, T>>(m_prefabDict))
			{
				if (entry.Value == prefab)
				{
					m_prefabDict.Remove(entry.Key);
				}
			}
			prefab.m_prefabDataIndex = -1;
		}
	}

	public static int LoadedCount()
	{
		return m_prefabs.Count;
	}

	public static T GetPrefab(uint index)
	{
		// An index past the end, or a destroyed slot, gives null.
		return index < (uint)m_prefabs.Count ? m_prefabs[(int)index] : null;
	}

	public static T GetLoaded(uint index)
	{
		return GetPrefab(index);
	}

	public static T FindLoaded(string name)
	{
		T prefab;
		return name != null && m_prefabDict.TryGetValue(name, out prefab) ? prefab : null;
	}

	public static string PrefabName(uint index)
	{
		T prefab = GetPrefab(index);
		return prefab != null ? prefab.gameObject.name : null;
	}
}
