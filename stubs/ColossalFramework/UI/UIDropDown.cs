// Stand-in for the UI toolkit's UIDropDown: items (plain or locale keys) and the selected one.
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

		public event PropertyChangedEventHandler<int> eventSelectedIndexChanged;

#pragma warning disable 67
		/// <summary>
		/// This stub opens no popup list and never raises these events; the toolkit raises them
		/// when its list opens and closes.
		/// </summary>
		public event PopupEventHandler eventDropdownOpen;

		public event PopupEventHandler eventDropdownClose;
#pragma warning restore 67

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
	}
}
