// Stand-in for the engine's Input: there is no input device, so nothing is pressed and the axes are at rest.
namespace UnityEngine
{
	public static class Input
	{
		public static Vector3 mousePosition { get; set; }

		public static bool GetKey(KeyCode key)
		{
			return false;
		}

		public static float GetAxis(string axisName)
		{
			return 0f;
		}
	}
}
