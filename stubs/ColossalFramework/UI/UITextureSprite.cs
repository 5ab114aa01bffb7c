// Stand-in for the UI toolkit's UITextureSprite: a sprite drawn with its own material (nothing is drawn).
using UnityEngine;

namespace ColossalFramework.UI
{
	public class UITextureSprite : UIComponent
	{
		private Material m_RenderMaterial;

		// The sprite's own material, made on first use, so property changes stay with this sprite.
		public Material renderMaterial
		{
			get
			{
				if (m_RenderMaterial == null)
				{
					m_RenderMaterial = new Material((Shader)null);
				}
				return m_RenderMaterial;
			}
		}
	}
}
