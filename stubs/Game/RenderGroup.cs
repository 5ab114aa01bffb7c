// Stand-in for the game's render groups: the vertex data that combined meshes are built from.
using System;
using UnityEngine;

public class RenderGroup
{
	[Flags]
	public enum VertexArrays
	{
		Vertices = 1,
		Normals = 2,
		Tangents = 4,
		Uvs = 8,
		Colors = 16
	}

	/// <summary>
	/// Vertex arrays of the asked kinds, sized for a mesh; PopulateMesh hands them to a mesh.
	/// </summary>
	public class MeshData
	{
		public Vector3[] m_vertices;

		public Vector3[] m_normals;

		public Vector4[] m_tangents;

		public Vector2[] m_uvs;

		public Color32[] m_colors;

		public int[] m_triangles;

		public MeshData(VertexArrays arrays, int vertexCount, int triangleCount)
		{
			m_vertices = ((arrays & VertexArrays.Vertices) == 0) ? null : new Vector3[vertexCount];
			m_normals = ((arrays & VertexArrays.Normals) == 0) ? null : new Vector3[vertexCount];
			m_tangents = ((arrays & VertexArrays.Tangents) == 0) ? null : new Vector4[vertexCount];
			m_uvs = ((arrays & VertexArrays.Uvs) == 0) ? null : new Vector2[vertexCount];
			m_colors = ((arrays & VertexArrays.Colors) == 0) ? null : new Color32[vertexCount];
			m_triangles = new int[triangleCount];
		}

		public void PopulateMesh(Mesh mesh)
		{
			mesh.Clear();
			mesh.vertices = m_vertices ?? new Vector3[0];
			mesh.normals = m_normals ?? new Vector3[0];
			mesh.tangents = m_tangents ?? new Vector4[0];
			mesh.uv = m_uvs ?? new Vector2[0];
			mesh.colors32 = m_colors ?? new Color32[0];
			mesh.triangles = m_triangles;
			mesh.RecalculateBounds();
		}
	}
}
