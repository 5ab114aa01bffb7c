// Stand-in for the store's content-pack ownership: nothing is owned unless a test's own call (SetDLCOwned) sets it.
using System;

public static class SteamHelper
{
	public enum DLC
	{
		None = -1,
		DeluxeDLC,
		AfterDarkDLC,
		SnowFallDLC,
		Football,
		ModderPack1,
		Stadiums,
		NaturalDisastersDLC,
		ModderPack2,
		RadioStation1,
		OrientalBuildings,
		InMotionDLC,
		RadioStation2,
		MusicFestival,
		GreenCitiesDLC,
		ModderPack3,
		Christmas,
		RadioStation3,
		ParksDLC,
		RadioStation4,
		IndustryDLC,
		RadioStation5,
		RadioStation6,
		RadioStation7,
		ModderPack4,
		CampusDLC
	}

	/// <summary>
	/// One bit per pack, bit n for the pack of value n.
	/// </summary>
	[Flags]
	public enum DLC_BitMask : ulong
	{
		None = 0
	}

	private static ulong s_OwnedMask;

	public static void SetDLCOwned(DLC dlc, bool owned)
	{
		ulong bit = 1UL << (int)dlc;
		s_OwnedMask = owned ? (s_OwnedMask | bit) : (s_OwnedMask & ~bit);
	}

	public static bool IsDLCOwned(DLC dlc)
	{
		return dlc != DLC.None && (s_OwnedMask & (1UL << (int)dlc)) != 0;
	}

	/// <summary>
	/// Every listed pack is on sale; availability is not ownership.
	/// </summary>
	public static bool IsDLCAvailable(DLC dlc)
	{
		return dlc != DLC.None;
	}

	public static bool IsSomeStadiumDLCOwned()
	{
		return IsDLCOwned(DLC.Stadiums);
	}

	public static DLC_BitMask GetOwnedDLCMask()
	{
		return (DLC_BitMask)s_OwnedMask;
	}
}
