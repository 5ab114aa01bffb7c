// Stand-in for the engine's Input: nothing is pressed and the axes are at rest unless a caller sets them.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();

		private static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; set; }

		public static bool GetKey(KeyCode key)
		{
			return s_held.Contains(key);
		}

		public static float GetAxis(string axisName)
		{
			float value;
			return s_axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		// Holds or releases a key (the device's part).
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed)
			{
				s_held.Add(key);
			}
			else
			{
				s_held.Remove(key);
			}
		}

		public static void SetAxis(string axisName, float value)
		{
			s_axes[axisName] = value;
		}
	}
}
