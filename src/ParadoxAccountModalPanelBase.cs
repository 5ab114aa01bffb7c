using ColossalFramework.UI;
using UnityEngine;

/// <summary>
/// Base of the account dialogs shown modally through the panel library: closing one hides it with
/// the result -1. The toolkit sends the dialog's visibility and key events to the handlers below.
/// </summary>
public class ParadoxAccountModalPanelBase : UICustomControl
{
	private void Awake()
	{
		Initialize();
	}

	protected virtual void Initialize()
	{
	}

	protected virtual void OnVisibilityChanged(UIComponent comp, bool visible)
	{
		if (visible)
		{
			comp.Focus();
		}
	}

	protected virtual void OnKeyDown(UIComponent comp, UIKeyEventParameter p)
	{
		if (!p.used && p.keycode == KeyCode.Escape)
		{
			OnClosed();
			p.Use();
		}
	}

	public void OnClosed()
	{
		UIView.library.Hide(GetType().Name, -1);
	}
}
