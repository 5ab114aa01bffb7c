// Stand-in for the engine's Time: frame count and clocks advanced by EngineLoop.RunFrame.
namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; set; } = 1f / 60f;

		public static float time { get; private set; }

		public static float realtimeSinceStartup { get; private set; }

		public static int frameCount { get; private set; }

		internal static void Advance()
		{
			frameCount++;
			time += deltaTime;
			realtimeSinceStartup += deltaTime;
		}
	}
}
