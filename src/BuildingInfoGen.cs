using UnityEngine;

/// <summary>
/// What is worked out from a building prefab's mesh: its bounds relative to the building's position.
/// </summary>
public class BuildingInfoGen
{
	public Vector3 m_min;

	public Vector3 m_max;
}
