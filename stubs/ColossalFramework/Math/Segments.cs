// Stand-in for the framework's line segments: Segment1 (on a number line) and Segment3 (in space).
using UnityEngine;

namespace ColossalFramework.Math
{
	public static class Segment1
	{
		// Where p lies on a->b as a fraction t; true when 0 <= t <= 1.
		public static bool Intersect(float a, float b, float p, out float t)
		{
			if (a == b)
			{
				t = 0f;
				return false;
			}
			t = (p - a) / (b - a);
			return t >= 0f && t <= 1f;
		}
	}

	public struct Segment3
	{
		public Vector3 a;

		public Vector3 b;

		public Segment3(Vector3 a, Vector3 b)
		{
			this.a = a;
			this.b = b;
		}

		public float Length()
		{
			return Vector3.Distance(a, b);
		}

		public Vector3 Position(float t)
		{
			return a + (b - a) * t;
		}
	}
}
