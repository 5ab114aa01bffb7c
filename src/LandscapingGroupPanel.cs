/*
 * Group panel for the Beautification service that decides which landscaping categories show, given
 * the DLC owned. It ranks them, sends the disasters group to a "Disasters" sub-panel, and adds
 * paths and fences groups without a prefab. Its own refresh creates one Landscaping item.
 */
using ColossalFramework;
using ColossalFramework.Plugins;
using ColossalFramework.UI;

public class LandscapingGroupPanel : GeneratedGroupPanel
{
	public override ItemClass.Service service => ItemClass.Service.Beautification;

	public override GroupFilter groupFilter => GroupFilter.Building | GroupFilter.Plain | GroupFilter.Unique | GroupFilter.Locked;

	protected override bool IsCategoryRelevant(string category)
	{
		// The six listed categories always show. Disasters needs the Natural Disasters DLC, and
		// fences need either the Parks or the Industry DLC; any other category is hidden.
		switch (category)
		{
		case "BeautificationPaths":
		case "LandscapingPaths":
		case "LandscapingTrees":
		case "LandscapingVegetation":
		case "LandscapingRocks":
		case "LandscapingWaterStructures":
			return true;
		case "LandscapingDisasters":
			return SteamHelper.IsDLCOwned(SteamHelper.DLC.NaturalDisastersDLC);
		case "LandscapingFences":
			if (!SteamHelper.IsDLCOwned(SteamHelper.DLC.ParksDLC))
			{
				return SteamHelper.IsDLCOwned(SteamHelper.DLC.IndustryDLC);
			}
			return true;
		default:
			return false;
		}
	}

	protected override int GetCategoryOrder(string name)
	{
		switch (name)
		{
		// Ranks start at 1. "BeautificationPaths" is relevant but has no rank here, so it sorts
		// last with int.MaxValue.
		case "LandscapingPaths":
			return 1;
		case "LandscapingFences":
			return 2;
		case "LandscapingTrees":
			return 3;
		case "LandscapingVegetation":
			return 4;
		case "LandscapingRocks":
			return 5;
		case "LandscapingWaterStructures":
			return 6;
		case "LandscapingDisasters":
			return 7;
		default:
			return int.MaxValue;
		}
	}

	protected override GroupInfo CreateGroupInfo(string name, PrefabInfo info)
	{
		if (name == "LandscapingDisasters")
		{
			return new GroupInfo(name, GetCategoryOrder(name), "Disasters");
		}
		return base.CreateGroupInfo(name, info);
	}

	protected override void AddCustomGroups(PoolList<GroupInfo> groupItems)
	{
		// This uses the same Parks-or-Industry condition as the fences relevance check, so the
		// added groups appear only when that category can show.
		if (SteamHelper.IsDLCOwned(SteamHelper.DLC.ParksDLC) || SteamHelper.IsDLCOwned(SteamHelper.DLC.IndustryDLC))
		{
			groupItems.Add(CreateGroupInfo("LandscapingPaths", null));
			groupItems.Add(CreateGroupInfo("LandscapingFences", null));
		}
	}

	protected override bool CustomRefreshPanel()
	{
		// Adds one Landscaping item with rank 0 and returns false, unlike the education and
		// garbage panels, which return true.
		CreateGroupItem(new GroupInfo("Landscaping", 0, "Landscaping"), "LANDSCAPING_CATEGORY");
		return false;
	}
}
