// Stand-in for the UI toolkit's UIColorField: a selected colour.
using UnityEngine;

namespace ColossalFramework.UI
{
	public class UIColorField : UIComponent
	{
		public delegate void ColorPickerEventHandler(UIColorField dropdown, UIColorPicker popup, ref bool overridden);

		private Color m_SelectedColor = Color.white;

		public event PropertyChangedEventHandler<Color> eventSelectedColorChanged;

#pragma warning disable 67
		/// <summary>
		/// Never raised in this stub, which opens no picker, while the toolkit raises them as its
		/// popup opens and closes.
		/// </summary>
		public event ColorPickerEventHandler eventColorPickerOpen;

		public event ColorPickerEventHandler eventColorPickerClose;
#pragma warning restore 67

		public Color selectedColor
		{
			get { return m_SelectedColor; }
			set
			{
				if (!m_SelectedColor.Equals(value))
				{
					m_SelectedColor = value;
					eventSelectedColorChanged?.Invoke(this, value);
				}
			}
		}
	}
}
