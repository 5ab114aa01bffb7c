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

		private readonly HashSet<char> m_RequestedCharacters = new HashSet<char>();

		// Glyphs asked for so far (the engine font would render them into its texture).
		public int requestedCharacterCount
		{
			get { return m_RequestedCharacters.Count; }
		}

		public void AddCharacterRequest(string characters, int fontSize, FontStyle style)
		{
			if (characters != null)
			{
				m_RequestedCharacters.UnionWith(characters);
			}
		}

		public override UIFontRenderer ObtainRenderer()
		{
			return new DynamicFontRenderer(this);
		}
	}
}
