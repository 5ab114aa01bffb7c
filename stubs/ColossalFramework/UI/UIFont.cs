// Stand-in for the UI toolkit's UIFont: a font's size, engine font and material, and the renderers that lay its text out.
using UnityEngine;

namespace ColossalFramework.UI
{
	public abstract class UIFont : Object
	{
		public Font baseFont { get; set; }

		public Material material { get; set; }

		// Line height in pixels at text scale 1; a character is half as wide.
		public int size { get; set; } = 16;

		public abstract UIFontRenderer ObtainRenderer();
	}
}
