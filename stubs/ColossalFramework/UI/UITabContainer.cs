// Stand-in for the UI toolkit's UITabContainer: holds one page per tab and shows the selected one.
namespace ColossalFramework.UI
{
	public class UITabContainer : UIPanel
	{
		public int selectedIndex
		{
			set
			{
				for (int i = 0; i < childCount; i++)
				{
					components[i].isVisible = i == value;
				}
			}
		}
	}
}
