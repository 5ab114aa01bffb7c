// Stand-in for the UI toolkit's UIDynamicFont: a font whose glyphs are requested by text, whose renderer also places <sprite> icons.
using System.Collections.Generic;
using UnityEngine;

namespace ColossalFramework.UI
{
	public class UIDynamicFont : UIFont
	{
		public class DynamicFontRenderer : UIFontRenderer
		{
			public DynamicFontRenderer(UIFont font) : base(font)
			{
			}

			public UITextureAtlas spriteAtlas { get; set; }

			// Where the sprite quads go; without one (or without the sprite in the atlas) a sprite only takes its room.
			public UIRenderData spriteBuffer { get; set; }

			protected override void RenderSprite(string spriteName, Vector3 topLeft, float spriteSize)
			{
				UITextureAtlas.SpriteInfo sprite = spriteAtlas != null && spriteBuffer != null ? spriteAtlas[spriteName] : null;
				if (sprite != null)
				{
					AddQuad(spriteBuffer, topLeft, spriteSize, spriteSize, new Color32(255, 255, 255, 255), sprite.region);
				}
			}

			public override void Dispose()
			{
				spriteAtlas = null;
				spriteBuffer = null;
			}
		}

		// The glyphs would be rendered into the font's texture; there is no renderer.
		public void AddCharacterRequest(string characters, int fontSize, FontStyle style)
		{
		}

		public override UIFontRenderer ObtainRenderer()
		{
			return new DynamicFontRenderer(this);
		}
	}
}
