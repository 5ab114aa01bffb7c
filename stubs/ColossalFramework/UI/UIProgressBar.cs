// Stand-in for the UI toolkit's UIProgressBar: a fill value from 0 to 1 and its colour.
using UnityEngine;

namespace ColossalFramework.UI
{
	public class UIProgressBar : UIComponent
	{
		private float m_Value;

		public float value
		{
			get { return m_Value; }
			set { m_Value = Mathf.Clamp01(value); }
		}

		public Color32 progressColor { get; set; } = new Color32(255, 255, 255, 255);
	}
}
