// Stand-in for the game's water, sewage and heating networks: the new map has no pipes, pumps or heating plants, so nothing is supplied or taken.
using ColossalFramework;
using UnityEngine;

public class WaterManager : Singleton<WaterManager>
{
	/// <summary>
	/// Heat fetched for a building at a point; correct tells whether a heating network reaches it.
	/// </summary>
	public int TryFetchHeating(Vector3 pos, int rate, int max, out bool connected)
	{
		connected = false;
		return 0;
	}

	/// <summary>
	/// Water fetched for a building at a point; pollution takes the pollution of what is fetched.
	/// </summary>
	public int TryFetchWater(Vector3 pos, int rate, int max, ref byte waterPollution)
	{
		return 0;
	}

	public int TryDumpSewage(Vector3 pos, int rate, int max)
	{
		return 0;
	}
}
