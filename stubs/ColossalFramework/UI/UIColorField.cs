// Stand-in for the UI toolkit's UIColorField: a selected colour and the picker popup that changes it.
using UnityEngine;

namespace ColossalFramework.UI
{
	public class UIColorField : UIComponent
	{
		public delegate void ColorPickerEventHandler(UIColorField dropdown, UIColorPicker popup, ref bool overridden);

		private Color m_SelectedColor = Color.white;

		private UIColorPicker m_Popup;

		public event PropertyChangedEventHandler<Color> eventSelectedColorChanged;

		public event ColorPickerEventHandler eventColorPickerOpen;

		public event ColorPickerEventHandler eventColorPickerClose;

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

		// Opens the picker; a colour picked in it becomes the selected colour.
		public void OpenPopup()
		{
			if (m_Popup != null)
			{
				return;
			}
			m_Popup = UIView.GetAView().AddUIComponent(typeof(UIColorPicker)) as UIColorPicker;
			m_Popup.color = m_SelectedColor;
			m_Popup.eventColorUpdated += delegate(UIComponent c, Color value)
			{
				selectedColor = value;
			};
			bool overridden = false;
			eventColorPickerOpen?.Invoke(this, m_Popup, ref overridden);
		}

		public void ClosePopup()
		{
			if (m_Popup == null)
			{
				return;
			}
			UIColorPicker popup = m_Popup;
			m_Popup = null;
			bool overridden = false;
			eventColorPickerClose?.Invoke(this, popup, ref overridden);
			Object.Destroy(popup.gameObject);
		}
	}
}
