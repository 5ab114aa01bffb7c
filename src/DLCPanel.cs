/*
 * Shows or hides a panel of per-DLC ownership labels and matching purchase buttons, based on which
 * DLCs the platform reports as owned. The owned-DLC bitmask is read once in Awake and then checked
 * every frame in Update. Refresh runs only when the mask differs from the cached copy, so the
 * lookups and visibility changes happen at startup and after ownership changes rather than every
 * frame. Refresh also binds one click handler per purchase button. Each handler opens the platform
 * overlay at a store entry when the overlay is enabled.
 */
using UnityEngine;

using ColossalFramework;
using ColossalFramework.PlatformServices;

using ColossalFramework.UI;

/// <summary>
/// Custom control attached to the panel. Child components are found by name with Find, so every
/// name used in Refresh must match a child in the panel's hierarchy.
/// </summary>
public class DLCPanel : UICustomControl
{
	/// <summary>
	/// Last ownership bitmask seen, which Update compares against to detect changes. It is only
	/// written alongside a Refresh call, so the visible state matches it.
	/// </summary>
	private SteamHelper.DLC_BitMask m_CachedMask;

	private void Awake()
	{
		// Seeds the cache before the first Refresh, so the first Update does not see a difference
		// and repeat the same work.
		this.m_CachedMask = SteamHelper.GetOwnedDLCMask();
		// Refresh runs here so the panel is correct from its first frame instead of waiting for a
		// mask change.
		this.Refresh();
	}

	/// <summary>
	/// Checks ownership each frame, so a DLC bought through the overlay while the panel is open
	/// shows up here as a changed mask.
	/// </summary>
	private void Update()
	{
		SteamHelper.DLC_BitMask ownedMask = SteamHelper.GetOwnedDLCMask();
		// Whole-mask comparison: any bit gained or lost, such as a purchased pack turning its bit
		// on, triggers exactly one Refresh. Equal masks cost only this read and comparison.
		if (ownedMask != this.m_CachedMask)
		{
			this.m_CachedMask = ownedMask;
			this.Refresh();
		}
	}

	/// <summary>
	/// Sets visibility for each ownership label (shown when owned) and each buy button (shown when
	/// not owned), and binds the buttons' click handlers. It asks IsDLCOwned per DLC rather than
	/// decoding m_CachedMask, so it gives the same result whenever it is called. A label and its
	/// button come from the same flag, so for a given pack one of the pair is visible, with the
	/// exceptions noted below.
	/// </summary>
	private void Refresh()
	{
		this.Find("DeluxeEdition").isVisible = SteamHelper.IsDLCOwned(SteamHelper.DLC.DeluxeDLC);
		this.Find("AfterDark").isVisible = SteamHelper.IsDLCOwned(SteamHelper.DLC.AfterDarkDLC);
		this.Find("WinterWonderland").isVisible = SteamHelper.IsDLCOwned(SteamHelper.DLC.SnowFallDLC);
		this.Find("MatchDay").isVisible = SteamHelper.IsDLCOwned(SteamHelper.DLC.Football);
		this.Find("ArtDeco").isVisible = SteamHelper.IsDLCOwned(SteamHelper.DLC.ModderPack1);
		// The stadium label depends on owning at least one of several DLCs, checked through a
		// single helper. It has no matching buy button in this method.
		this.Find("Stadiums").isVisible = SteamHelper.IsSomeStadiumDLCOwned();
		this.Find("NaturalDisasters").isVisible = SteamHelper.IsDLCOwned(SteamHelper.DLC.NaturalDisastersDLC);
		this.Find("HighTech").isVisible = SteamHelper.IsDLCOwned(SteamHelper.DLC.ModderPack2);
		this.Find("RelaxationStation").isVisible = SteamHelper.IsDLCOwned(SteamHelper.DLC.RadioStation1);
		// This pack is checked for availability first. When it is unavailable, both this label and
		// its buy button below stay hidden regardless of ownership.
		if (SteamHelper.IsDLCAvailable(SteamHelper.DLC.OrientalBuildings))
			this.Find("OrientalBuildings").isVisible = SteamHelper.IsDLCOwned(SteamHelper.DLC.OrientalBuildings);
		else
			this.Find("OrientalBuildings").isVisible = false;
		this.Find("MassTransit").isVisible = SteamHelper.IsDLCOwned(SteamHelper.DLC.InMotionDLC);
		this.Find("RockStation").isVisible = SteamHelper.IsDLCOwned(SteamHelper.DLC.RadioStation2);
		this.Find("Concerts").isVisible = SteamHelper.IsDLCOwned(SteamHelper.DLC.MusicFestival);
		this.Find("GreenCities").isVisible = SteamHelper.IsDLCOwned(SteamHelper.DLC.GreenCitiesDLC);
		this.Find("EuroContentPack").isVisible = SteamHelper.IsDLCOwned(SteamHelper.DLC.ModderPack3);
		this.Find("Christmas").isVisible = SteamHelper.IsDLCOwned(SteamHelper.DLC.Christmas);
		this.Find("Jazz").isVisible = SteamHelper.IsDLCOwned(SteamHelper.DLC.RadioStation3);
		this.Find("ParkLife").isVisible = SteamHelper.IsDLCOwned(SteamHelper.DLC.ParksDLC);
		this.Find("CountryRoad").isVisible = SteamHelper.IsDLCOwned(SteamHelper.DLC.RadioStation4);
		this.Find("Industries").isVisible = SteamHelper.IsDLCOwned(SteamHelper.DLC.IndustryDLC);
		// These later entries store the ownership flag in a local before assigning it. The visible
		// result is the same as the direct assignments above.
		var cachedOWNEDDLC = SteamHelper.IsDLCOwned(SteamHelper.DLC.RadioStation5);
		this.Find("SyntheticDawn").isVisible = cachedOWNEDDLC;

		var cachedOWNEDDLC2 = SteamHelper.IsDLCOwned(SteamHelper.DLC.RadioStation6);
		this.Find("DeepFocus").isVisible = cachedOWNEDDLC2;
		var cachedOWNEDDLC3 = SteamHelper.IsDLCOwned(SteamHelper.DLC.RadioStation7);
		this.Find("CampusRadio").isVisible = cachedOWNEDDLC3;

		var cachedOWNEDDLC4 = SteamHelper.IsDLCOwned(SteamHelper.DLC.ModderPack4);
		this.Find("ModderPack4").isVisible = cachedOWNEDDLC4;
		var cachedOWNEDDLC5 = SteamHelper.IsDLCOwned(SteamHelper.DLC.CampusDLC);
		this.Find("CampusDLC").isVisible = cachedOWNEDDLC5;

		// Buy buttons: each one is hidden once its DLC is owned. Each handler is removed before it
		// is added because Refresh runs again after every mask change; adding alone would stack
		// duplicate handlers, and one click would open the store several times. Removing a handler
		// that is not attached does nothing for a C# event, so the first Refresh is unaffected.
		var uIButton = base.Find<UIButton>("BuyDeluxeEdition");
		uIButton.isVisible = !SteamHelper.IsDLCOwned(SteamHelper.DLC.DeluxeDLC);
		uIButton.eventClick -= this.DeluxeClicked;
		uIButton.eventClick += this.DeluxeClicked;
		var uIButton2 = base.Find<UIButton>("BuyAfterDark");
		uIButton2.isVisible = !SteamHelper.IsDLCOwned(SteamHelper.DLC.AfterDarkDLC);
		uIButton2.eventClick -= this.ADClicked;
		uIButton2.eventClick += this.ADClicked;
		var uIButton3 = base.Find<UIButton>("BuyWinterWonderland");
		uIButton3.isVisible = !SteamHelper.IsDLCOwned(SteamHelper.DLC.SnowFallDLC);
		uIButton3.eventClick -= this.WWClicked;
		uIButton3.eventClick += this.WWClicked;
		var uIButton4 = base.Find<UIButton>("BuyMatchDay");
		uIButton4.isVisible = !SteamHelper.IsDLCOwned(SteamHelper.DLC.Football);
		uIButton4.eventClick -= this.MDClicked;
		uIButton4.eventClick += this.MDClicked;
		var uIButton5 = base.Find<UIButton>("BuyArtDeco");
		uIButton5.isVisible = !SteamHelper.IsDLCOwned(SteamHelper.DLC.ModderPack1);
		uIButton5.eventClick -= this.ArtDecoClicked;
		uIButton5.eventClick += this.ArtDecoClicked;
		var uIButton6 = base.Find<UIButton>("BuyNaturalDisasters");
		uIButton6.isVisible = !SteamHelper.IsDLCOwned(SteamHelper.DLC.NaturalDisastersDLC);
		uIButton6.eventClick -= this.NaturalDisastersClicked;
		uIButton6.eventClick += this.NaturalDisastersClicked;
		var uIButton7 = base.Find<UIButton>("BuyHighTech");
		uIButton7.isVisible = !SteamHelper.IsDLCOwned(SteamHelper.DLC.ModderPack2);
		uIButton7.eventClick -= this.HighTechClicked;
		uIButton7.eventClick += this.HighTechClicked;
		var uIButton8 = base.Find<UIButton>("BuyRelaxationStation");
		uIButton8.isVisible = !SteamHelper.IsDLCOwned(SteamHelper.DLC.RadioStation1);
		uIButton8.eventClick -= this.RelaxationStationClicked;
		uIButton8.eventClick += this.RelaxationStationClicked;
		// Mirrors the availability check on the label above, so an unavailable pack never offers a
		// buy button. The handler is still bound, so it is ready if availability changes on a
		// later Refresh.
		var uIButton9 = base.Find<UIButton>("BuyOrientalBuildings");
		if (SteamHelper.IsDLCAvailable(SteamHelper.DLC.OrientalBuildings))
			uIButton9.isVisible = !SteamHelper.IsDLCOwned(SteamHelper.DLC.OrientalBuildings);
		else
			uIButton9.isVisible = false;
		uIButton9.eventClick -= this.OrientalBuildingsClicked;
		uIButton9.eventClick += this.OrientalBuildingsClicked;
		var uIButton10 = base.Find<UIButton>("BuyMassTransit");
		uIButton10.isVisible = !SteamHelper.IsDLCOwned(SteamHelper.DLC.InMotionDLC);
		uIButton10.eventClick -= this.MassTransitClicked;
		uIButton10.eventClick += this.MassTransitClicked;
		var uIButton11 = base.Find<UIButton>("BuyRockStation");
		uIButton11.isVisible = !SteamHelper.IsDLCOwned(SteamHelper.DLC.RadioStation2);
		uIButton11.eventClick -= this.RockStationClicked;
		uIButton11.eventClick += this.RockStationClicked;
		var uIButton12 = base.Find<UIButton>("BuyConcerts");
		uIButton12.isVisible = !SteamHelper.IsDLCOwned(SteamHelper.DLC.MusicFestival);
		uIButton12.eventClick -= this.ConcertsClicked;
		uIButton12.eventClick += this.ConcertsClicked;
		var uIButton13 = base.Find<UIButton>("BuyGreenCities");
		uIButton13.isVisible = !SteamHelper.IsDLCOwned(SteamHelper.DLC.GreenCitiesDLC);
		uIButton13.eventClick -= this.GreenCitiesClicked;
		uIButton13.eventClick += this.GreenCitiesClicked;
		var uIButton14 = base.Find<UIButton>("BuyEuroContentPack");
		uIButton14.isVisible = !SteamHelper.IsDLCOwned(SteamHelper.DLC.ModderPack3);
		uIButton14.eventClick -= this.EuroContentPackClicked;
		uIButton14.eventClick += this.EuroContentPackClicked;
		var uIButton15 = base.Find<UIButton>("BuyChristmas");
		uIButton15.isVisible = !SteamHelper.IsDLCOwned(SteamHelper.DLC.Christmas);
		uIButton15.eventClick -= this.ChristmasClicked;
		uIButton15.eventClick += this.ChristmasClicked;
		var uIButton16 = base.Find<UIButton>("BuyJazz");
		uIButton16.isVisible = !SteamHelper.IsDLCOwned(SteamHelper.DLC.RadioStation3);
		uIButton16.eventClick -= this.JazzClicked;
		uIButton16.eventClick += this.JazzClicked;
		var uIButton17 = base.Find<UIButton>("BuyParkLife");
		uIButton17.isVisible = !SteamHelper.IsDLCOwned(SteamHelper.DLC.ParksDLC);
		uIButton17.eventClick -= this.ParklifeClicked;
		uIButton17.eventClick += this.ParklifeClicked;
		var uIButton18 = base.Find<UIButton>("BuyCountryRoad");
		uIButton18.isVisible = !SteamHelper.IsDLCOwned(SteamHelper.DLC.RadioStation4);
		uIButton18.eventClick -= this.CountryRoadClicked;
		uIButton18.eventClick += this.CountryRoadClicked;
		var uIButton19 = base.Find<UIButton>("BuyIndustries");
		uIButton19.isVisible = !SteamHelper.IsDLCOwned(SteamHelper.DLC.IndustryDLC);
		uIButton19.eventClick -= this.IndustriesClicked;
		uIButton19.eventClick += this.IndustriesClicked;
		var uIButton20 = base.Find<UIButton>("BuySyntheticDawn");
		uIButton20.isVisible = !SteamHelper.IsDLCOwned(SteamHelper.DLC.RadioStation5);
		uIButton20.eventClick -= this.SyntheticDawnClicked;
		uIButton20.eventClick += this.SyntheticDawnClicked;

		var uIButton21 = base.Find<UIButton>("BuyDeepFocus");
		uIButton21.isVisible = !SteamHelper.IsDLCOwned(SteamHelper.DLC.RadioStation6);
		uIButton21.eventClick -= this.DeepFocusClicked;
		uIButton21.eventClick += this.DeepFocusClicked;
		var uIButton22 = base.Find<UIButton>("BuyCampusRadio");
		uIButton22.isVisible = !SteamHelper.IsDLCOwned(SteamHelper.DLC.RadioStation7);
		uIButton22.eventClick -= this.CampusRadioClicked;
		uIButton22.eventClick += this.CampusRadioClicked;

		var uIButton23 = base.Find<UIButton>("BuyModderPack4");
		uIButton23.isVisible = !SteamHelper.IsDLCOwned(SteamHelper.DLC.ModderPack4);
		uIButton23.eventClick -= this.ModderPack4Clicked;
		uIButton23.eventClick += this.ModderPack4Clicked;
		// Last pair in the list. Adding a pack means adding its label assignment above, a button
		// block like this one, and its own click handler below.
		var uIButton24 = base.Find<UIButton>("BuyCampusDLC");
		uIButton24.isVisible = !SteamHelper.IsDLCOwned(SteamHelper.DLC.CampusDLC);
		uIButton24.eventClick -= this.CampusDLCClicked;
		uIButton24.eventClick += this.CampusDLCClicked;
	}

	/// <summary>
	/// Every click handler follows one pattern: if the platform overlay is disabled, the click is
	/// ignored; otherwise the overlay opens at a fixed store entry for that pack. The parameters
	/// are required by the event signature and are not used.
	/// </summary>
	private void DeluxeClicked(UIComponent c, UIMouseEventParameter p)
	{
		if (PlatformService.IsOverlayEnabled())
		{
			// Only this handler branches on the API backend. When the backend equals the enum's
			// default value, the overlay opens a fixed web page. Any other backend gets the store
			// page by numeric ID, like the other handlers.
			if (PlatformService.apiBackend == default(APIBackend))
			{
				PlatformService.ActivateGameOverlayToWebPage("http://store.steampowered.com/app/255710/");
			}
			else
			{
				PlatformService.ActivateGameOverlayToStore(346791U, OverlayToStoreFlag.None);
			}
		}
	}

	/// <summary>
	/// Each store ID here and below belongs to one button. When a handler is copied to add a pack,
	/// its ID must be changed, or the new button opens another pack's page.
	/// </summary>
	private void ADClicked(UIComponent c, UIMouseEventParameter p)
	{
		if (PlatformService.IsOverlayEnabled())
		{
			PlatformService.ActivateGameOverlayToStore(369150U, OverlayToStoreFlag.None);
		}
	}

	private void WWClicked(UIComponent c, UIMouseEventParameter p)
	{
		if (PlatformService.IsOverlayEnabled())
		{
			PlatformService.ActivateGameOverlayToStore(420610U, OverlayToStoreFlag.None);
		}
	}

	private void MDClicked(UIComponent c, UIMouseEventParameter p)
	{
		if (PlatformService.IsOverlayEnabled())
		{
			PlatformService.ActivateGameOverlayToStore(456200U, OverlayToStoreFlag.None);
		}
	}

	private void ArtDecoClicked(UIComponent c, UIMouseEventParameter p)
	{
		if (PlatformService.IsOverlayEnabled())
		{
			PlatformService.ActivateGameOverlayToStore(515190U, OverlayToStoreFlag.None);
		}
	}

	private void NaturalDisastersClicked(UIComponent c, UIMouseEventParameter p)
	{
		if (PlatformService.IsOverlayEnabled())
		{
			PlatformService.ActivateGameOverlayToStore(515191U, OverlayToStoreFlag.None);
		}
	}

	private void HighTechClicked(UIComponent c, UIMouseEventParameter p)
	{
		if (PlatformService.IsOverlayEnabled())
		{
			PlatformService.ActivateGameOverlayToStore(547500U, OverlayToStoreFlag.None);
		}
	}

	private void RelaxationStationClicked(UIComponent c, UIMouseEventParameter p)
	{
		if (PlatformService.IsOverlayEnabled())
		{
			PlatformService.ActivateGameOverlayToStore(547501U, OverlayToStoreFlag.None);
		}
	}

	/// <summary>
	/// Refresh shows this button only when the pack is both available and not owned.
	/// </summary>
	private void OrientalBuildingsClicked(UIComponent c, UIMouseEventParameter p)
	{
		if (PlatformService.IsOverlayEnabled())
		{
			PlatformService.ActivateGameOverlayToStore(563850U, OverlayToStoreFlag.None);
		}
	}

	private void MassTransitClicked(UIComponent c, UIMouseEventParameter p)
	{
		if (PlatformService.IsOverlayEnabled())
		{
			PlatformService.ActivateGameOverlayToStore(547502U, OverlayToStoreFlag.None);
		}
	}

	private void RockStationClicked(UIComponent c, UIMouseEventParameter p)
	{
		if (PlatformService.IsOverlayEnabled())
		{
			PlatformService.ActivateGameOverlayToStore(614582U, OverlayToStoreFlag.None);
		}
	}

	private void ConcertsClicked(UIComponent c, UIMouseEventParameter p)
	{
		if (PlatformService.IsOverlayEnabled())
		{
			PlatformService.ActivateGameOverlayToStore(614581U, OverlayToStoreFlag.None);
		}
	}

	private void GreenCitiesClicked(UIComponent c, UIMouseEventParameter p)
	{
		if (PlatformService.IsOverlayEnabled())
		{
			PlatformService.ActivateGameOverlayToStore(614580U, OverlayToStoreFlag.None);
		}
	}

	private void EuroContentPackClicked(UIComponent c, UIMouseEventParameter p)
	{
		if (PlatformService.IsOverlayEnabled())
		{
			PlatformService.ActivateGameOverlayToStore(715190U, OverlayToStoreFlag.None);
		}
	}

	private void ChristmasClicked(UIComponent c, UIMouseEventParameter p)
	{
		if (PlatformService.IsOverlayEnabled())
		{
			PlatformService.ActivateGameOverlayToStore(715192U, OverlayToStoreFlag.None);
		}
	}

	/// <summary>
	/// Store IDs do not follow the order of the button list, so each handler must be matched to its
	/// button by name rather than by position.
	/// </summary>
	private void JazzClicked(UIComponent c, UIMouseEventParameter p)
	{
		if (PlatformService.IsOverlayEnabled())
		{
			PlatformService.ActivateGameOverlayToStore(715193U, OverlayToStoreFlag.None);
		}
	}

	private void ParklifeClicked(UIComponent c, UIMouseEventParameter p)
	{
		if (PlatformService.IsOverlayEnabled())
		{
			PlatformService.ActivateGameOverlayToStore(715191U, OverlayToStoreFlag.None);
		}
	}

	private void CountryRoadClicked(UIComponent c, UIMouseEventParameter p)
	{
		if (PlatformService.IsOverlayEnabled())
		{
			PlatformService.ActivateGameOverlayToStore(815380U, OverlayToStoreFlag.None);
		}
	}

	private void IndustriesClicked(UIComponent c, UIMouseEventParameter p)
	{
		if (PlatformService.IsOverlayEnabled())
		{
			PlatformService.ActivateGameOverlayToStore(715194U, OverlayToStoreFlag.None);
		}
	}

	private void SyntheticDawnClicked(UIComponent c, UIMouseEventParameter p)
	{
		if (PlatformService.IsOverlayEnabled())
		{
			PlatformService.ActivateGameOverlayToStore(944070U, OverlayToStoreFlag.None);
		}
	}

	/// <summary>
	/// The handlers for the last four buttons follow the same pattern; only the ID passed to the
	/// overlay differs.
	/// </summary>
	private void DeepFocusClicked(UIComponent c, UIMouseEventParameter p)
	{
		if (PlatformService.IsOverlayEnabled())
		{
			PlatformService.ActivateGameOverlayToStore(1065490U, OverlayToStoreFlag.None);
		}
	}

	private void CampusRadioClicked(UIComponent c, UIMouseEventParameter p)
	{
		if (PlatformService.IsOverlayEnabled())
		{
			PlatformService.ActivateGameOverlayToStore(1065491U, OverlayToStoreFlag.None);
		}
	}

	private void ModderPack4Clicked(UIComponent c, UIMouseEventParameter p)
	{
		if (PlatformService.IsOverlayEnabled())
		{
			PlatformService.ActivateGameOverlayToStore(1059820U, OverlayToStoreFlag.None);
		}
	}

	/// <summary>
	/// As with every handler here, a click gives no feedback when the overlay is disabled, so this
	/// panel can only start a purchase through the overlay.
	/// </summary>
	private void CampusDLCClicked(UIComponent c, UIMouseEventParameter p)
	{
		if (PlatformService.IsOverlayEnabled())
		{
			PlatformService.ActivateGameOverlayToStore(944071U, OverlayToStoreFlag.None);
		}
	}
}
