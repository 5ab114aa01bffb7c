// Stand-in for the game's vehicle prefab: only the vehicle kinds that roads and paths are filtered by; no vehicles run.
using System;

public class VehicleInfo : PrefabInfo
{
	[Flags]
	public enum VehicleType
	{
		None = 0,
		Car = 1
	}
}
