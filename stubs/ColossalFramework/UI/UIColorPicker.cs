// Stand-in for the UI toolkit's UIColorPicker: the colour being picked (the colour field's popup).
using UnityEngine;

namespace ColossalFramework.UI
{
	public class UIColorPicker : UIComponent
	{
		private Color m_Color = Color.white;

		public event PropertyChangedEventHandler<Color> eventColorUpdated;

		public Color color
		{
			get { return m_Color; }
			set
			{
				if (!m_Color.Equals(value))
				{
					m_Color = value;
					eventColorUpdated?.Invoke(this, value);
				}
			}
		}
	}
}
