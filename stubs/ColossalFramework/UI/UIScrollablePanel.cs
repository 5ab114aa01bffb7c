// Stand-in for the UI toolkit's UIScrollablePanel: a container of rows (nothing scrolls, nothing is drawn).
namespace ColossalFramework.UI
{
	public class UIScrollablePanel : UIComponent
	{
	}
}
