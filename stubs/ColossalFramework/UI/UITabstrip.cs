// Stand-in for the UI toolkit's UITabstrip: its children are the tabs; one is selected, by code or by a click on it.
using System.Collections.Generic;

namespace ColossalFramework.UI
{
	public class UITabstrip : UIComponent
	{
		private int m_SelectedIndex;

		public event PropertyChangedEventHandler<int> eventSelectedIndexChanged;

		public IList<UIComponent> tabs
		{
			get { return components; }
		}

		// The container whose pages follow the selected tab.
		public UITabContainer tabPages { get; set; }

		public int selectedIndex
		{
			get { return m_SelectedIndex; }
			set
			{
				if (m_SelectedIndex != value)
				{
					m_SelectedIndex = value;
					for (int i = 0; i < childCount; i++)
					{
						UIButton tab = components[i] as UIButton;
						if (tab != null && tab.isEnabled)
						{
							tab.state = i == value ? UIButton.ButtonState.Focused : UIButton.ButtonState.Normal;
						}
					}
					if (tabPages != null)
					{
						tabPages.selectedIndex = value;
					}
					eventSelectedIndexChanged?.Invoke(this, value);
				}
			}
		}

		// A click on one of the tabs (or inside one) selects it.
		public override void OnClick(UIMouseEventParameter p)
		{
			for (UIComponent c = p.source; c != null && c != this; c = c.parent)
			{
				if (c.parent == this)
				{
					if (c.isEnabled)
					{
						selectedIndex = c.zOrder;
					}
					break;
				}
			}
			base.OnClick(p);
		}
	}
}
