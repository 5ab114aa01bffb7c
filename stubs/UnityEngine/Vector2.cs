// Stand-in for the engine's Vector2: a 2D vector.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Vector2 : IEquatable<Vector2>
	{
		public float x;

		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }

		public static Vector2 one { get { return new Vector2(1f, 1f); } }

		/// <summary>
		/// Fields are compared exactly, while Unity also offers an == that allows a small
		/// tolerance.
		/// </summary>
		public bool Equals(Vector2 other) { return x.Equals(other.x) && y.Equals(other.y); }

		public override bool Equals(object other) { return other is Vector2 && Equals((Vector2)other); }

		public override int GetHashCode() { return HashCode.Combine(x, y); }

		public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
	}
}
