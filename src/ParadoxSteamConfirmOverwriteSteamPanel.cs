/*
 * Confirmation modal that disconnects the Steam account when Yes is clicked. It locks all three
 * buttons for the duration of the asynchronous PopsManager call, and the callback unlocks them. On
 * success it hides with result 1, which makes ParadoxSteamLinkingPanel retry ConnectSteamAccount.
 * On failure it calls OnClosed instead.
 */
using System;
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.UI;
using UnityEngine;

public class ParadoxSteamConfirmOverwriteSteamPanel : ParadoxAccountModalPanelBase
{
	[SerializeField]
	private UIButton m_YesButton;

	[SerializeField]
	private UIButton m_NoButton;

	[SerializeField]
	private UIButton m_CloseButton;

	public ParadoxSteamConfirmOverwriteSteamPanel()
	{
	}

	private void LockUI()
	{
		this.m_CloseButton.isEnabled = false;
		this.m_NoButton.isEnabled = false;
		this.m_YesButton.isEnabled = false;
	}

	public void OnYesButtonClick()
	{
		// Locking first stops a second click or key press from starting another disconnect while
		// this one is pending.
		this.LockUI();
		Singleton<PopsManager>.instance.DisconnectSteamAccount(new Action<PopsManager.AccountActionResult>(this.OnSteamOverwriteLinkAttempted));
	}

	private void OnSteamOverwriteLinkAttempted(PopsManager.AccountActionResult result)
	{
		// Unlock before either branch, so the buttons are usable again the next time the panel is
		// shown, whatever the result.
		this.UnlockUI();
		if (result.Success)
		{
			// Result 1 tells the linking panel's callback to retry the connect.
			UIView.library.Hide(base.GetType().Name, 1);
		}
		else
		{
			this.OnClosed();
		}
	}

	protected override void OnKeyDown(UIComponent comp, UIKeyEventParameter p)
	{
		// Keys are ignored while LockUI holds the buttons, as clicks are.
		if (!p.used && this.m_YesButton.isEnabled)
		{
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

	private void UnlockUI()
	{
		this.m_CloseButton.isEnabled = true;
		this.m_NoButton.isEnabled = true;
		this.m_YesButton.isEnabled = true;
	}
}
