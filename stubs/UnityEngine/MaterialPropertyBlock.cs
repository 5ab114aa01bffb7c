// Stand-in for the engine's MaterialPropertyBlock: per-draw property values kept by id.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class MaterialPropertyBlock
	{
		private readonly Dictionary<int, Color> m_colors = new Dictionary<int, Color>();

		public void Clear()
		{
			m_colors.Clear();
		}

		public void SetColor(int nameID, Color value)
		{
			m_colors[nameID] = value;
		}
	}
}
