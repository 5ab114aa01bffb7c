// Stand-in for the UI toolkit's UIRenderData: pooled mesh data (vertices, normals, colours, uvs, triangles) that text is written into.
using System.Collections.Generic;
using UnityEngine;

namespace ColossalFramework.UI
{
	public class UIRenderData
	{
		private static readonly Stack<UIRenderData> s_Pool = new Stack<UIRenderData>();

		public PoolList<Vector3> vertices { get; } = new PoolList<Vector3>();

		public PoolList<Vector3> normals { get; } = new PoolList<Vector3>();

		public PoolList<Color32> colors { get; } = new PoolList<Color32>();

		public PoolList<Vector2> uvs { get; } = new PoolList<Vector2>();

		public PoolList<int> triangles { get; } = new PoolList<int>();

		public static UIRenderData Obtain()
		{
			lock (s_Pool)
			{
				return s_Pool.Count != 0 ? s_Pool.Pop() : new UIRenderData();
			}
		}

		public void Release()
		{
			Clear();
			lock (s_Pool)
			{
				s_Pool.Push(this);
			}
		}

		public void Clear()
		{
			vertices.Clear();
			normals.Clear();
			colors.Clear();
			uvs.Clear();
			triangles.Clear();
		}
	}
}
