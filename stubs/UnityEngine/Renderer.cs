// Stand-in for the engine's Renderer and MeshRenderer: hold the materials an object would be drawn with.
namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] m_materials = new Material[0];

		private bool m_instanced;

		public Material sharedMaterial
		{
			get { return m_materials.Length != 0 ? m_materials[0] : null; }
			set { sharedMaterials = new Material[] { value }; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_materials.Clone(); }
			set
			{
				m_materials = (Material[])value.Clone();
				m_instanced = false;
			}
		}

		// The renderer's own copy of its first material, made on first use as the engine does.
		public Material material
		{
			get
			{
				if (!m_instanced && m_materials.Length != 0 && m_materials[0] != null)
				{
					m_materials[0] = new Material(m_materials[0]);
					m_instanced = true;
				}
				return sharedMaterial;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}
}
