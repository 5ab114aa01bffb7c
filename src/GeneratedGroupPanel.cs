using System;
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.UI;

/// <summary>
/// A build menu's tab strip: one tab per category of the prefabs of its service, in
/// GetCategoryOrder order. A locked tab is disabled and its tooltip tells how to unlock it.
/// </summary>
public abstract class GeneratedGroupPanel : GeneratedPanel
{
	/// <summary>
	/// Which prefabs give tabs: Building takes the buildings, Locked counts the still locked ones
	/// too (their tabs show locked).
	/// </summary>
	[Flags]
	public enum GroupFilter
	{
		None = 0,
		Building = 1,
		Unique = 2,
		Plain = 4,
		Locked = 8
	}

	public class GroupInfo : IComparable<GroupInfo>
	{
		public string name;

		public int order;

		public string subPanelType;

		/// <summary>
		/// The milestone of the group's first unlocked prefab, or of a locked one while none is.
		/// </summary>
		public MilestoneInfo m_UnlockMilestone;

		public GroupInfo(string name, int order, string subPanelType)
		{
			this.name = name;
			this.order = order;
			this.subPanelType = subPanelType;
		}

		public virtual bool isUnlocked
		{
			get { return ToolsModifierControl.IsUnlocked(m_UnlockMilestone); }
		}

		public virtual string unlockText
		{
			get { return (m_UnlockMilestone == null) ? null : m_UnlockMilestone.GetLocalizedProgress().m_description; }
		}

		public int CompareTo(GroupInfo other)
		{
			int result = order.CompareTo(other.order);
			return (result != 0) ? result : string.CompareOrdinal(name, other.name);
		}

		public static string GetUnlockText(UnlockManager.Feature feature)
		{
			if (!Singleton<UnlockManager>.exists || feature == UnlockManager.Feature.None)
			{
				return null;
			}
			MilestoneInfo milestone = Singleton<UnlockManager>.instance.m_featureMilestones[(int)feature];
			return (milestone == null) ? null : milestone.GetLocalizedProgress().m_description;
		}
	}

	private UITabstrip m_Strip;

	public virtual string serviceName
	{
		get { return service.ToString(); }
	}

	public virtual GroupFilter groupFilter
	{
		get { return GroupFilter.None; }
	}

	protected UITabstrip groupStrip
	{
		get
		{
			if (m_Strip == null)
			{
				m_Strip = Find<UITabstrip>("GroupToolstrip");
				m_Strip.eventSelectedIndexChanged += OnTabIndexChangedImpl;
			}
			return m_Strip;
		}
	}

	protected virtual bool IsServiceValid(PrefabInfo info)
	{
		return service != ItemClass.Service.None && info.GetService() == service;
	}

	protected virtual bool IsCategoryRelevant(string category)
	{
		return !string.IsNullOrEmpty(category);
	}

	protected virtual int GetCategoryOrder(string name)
	{
		return int.MaxValue;
	}

	protected virtual GroupInfo CreateGroupInfo(string name, PrefabInfo info)
	{
		return new GroupInfo(name, GetCategoryOrder(name), serviceName);
	}

	protected virtual void AddCustomGroups(PoolList<GroupInfo> groupItems)
	{
	}

	/// <summary>
	/// Makes the panel's own tabs; true when these are all its tabs, false to add the categories
	/// of the prefabs after them.
	/// </summary>
	protected virtual bool CustomRefreshPanel()
	{
		return false;
	}

	protected virtual void OnTabIndexChangedImpl(UIComponent component, int value)
	{
	}

	public override void RefreshPanel()
	{
		CleanPanel(groupStrip);
		if (CustomRefreshPanel())
		{
			return;
		}
		PoolList<GroupInfo> groups = new PoolList<GroupInfo>();
		if ((groupFilter & GroupFilter.Building) != GroupFilter.None)
		{
			int count = PrefabCollection<BuildingInfo>.LoadedCount();
			for (uint i = 0u; i < count; i++)
			{
				BuildingInfo info = PrefabCollection<BuildingInfo>.GetLoaded(i);
				if (info != null && info.m_placementStyle == ItemClass.Placement.Manual && IsServiceValid(info))
				{
					AddToGroup(groups, info);
				}
			}
		}
		AddCustomGroups(groups);
		groups.Sort();
		foreach (GroupInfo group in groups)
		{
			CreateGroupItem(group, "MAIN_CATEGORY");
		}
	}

	private void AddToGroup(PoolList<GroupInfo> groups, PrefabInfo info)
	{
		string category = info.category;
		MilestoneInfo milestone = info.GetUnlockMilestone();
		if (!IsCategoryRelevant(category) || ((groupFilter & GroupFilter.Locked) == GroupFilter.None && !IsUnlocked(milestone)))
		{
			return;
		}
		GroupInfo group = groups.Find(g => g.name == category);
		if (group == null)
		{
			group = CreateGroupInfo(category, info);
			group.m_UnlockMilestone = milestone;
			groups.Add(group);
		}
		else if (!IsUnlocked(group.m_UnlockMilestone))
		{
			group.m_UnlockMilestone = milestone;
		}
	}

	/// <summary>
	/// Spawns the tab of a group; its tooltip is the category's name under localeCategory.
	/// </summary>
	protected UIButton CreateGroupItem(GroupInfo info, string localeCategory)
	{
		bool created;
		UIButton button = SpawnButton(groupStrip, out created);
		bool unlocked = info.isUnlocked;
		string title = Locale.Get(localeCategory, info.name);
		string unlockText = unlocked ? null : info.unlockText;
		button.name = info.name;
		button.text = string.Empty;
		button.tooltip = string.IsNullOrEmpty(unlockText) ? title : (title + " - " + unlockText);
		button.objectUserData = info;
		SetSprites(button, "SubBar" + info.name);
		button.isEnabled = unlocked;
		return button;
	}
}
