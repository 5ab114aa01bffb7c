// Stand-in for the engine's Graphics: draw calls draw nothing; Blit copies pixels between textures in memory.
namespace UnityEngine
{
	public static class Graphics
	{
		public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix)
		{
		}

		public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation)
		{
		}

		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties, bool castShadows, bool receiveShadows)
		{
		}

		// Copies source into dest, sampling the nearest pixel when the sizes differ.
		public static void Blit(Texture source, RenderTexture dest)
		{
			for (int y = 0; y < dest.height; y++)
			{
				for (int x = 0; x < dest.width; x++)
				{
					int sx = x * source.width / dest.width;
					int sy = y * source.height / dest.height;
					dest.m_pixels[y * dest.width + x] = source.m_pixels.Length != 0 ? source.m_pixels[sy * source.width + sx] : default(Color);
				}
			}
		}
	}
}
