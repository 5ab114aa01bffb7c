// Stand-in for the framework's VectorUtils: vector helpers on the ground plane (x, z).
using UnityEngine;

namespace ColossalFramework.Math
{
	public static class VectorUtils
	{
		public static Vector2 XZ(Vector3 v)
		{
			return new Vector2(v.x, v.z);
		}
	}
}
