// Stand-in for the engine's Application: the player is running.
namespace UnityEngine
{
	public static class Application
	{
		public static bool isPlaying { get; set; } = true;
	}
}
