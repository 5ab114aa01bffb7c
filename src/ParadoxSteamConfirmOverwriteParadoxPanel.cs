/*
 * Confirmation modal whose only outcome besides closing is hiding itself with result 1, which
 * ParadoxSteamLinkingPanel takes as consent to connect the Steam account.
 */
using ColossalFramework.Globalization;
using ColossalFramework.UI;
using UnityEngine;

public class ParadoxSteamConfirmOverwriteParadoxPanel : ParadoxAccountModalPanelBase
{
	public ParadoxSteamConfirmOverwriteParadoxPanel()
	{
	}

	public void OnYesButtonClick()
	{
		// Result 1 is the value the linking panel's callback checks before it calls
		// ConnectSteamAccount.
		UIView.library.Hide(base.GetType().Name, 1);
	}

	protected override void OnKeyDown(UIComponent comp, UIKeyEventParameter p)
	{
		if (!p.used)
		{
			// Escape and N close the panel; Return and Y confirm. A key can match only one of the
			// two branches.
			if (p.keycode == KeyCode.Escape || p.keycode == KeyCode.N)
			{
				this.OnClosed();
				p.Use();
			}
			if (p.keycode == KeyCode.Return || p.keycode == KeyCode.Y)
			{
				this.OnYesButtonClick();
				p.Use();
			}
		}
	}
}
