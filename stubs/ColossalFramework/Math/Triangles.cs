// Stand-in for the framework's triangle helpers: Triangle2.Area and Triangle3.Area.
using UnityEngine;

namespace ColossalFramework.Math
{
	public static class Triangle2
	{
		public static float Area(Vector2 a, Vector2 b, Vector2 c)
		{
			return Mathf.Abs((b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y)) * 0.5f;
		}
	}

	public static class Triangle3
	{
		public static float Area(Vector3 a, Vector3 b, Vector3 c)
		{
			return Vector3.Cross(b - a, c - a).magnitude * 0.5f;
		}
	}
}
