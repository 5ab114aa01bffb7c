// Stand-in for the engine's Mesh: keeps its vertex data and bounds (nothing is uploaded or drawn).
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		/// <summary>
		/// These getters give back the stored arrays themselves, while Unity returns a new copy on
		/// each get.
		/// </summary>
		public Vector3[] vertices { get; set; } = new Vector3[0];

		public Vector3[] normals { get; set; } = new Vector3[0];

		public Vector4[] tangents { get; set; } = new Vector4[0];

		public Vector2[] uv { get; set; } = new Vector2[0];

		public Color32[] colors32 { get; set; } = new Color32[0];

		public int[] triangles { get; set; } = new int[0];

		public Bounds bounds { get; set; }

		public void Clear()
		{
			vertices = new Vector3[0];
			normals = new Vector3[0];
			tangents = new Vector4[0];
			uv = new Vector2[0];
			colors32 = new Color32[0];
			triangles = new int[0];
			bounds = default(Bounds);
		}

		public void RecalculateBounds()
		{
			if (vertices.Length == 0)
			{
				bounds = default(Bounds);
				return;
			}
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 vertex in vertices)
			{
				b.Encapsulate(vertex);
			}
			bounds = b;
		}
	}
}
