// Stand-in for the UI toolkit's UITextField: editable text, submitted with the Return key.
using UnityEngine;

namespace ColossalFramework.UI
{
	public class UITextField : UITextComponent
	{
		public event PropertyChangedEventHandler<string> eventTextChanged;

		public event PropertyChangedEventHandler<string> eventTextSubmitted;

		protected override void OnTextChanged()
		{
			base.OnTextChanged();
			eventTextChanged?.Invoke(this, text);
		}

		public override void OnKeyDown(UIKeyEventParameter p)
		{
			if (!p.used && p.keycode == KeyCode.Return)
			{
				p.Use();
				eventTextSubmitted?.Invoke(this, text);
				Unfocus();
			}
			base.OnKeyDown(p);
		}
	}
}
