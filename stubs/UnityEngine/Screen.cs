// Stand-in for the engine's Screen: the size of a display that nothing is drawn to.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; set; } = 1920;

		public static int height { get; set; } = 1080;
	}
}
