// Stand-in for the engine's Texture: a size and sampling settings (nothing is uploaded or drawn).
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGBA32 = 4,
		ARGB32 = 5,
		DXT5 = 12
	}

	public enum TextureWrapMode
	{
		Repeat,
		Clamp
	}

	public class Texture : Object
	{
		public int width { get; private set; }

		public int height { get; private set; }

		public TextureWrapMode wrapMode { get; set; }

		// Pixels kept row by row from the bottom, as the engine's pixel arrays are.
		internal Color[] m_pixels = new Color[0];

		internal void Allocate(int w, int h)
		{
			width = w;
			height = h;
			m_pixels = new Color[w * h];
		}
	}
}
