// Stand-in for the engine's Cursor: a visible cursor unless a caller hides it.
namespace UnityEngine
{
	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}
}
