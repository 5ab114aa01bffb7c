using ColossalFramework.UI;
using UnityEngine;

/// <summary>
/// Base of the legend panels of the info views: finds the tab strip and refreshes the figures every
/// frame while visible.
/// </summary>
public abstract class InfoViewPanel : ToolsModifierControl
{
	protected UITabstrip m_Tabstrip;

	protected virtual void Start()
	{
		m_Tabstrip = Find<UITabstrip>("Tabstrip");
	}

	protected abstract void UpdatePanel();

	private void Update()
	{
		if (component.isVisible)
		{
			UpdatePanel();
		}
	}

	/// <summary>
	/// Capacity as a whole percentage of need, clamped to 0-100; full when nothing is needed.
	/// </summary>
	public static int GetPercentage(int capacity, int need)
	{
		if (need <= 0)
		{
			return (capacity > 0) ? 100 : 0;
		}
		return Mathf.Clamp(Mathf.RoundToInt((float)capacity * 100f / (float)need), 0, 100);
	}

	/// <summary>
	/// A tab whose service is still locked is disabled.
	/// </summary>
	protected void SetTabUnlockedState(UIButton tab, ItemClass.Service service)
	{
		tab.isEnabled = IsUnlocked(service);
	}
}
