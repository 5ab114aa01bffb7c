/*
 * Enabled tags register in a shared static list and leave it when disabled, so Find only sees
 * active objects.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tag that tutorials and shortcuts find things by.
/// </summary>
public class MonoTutorialTag : MonoBehaviour
{
	private static readonly List<MonoTutorialTag> m_Tags = new List<MonoTutorialTag>();

	public string tutorialTag { get; set; }

	protected virtual void OnEnable()
	{
		m_Tags.Add(this);
	}

	protected virtual void OnDisable()
	{
		m_Tags.Remove(this);
	}

	/// <summary>
	/// Searches in enable order and returns the first exact match, or null when no enabled tag
	/// matches.
	/// </summary>
	public static MonoTutorialTag Find(string tag)
	{
		foreach (MonoTutorialTag item in m_Tags)
		{
			if (item.tutorialTag == tag)
			{
				return item;
			}
		}
		return null;
	}
}
