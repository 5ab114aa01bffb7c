// Stand-in for the modding API's Expansion enum: the expansions whose content a loaded city may use.
namespace ICities
{
	[System.Flags]
	public enum Expansion
	{
		None = 0,
		NaturalDisasters = 1,
		Parks = 2,
		Industry = 4,
		Campuses = 8
	}
}
