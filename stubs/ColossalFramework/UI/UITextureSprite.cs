// Stand-in for the UI toolkit's UITextureSprite: a texture drawn with its own instance of a material (nothing is drawn).
using UnityEngine;

namespace ColossalFramework.UI
{
	public class UITextureSprite : UIComponent
	{
		private Material m_Material;

		private Material m_RenderMaterial;

		public Texture texture { get; set; }

		public Material material
		{
			get { return m_Material; }
			set
			{
				m_Material = value;
				m_RenderMaterial = null;
			}
		}

		// The sprite's own copy of its material, made on first use, so property changes stay with this sprite.
		public Material renderMaterial
		{
			get
			{
				if (m_RenderMaterial == null)
				{
					m_RenderMaterial = m_Material != null ? new Material(m_Material) : new Material((Shader)null);
				}
				return m_RenderMaterial;
			}
		}
	}
}
