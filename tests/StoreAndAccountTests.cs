/*
 * Opens UI panels from the view library in the loaded city and drives them by calling their button
 * and key handlers directly. The packs panel shows a buy button for each pack not owned, and swaps
 * it for the owned entry when ownership changes. The account dialogs close with a result code
 * passed to the callback given to ShowModal. Ownership and sign-in outcomes are switched on in try
 * blocks and off in finally, so a failed assert still restores the shared state.
 */
using ColossalFramework;
using ColossalFramework.UI;
using UnityEngine;
using Xunit;

/// <summary>
/// The content packs panel against the store stand-in, and the account dialogs against the
/// sign-in stand-in.
/// </summary>
public class StoreAndAccountTests
{
	[Fact]
	public void PacksShowTheirBuyButtonUntilOwned()
	{
		City.Load();
		DLCPanel panel = UIView.library.Show<DLCPanel>("DLCPanel");
		int buttons = 0;
		foreach (UIComponent child in panel.component.components)
		{
			if (child.name.StartsWith("Buy"))
			{
				buttons++;
				Assert.True(child.isVisible, child.name);
				// Each buy button pairs with a child of the same name without its first three
				// characters, so BuyParkLife goes with ParkLife, which stays hidden while the pack
				// is not owned.
				Assert.False(panel.Find(child.name.Substring(3)).isVisible, child.name);
			}
		}
		Assert.Equal(24, buttons);
		SteamHelper.SetDLCOwned(SteamHelper.DLC.ParksDLC, true);
		try
		{
			// A change of ownership shows on the panel only after a step.
			City.Run(1);
			Assert.True(panel.Find("ParkLife").isVisible);
			Assert.False(panel.Find("BuyParkLife").isVisible);
			Assert.True(panel.Find("BuyIndustries").isVisible);
		}
		finally
		{
			SteamHelper.SetDLCOwned(SteamHelper.DLC.ParksDLC, false);
		}
		City.Run(1);
		Assert.True(panel.Find("BuyParkLife").isVisible);
		UIView.library.Hide("DLCPanel");
	}

	[Fact]
	public void LinkingFlowClosesWithTheSignInResult()
	{
		City.Load();
		PopsManager pops = Singleton<PopsManager>.instance;
		int result = 0;
		// The callback records the dialog's result code so each close can be checked.
		ParadoxSteamLinkingPanel linking = UIView.library.ShowModal<ParadoxSteamLinkingPanel>("ParadoxSteamLinkingPanel", (c, r) => result = r);
		linking.OnLinkButtonClick();
		// Nobody is signed in: the link fails, and overwriting the other link fails too.
		ParadoxSteamConfirmOverwriteSteamPanel overwrite = UIView.library.Get<ParadoxSteamConfirmOverwriteSteamPanel>("ParadoxSteamConfirmOverwriteSteamPanel");
		Assert.True(overwrite.component.isVisible);
		Assert.False(linking.component.isVisible);
		Assert.Same(overwrite.component, UIView.GetModalComponent());
		overwrite.OnYesButtonClick();
		Assert.False(overwrite.component.isVisible);
		// The failed overwrite closes the flow with -1 and leaves the account unlinked.
		Assert.Equal(-1, result);
		Assert.False(pops.isSteamAccountLinked);

		// With a link to another account present and actions succeeding, the flow leads to the
		// other confirmation panel and ends linked.
		pops.SetLinkedToOther(true);
		pops.SetActionsSucceed(true);
		try
		{
			// The same linking panel instance is shown again, so its link button state carries
			// across the two runs.
			UIView.library.ShowModal("ParadoxSteamLinkingPanel", (c, r) => result = r);
			linking.OnLinkButtonClick();
			// The link button stays disabled while the link is pending, and is enabled again once
			// the confirmation completes it.
			Assert.False(linking.Find<UIButton>("LinkButton").isEnabled);
			ParadoxSteamConfirmOverwriteParadoxPanel confirm = UIView.library.Get<ParadoxSteamConfirmOverwriteParadoxPanel>("ParadoxSteamConfirmOverwriteParadoxPanel");
			Assert.True(confirm.component.isVisible);
			confirm.OnYesButtonClick();
			Assert.Equal(1, result);
			Assert.True(pops.isSteamAccountLinked);
			Assert.True(linking.Find<UIButton>("LinkButton").isEnabled);
			Assert.False(linking.component.isVisible);
		}
		finally
		{
			pops.DisconnectSteamAccount(null);
			pops.SetLinkedToOther(false);
			pops.SetActionsSucceed(false);
		}
	}

	[Fact]
	public void FirstTimeLoginDialogClosesWithItsHandlersResult()
	{
		City.Load();
		int result = 0;
		ParadoxSteamLoginWithSteamFirstTimePanel dialog = UIView.library.ShowModal<ParadoxSteamLoginWithSteamFirstTimePanel>("ParadoxSteamLoginWithSteamFirstTimePanel", (c, r) => result = r);
		dialog.OnNoButtonClick();
		Assert.Equal(1, result);
		Assert.False(dialog.component.isVisible);
		// Each key reopens the dialog and resets result to 0 before pressing, so the value seen
		// comes from that key alone: Y gives -1 and Escape gives 1, and both leave no modal.
		foreach (var key in new (KeyCode code, int result)[] { (KeyCode.Y, -1), (KeyCode.Escape, 1) })
		{
			UIView.library.ShowModal("ParadoxSteamLoginWithSteamFirstTimePanel", (c, r) => result = r);
			result = 0;
			dialog.component.OnKeyDown(new UIKeyEventParameter(dialog.component, key.code, false, false, false));
			Assert.Equal(key.result, result);
			Assert.Null(UIView.GetModalComponent());
		}
	}
}
