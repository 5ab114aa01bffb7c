// Stand-in for the UI toolkit's UILabel: a piece of text, sized to its text unless told otherwise.
namespace ColossalFramework.UI
{
	public class UILabel : UITextComponent
	{
		public UILabel()
		{
			autoSize = true;
		}
	}
}
