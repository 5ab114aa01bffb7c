/*
 * Drives Steam account linking through PopsManager. Link locks the buttons. If the Paradox account
 * is already linked elsewhere, the panel hides itself and asks for confirmation through
 * ParadoxSteamConfirmOverwriteParadoxPanel before connecting. A failed connect opens
 * ParadoxSteamConfirmOverwriteSteamPanel. Result 1 from that panel retries the connect with the
 * same callback, so the cycle can repeat. Result -1 from either confirmation unlocks the panel and
 * hides it with -1. Success unlocks it and hides it with 1.
 */
using System;
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.UI;
using UnityEngine;

public class ParadoxSteamLinkingPanel : ParadoxAccountModalPanelBase
{
	[SerializeField]
	private UIButton m_LinkButton;

	[SerializeField]
	private UIButton m_SkipButton;

	[SerializeField]
	private UIButton m_CloseButton;

	public ParadoxSteamLinkingPanel()
	{
	}

	public void OnLinkButtonClick()
	{
		this.LockUI();
		if (Singleton<PopsManager>.instance.IsParadoxAccountLinkedToOther())
		{
			// Hide while the confirmation modal is shown; UnlockUI shows the component again.
			this.component.Hide();
			UIView.library.ShowModal("ParadoxSteamConfirmOverwriteParadoxPanel", (UIComponent c, int r) => {
				// Results other than 1 and -1 leave this panel hidden with its buttons locked.
				if (r == 1)
				{
					Singleton<PopsManager>.instance.ConnectSteamAccount(new Action<PopsManager.AccountActionResult>(this.OnSteamLinkAttempted));
				}
				else if (r == -1)
				{
					this.UnlockUI();
					UIView.library.Hide(base.GetType().Name, -1);
				}
				return;
			});
		}
		else
		{
			Singleton<PopsManager>.instance.ConnectSteamAccount(new Action<PopsManager.AccountActionResult>(this.OnSteamLinkAttempted));
		}
	}

	private void LockUI()
	{
		this.m_CloseButton.isEnabled = false;
		this.m_SkipButton.isEnabled = false;
		this.m_LinkButton.isEnabled = false;
	}

	private void UnlockUI()
	{
		this.m_CloseButton.isEnabled = true;
		this.m_SkipButton.isEnabled = true;
		this.m_LinkButton.isEnabled = true;
		// Showing here undoes the Hide done before a confirmation modal, so the component is
		// visible and usable before the library hide or a later reuse.
		this.component.Show();
	}

	private void OnSteamLinkAttempted(PopsManager.AccountActionResult result)
	{
		if (!result.Success)
		{
			this.component.Hide();
			UIView.library.ShowModal("ParadoxSteamConfirmOverwriteSteamPanel", (UIComponent c, int r) => {
				if (r == 1)
				{
					// The same callback is passed again, so another failure shows the overwrite
					// prompt again.
					Singleton<PopsManager>.instance.ConnectSteamAccount(new Action<PopsManager.AccountActionResult>(this.OnSteamLinkAttempted));
				}
				else if (r == -1)
				{
					this.UnlockUI();
					UIView.library.Hide(base.GetType().Name, -1);
				}
				return;
			});
		}
		else
		{
			this.UnlockUI();
			UIView.library.Hide(base.GetType().Name, 1);
		}
	}

	protected override void OnKeyDown(UIComponent comp, UIKeyEventParameter p)
	{
		// Keys are ignored while LockUI holds the buttons, as clicks are.
		if (!p.used && this.m_LinkButton.isEnabled)
		{
			if (p.keycode == KeyCode.Escape)
			{
				this.OnClosed();
				p.Use();
			}
			if (p.keycode == KeyCode.Return)
			{
				this.OnLinkButtonClick();
				p.Use();
			}
		}
	}
}
