using System;
using UnityEngine;

/// <summary>
/// A disaster prefab: its behaviour (the DisasterAI component beside it), the marker that shows
/// its target, and the cooldown between two disasters that the player starts.
/// </summary>
public class DisasterInfo : PrefabInfo
{
	public Color m_markerColor = Color.white;

	public Mesh m_markerMesh;

	public uint m_cooldownFrames;

	[NonSerialized]
	public DisasterAI m_disasterAI;

	/// <summary>
	/// The frame the player last started one of these; 0 when never.
	/// </summary>
	[NonSerialized]
	public uint m_lastSpawnFrame;

	public override void InitializePrefab()
	{
		base.InitializePrefab();
		m_disasterAI = GetComponent<DisasterAI>();
		if (m_disasterAI == null)
		{
			throw new PrefabException(this, "AI missing");
		}
		m_disasterAI.m_info = this;
		m_disasterAI.InitializeAI();
	}

	public override void DestroyPrefab()
	{
		if (m_disasterAI != null)
		{
			m_disasterAI.ReleaseAI();
			m_disasterAI.m_info = null;
			m_disasterAI = null;
		}
		base.DestroyPrefab();
	}

	public override PrefabAI GetAI()
	{
		return m_disasterAI;
	}
}
