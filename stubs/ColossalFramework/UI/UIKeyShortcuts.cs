// Stand-in for the UI toolkit's UIKeyShortcuts: the base of the scripts that handle key shortcuts.
namespace ColossalFramework.UI
{
	public class UIKeyShortcuts : UICustomControl
	{
	}
}
