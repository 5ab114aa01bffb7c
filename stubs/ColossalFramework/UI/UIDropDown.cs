// Stand-in for the UI toolkit's UIDropDown: items (plain or locale keys), the selected one, and its popup list.
using ColossalFramework.Globalization;
using UnityEngine;

namespace ColossalFramework.UI
{
	public class UIDropDown : UIComponent
	{
		public delegate void PopupEventHandler(UIDropDown dropdown, UIListBox popup, ref bool overridden);

		private string[] m_Items = new string[0];

		private bool m_Localized;

		private int m_SelectedIndex = -1;

		private UIListBox m_Popup;

		public event PropertyChangedEventHandler<int> eventSelectedIndexChanged;

		public event PopupEventHandler eventDropdownOpen;

		public event PopupEventHandler eventDropdownClose;

		public string[] items
		{
			get
			{
				if (!m_Localized)
				{
					return m_Items;
				}
				string[] texts = new string[m_Items.Length];
				for (int i = 0; i < texts.Length; i++)
				{
					texts[i] = Locale.Get(m_Items[i]);
				}
				return texts;
			}
			set
			{
				m_Items = value ?? new string[0];
				m_Localized = false;
			}
		}

		// Locale keys: the items shown are their texts in the current language.
		public string[] localizedItems
		{
			get { return m_Localized ? m_Items : null; }
			set
			{
				m_Items = value ?? new string[0];
				m_Localized = true;
			}
		}

		public int selectedIndex
		{
			get { return m_SelectedIndex; }
			set
			{
				value = Mathf.Max(-1, Mathf.Min(value, m_Items.Length - 1));
				if (m_SelectedIndex != value)
				{
					m_SelectedIndex = value;
					eventSelectedIndexChanged?.Invoke(this, value);
				}
			}
		}

		// Opens the list of items; choosing one in it selects it and closes the list.
		public void OpenPopup()
		{
			if (m_Popup != null)
			{
				return;
			}
			m_Popup = UIView.GetAView().AddUIComponent(typeof(UIListBox)) as UIListBox;
			m_Popup.items = items;
			m_Popup.selectedIndex = m_SelectedIndex;
			m_Popup.eventSelectedIndexChanged += delegate(UIComponent c, int index)
			{
				selectedIndex = index;
				ClosePopup();
			};
			bool overridden = false;
			eventDropdownOpen?.Invoke(this, m_Popup, ref overridden);
		}

		public void ClosePopup()
		{
			if (m_Popup == null)
			{
				return;
			}
			UIListBox popup = m_Popup;
			m_Popup = null;
			bool overridden = false;
			eventDropdownClose?.Invoke(this, popup, ref overridden);
			Object.Destroy(popup.gameObject);
		}
	}
}
