// Stand-in for the UI toolkit's UIListBox: a list of items with a selected one (the drop-down's popup).
using UnityEngine;

namespace ColossalFramework.UI
{
	public class UIListBox : UIComponent
	{
		private int m_SelectedIndex = -1;

		public event PropertyChangedEventHandler<int> eventSelectedIndexChanged;

		public string[] items { get; set; } = new string[0];

		public int selectedIndex
		{
			get { return m_SelectedIndex; }
			set
			{
				value = Mathf.Max(-1, Mathf.Min(value, items.Length - 1));
				if (m_SelectedIndex != value)
				{
					m_SelectedIndex = value;
					eventSelectedIndexChanged?.Invoke(this, value);
				}
			}
		}
	}
}
