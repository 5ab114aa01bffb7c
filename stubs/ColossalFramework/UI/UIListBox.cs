// Stand-in for the UI toolkit's UIListBox: the drop-down's popup list, named by its popup events.
namespace ColossalFramework.UI
{
	public class UIListBox : UIComponent
	{
	}
}
