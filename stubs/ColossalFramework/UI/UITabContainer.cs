// Stand-in for the UI toolkit's UITabContainer: holds one page per tab and shows the selected one.
namespace ColossalFramework.UI
{
	public class UITabContainer : UIPanel
	{
		private int m_SelectedIndex = -1;

		public int selectedIndex
		{
			get { return m_SelectedIndex; }
			set
			{
				m_SelectedIndex = value;
				for (int i = 0; i < childCount; i++)
				{
					components[i].isVisible = i == value;
				}
			}
		}
	}
}
