// Stand-in for the UI toolkit's UITextureAtlas: named sprites (regions of a texture) and the material they are drawn with.
using System.Collections.Generic;
using UnityEngine;

namespace ColossalFramework.UI
{
	public class UITextureAtlas : Object
	{
		public class SpriteInfo
		{
			public string name;

			// The sprite's part of the atlas texture, in 0..1 texture coordinates.
			public Rect region;

			public Texture2D texture;
		}

		private readonly List<SpriteInfo> m_Sprites = new List<SpriteInfo>();

		public Material material { get; set; }

		// The sprite of that name, or null when the atlas has none.
		public SpriteInfo this[string spriteName]
		{
			get
			{
				if (!string.IsNullOrEmpty(spriteName))
				{
					foreach (SpriteInfo sprite in m_Sprites)
					{
						if (sprite.name == spriteName)
						{
							return sprite;
						}
					}
				}
				return null;
			}
		}
	}
}
