// Stand-in for the UI toolkit's UIColorPicker: the colour field's popup, named by its popup events.
namespace ColossalFramework.UI
{
	public class UIColorPicker : UIComponent
	{
	}
}
