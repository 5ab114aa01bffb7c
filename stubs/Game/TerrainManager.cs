// Stand-in for the game's terrain (height map, water simulation, surface textures): a flat map at height 0 with no water.
using System.Collections;
using ColossalFramework;
using UnityEngine;

public class TerrainManager : SimulationManagerBase<TerrainManager, TerrainProperties>
{
	/// <summary>
	/// The ground height at a point, raised to the water surface where there is water: 0 everywhere.
	/// </summary>
	public float SampleRawHeightSmoothWithWater(Vector3 worldPos, bool timeLerp, float waterOffset)
	{
		return 0f;
	}

	/// <summary>
	/// The water surface height at a point, or the ground height where it is dry: 0 everywhere.
	/// </summary>
	public float WaterLevel(Vector2 position)
	{
		return 0f;
	}

	/// <summary>
	/// The height map that covers a point and how to map world positions onto it: the flat map has
	/// no height map texture.
	/// </summary>
	public void GetHeightMapping(Vector3 worldPos, out Texture heightMap, out Vector4 heightMapping, out Vector4 surfaceMapping)
	{
		heightMap = null;
		heightMapping = Vector4.zero;
		surfaceMapping = Vector4.zero;
	}
}

/// <summary>
/// The terrain's settings from the scene.
/// </summary>
public class TerrainProperties : MonoBehaviour
{
	public int m_dirtPrice;

	/// <summary>
	/// Hands itself to the manager while the level loads.
	/// </summary>
	private void Awake()
	{
		Singleton<LoadingManager>.instance.QueueLoadingAction(InitializeProperties());
	}

	private IEnumerator InitializeProperties()
	{
		Singleton<TerrainManager>.instance.InitializeProperties(this);
		yield return 0;
	}

	private void OnDestroy()
	{
		if (Singleton<TerrainManager>.exists)
		{
			Singleton<TerrainManager>.instance.DestroyProperties(this);
		}
	}
}

/// <summary>
/// A changed rectangle of the terrain; the flat map never changes, so none is ever made.
/// </summary>
public class TerrainArea
{
}
