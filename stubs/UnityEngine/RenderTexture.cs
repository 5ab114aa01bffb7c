// Stand-in for the engine's RenderTexture: a render target kept as pixels in memory.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		private static readonly List<RenderTexture> s_pool = new List<RenderTexture>();

		public RenderTexture(int width, int height, int depth)
		{
			Allocate(width, height);
		}

		public static RenderTexture active { get; set; }

		/// <summary>
		/// Pooled textures are matched on size only, and depthBuffer is ignored, unlike Unity.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
		{
			foreach (RenderTexture texture in s_pool)
			{
				if (texture.width == width && texture.height == height)
				{
					s_pool.Remove(texture);
					return texture;
				}
			}
			return new RenderTexture(width, height, depthBuffer);
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			if (temp != null && !s_pool.Contains(temp))
			{
				s_pool.Add(temp);
			}
		}
	}
}
