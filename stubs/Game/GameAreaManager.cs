// Stand-in for the game's map tiles that a city buys: the map is 5x5 tiles of 1920 units centred on the origin, and a new city owns the centre tile.
using ColossalFramework;
using UnityEngine;

public class GameAreaManager : Singleton<GameAreaManager>
{
	public const int GRID_RESOLUTION = 5;

	public const float TILE_SIZE = 1920f;

	/// <summary>
	/// One entry a tile, row by row from the lowest z; not 0 where the city owns the tile.
	/// </summary>
	public int[] m_areaGrid;

	private void Awake()
	{
		m_areaGrid = new int[GRID_RESOLUTION * GRID_RESOLUTION];
		m_areaGrid[GRID_RESOLUTION * GRID_RESOLUTION / 2] = 1;
	}

	/// <summary>
	/// True when the square of half size minDistance around the point reaches a tile that the city
	/// does not own, or leaves the map.
	/// </summary>
	public bool PointOutOfArea(Vector3 p, float minDistance)
	{
		return !IsOwned(p.x - minDistance, p.z - minDistance) || !IsOwned(p.x + minDistance, p.z - minDistance) || !IsOwned(p.x - minDistance, p.z + minDistance) || !IsOwned(p.x + minDistance, p.z + minDistance);
	}

	private bool IsOwned(float x, float z)
	{
		int tileX = Mathf.FloorToInt(x / TILE_SIZE + GRID_RESOLUTION * 0.5f);
		int tileZ = Mathf.FloorToInt(z / TILE_SIZE + GRID_RESOLUTION * 0.5f);
		return tileX >= 0 && tileX < GRID_RESOLUTION && tileZ >= 0 && tileZ < GRID_RESOLUTION && m_areaGrid[tileZ * GRID_RESOLUTION + tileX] != 0;
	}
}
