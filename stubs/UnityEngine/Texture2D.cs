// Stand-in for the engine's Texture2D: keeps its pixels in memory; Apply uploads nothing.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			this.format = format;
			Allocate(width, height);
		}

		public TextureFormat format { get; private set; }

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height)
			{
				m_pixels[y * width + x] = color;
			}
		}

		public Color GetPixel(int x, int y)
		{
			// Coordinates are always clamped here, ignoring wrapMode, while Unity repeats them
			// when wrapMode is Repeat.
			return m_pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
		}

		public Color[] GetPixels()
		{
			return (Color[])m_pixels.Clone();
		}

		public void SetPixels32(Color32[] colors)
		{
			CheckLength(colors.Length);
			for (int i = 0; i < m_pixels.Length; i++)
			{
				m_pixels[i] = colors[i];
			}
		}

		// Copies the rectangle of the active render texture to (destX, destY).
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture active = RenderTexture.active;
			// When no render texture is active, Unity reads the screen, but this stub throws.
			if (active == null)
			{
				throw new UnityException("ReadPixels needs an active RenderTexture");
			}
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
				{
					int sx = (int)source.x + x;
					int sy = (int)source.y + y;
					if (sx < active.width && sy < active.height)
					{
						SetPixel(destX + x, destY + y, active.m_pixels[sy * active.width + sx]);
					}
				}
			}
		}

		public void Apply()
		{
		}

		private void CheckLength(int length)
		{
			if (length != m_pixels.Length)
			{
				throw new UnityException("Texture has " + m_pixels.Length + " pixels, not " + length);
			}
		}
	}
}
