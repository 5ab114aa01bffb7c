/*
 * Fills a build menu's scrollable panel with one button per manually placed building of the
 * panel's service, reusing buttons through GeneratedPanel.SpawnButton. RefreshPanel here only
 * hides the old buttons; subclasses spawn them again by calling PopulateAssets or SpawnEntry after
 * it. Clicks reach OnButtonClicked only for enabled buttons. Hiding the panel calls
 * OnHideOptionBars.
 */
using System;
using System.Collections.Generic;
using ColossalFramework.UI;

/// <summary>
/// A build menu page: one button per prefab of its service, in UI priority order; a click on an
/// enabled button picks the tool for it (OnButtonClicked).
/// </summary>
public abstract class GeneratedScrollPanel : GeneratedPanel
{
	[Flags]
	public enum AssetFilter
	{
		None = 0,
		Building = 1
	}

	private UIScrollablePanel m_ScrollablePanel;

	public virtual UIVerticalAlignment buttonsAlignment
	{
		get { return UIVerticalAlignment.Middle; }
	}

	protected UIScrollablePanel scrollablePanel
	{
		get
		{
			if (m_ScrollablePanel == null)
			{
				// Looked up by name on first use and cached after that.
				m_ScrollablePanel = Find<UIScrollablePanel>("ScrollablePanel");
			}
			return m_ScrollablePanel;
		}
	}

	protected override void Start()
	{
		base.Start();
		component.eventVisibilityChanged += OnPanelVisibilityChanged;
	}

	private void OnPanelVisibilityChanged(UIComponent comp, bool visible)
	{
		// Only hiding triggers the hook; showing the panel does nothing here.
		if (!visible)
		{
			OnHideOptionBars();
		}
	}

	protected virtual void OnHideOptionBars()
	{
	}

	public override void RefreshPanel()
	{
		CleanPanel(scrollablePanel);
	}

	protected abstract void OnButtonClicked(UIComponent comp);

	private void OnEntryClicked(UIComponent comp, UIMouseEventParameter p)
	{
		if (comp.isEnabled)
		{
			OnButtonClicked(comp);
		}
	}

	protected virtual bool IsServiceValid(BuildingInfo info)
	{
		return info.GetService() == service;
	}

	/// <summary>
	/// Spawns a button for each manually placed building of the service; a locked one is disabled
	/// and its tooltip tells how to unlock it.
	/// </summary>
	protected void PopulateAssets(AssetFilter filter)
	{
		if ((filter & AssetFilter.Building) == AssetFilter.None)
		{
			return;
		}
		List<BuildingInfo> infos = new List<BuildingInfo>();
		int count = PrefabCollection<BuildingInfo>.LoadedCount();
		for (uint i = 0u; i < count; i++)
		{
			BuildingInfo info = PrefabCollection<BuildingInfo>.GetLoaded(i);
			if (info != null && info.m_placementStyle == ItemClass.Placement.Manual && IsServiceValid(info))
			{
				infos.Add(info);
			}
		}
		// Sorted ascending by m_UIPriority. List.Sort is not stable, so buildings with equal
		// priority may come out in any order.
		infos.Sort((a, b) => a.m_UIPriority.CompareTo(b.m_UIPriority));
		foreach (BuildingInfo info in infos)
		{
			MilestoneInfo milestone = info.GetUnlockMilestone();
			bool unlocked = IsUnlocked(milestone);
			string tooltip = info.GetLocalizedTooltip();
			if (!unlocked)
			{
				// For a locked building, the unlock details from the milestone are appended to the
				// normal tooltip.
				GetUnlockingInfo(milestone, out string unlockDesc, out string currentValue, out string targetValue, out string progress, out string lockedInfo);
				tooltip = TooltipHelper.Append(tooltip, TooltipHelper.Format(LocaleFormatter.LockedInfo, lockedInfo, LocaleFormatter.UnlockDesc, unlockDesc, LocaleFormatter.UnlockPopulationProgressText, progress, LocaleFormatter.UnlockPopulationTarget, targetValue, LocaleFormatter.UnlockPopulationCurrent, currentValue));
			}
			UIButton button = SpawnEntry(info.name, tooltip, info.m_Thumbnail, info.m_Atlas, defaultTooltipBox, unlocked);
			button.objectUserData = info;
		}
	}

	protected UIButton SpawnEntry(string name, string tooltip, string thumbnail, UITextureAtlas atlas, UIComponent tooltipBox, bool enabled)
	{
		bool created;
		UIButton button = SpawnButton(scrollablePanel, out created);
		if (created)
		{
			// The click handler is attached only to a new button. A reused button already has it,
			// and attaching it again would call OnButtonClicked more than once per click.
			button.eventClick += OnEntryClicked;
		}
		button.name = name;
		button.text = string.Empty;
		button.tooltip = tooltip;
		button.tooltipBox = tooltipBox;
		button.verticalAlignment = buttonsAlignment;
		// Cleared so a reused button does not keep the previous prefab. PopulateAssets sets it
		// again after this returns.
		button.objectUserData = null;
		// A null atlas leaves the button's current atlas in place, which may be one left from an
		// earlier use.
		if (atlas != null)
		{
			button.atlas = atlas;
		}
		SetSprites(button, thumbnail);
		// A disabled button is still shown, but OnEntryClicked ignores clicks on it.
		button.isEnabled = enabled;
		return button;
	}

	/// <summary>
	/// Opens the terrain tool's brush options.
	/// </summary>
	protected void ShowLandscapingOptionPanel()
	{
		UIView.library.Get<LandscapingOptionPanel>("LandscapingOptionPanel").Show();
	}
}
