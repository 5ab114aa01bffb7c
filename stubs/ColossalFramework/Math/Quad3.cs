// Stand-in for the framework's Quad3: four corners in space, in order around the quad.
using UnityEngine;

namespace ColossalFramework.Math
{
	public struct Quad3
	{
		public Vector3 a;

		public Vector3 b;

		public Vector3 c;

		public Vector3 d;
	}
}
