// Stand-in for the game's power grid: the new map has no power plants or lines, so no electricity is supplied.
using ColossalFramework;
using UnityEngine;

public class ElectricityManager : Singleton<ElectricityManager>
{
	public int TryFetchElectricity(Vector3 pos, int rate, int max)
	{
		return 0;
	}
}
