// Stand-in for the UI toolkit's event parameters: the component an input event started at, and whether a handler used it.
using UnityEngine;

namespace ColossalFramework.UI
{
	public enum UIMouseButton
	{
		None = 0,
		Left = 1,
		Right = 2,
		Middle = 4
	}

	public class UIEventParameter
	{
		public UIEventParameter(UIComponent source)
		{
			this.source = source;
		}

		public UIComponent source { get; private set; }

		public bool used { get; private set; }

		public void Use()
		{
			used = true;
		}
	}

	public class UIMouseEventParameter : UIEventParameter
	{
		public UIMouseEventParameter(UIComponent source) : this(source, UIMouseButton.Left)
		{
		}

		public UIMouseEventParameter(UIComponent source, UIMouseButton buttons) : base(source)
		{
			this.buttons = buttons;
		}

		public UIMouseButton buttons { get; private set; }
	}

	public class UIKeyEventParameter : UIEventParameter
	{
		public UIKeyEventParameter(UIComponent source, KeyCode keycode, bool control, bool shift, bool alt) : base(source)
		{
			this.keycode = keycode;
			this.control = control;
			this.shift = shift;
			this.alt = alt;
		}

		public KeyCode keycode { get; private set; }

		public bool control { get; private set; }

		public bool shift { get; private set; }

		public bool alt { get; private set; }
	}
}
