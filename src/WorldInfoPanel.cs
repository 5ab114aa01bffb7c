using System.Collections.Generic;
using ColossalFramework;
using ColossalFramework.UI;
using UnityEngine;

/// <summary>
/// Base of the panels that show one thing in the world (a building, a park, a citizen): it keeps
/// the target and refreshes its figures every frame while visible.
/// </summary>
public abstract class WorldInfoPanel : ToolsModifierControl
{
	private static readonly List<WorldInfoPanel> m_Panels = new List<WorldInfoPanel>();

	protected InstanceID m_InstanceID;

	protected Vector3 m_WorldMousePosition;

	protected virtual void Start()
	{
		if (!m_Panels.Contains(this))
		{
			m_Panels.Add(this);
		}
	}

	private void OnDestroy()
	{
		m_Panels.Remove(this);
	}

	public void SetTarget(Vector3 worldMousePosition, InstanceID id)
	{
		m_WorldMousePosition = worldMousePosition;
		m_InstanceID = id;
		OnSetTarget();
		UpdateBindings();
	}

	protected virtual void OnSetTarget()
	{
	}

	protected virtual void UpdateBindings()
	{
	}

	protected virtual void OnHide()
	{
	}

	/// <summary>
	/// The target is valid while the thing it names still exists.
	/// </summary>
	protected virtual bool IsValidTarget()
	{
		switch (m_InstanceID.Type)
		{
		case InstanceType.Building:
			return Singleton<BuildingManager>.exists && (Singleton<BuildingManager>.instance.m_buildings.m_buffer[m_InstanceID.Building].m_flags & Building.Flags.Created) != 0;
		case InstanceType.Park:
			return Singleton<DistrictManager>.exists && (Singleton<DistrictManager>.instance.m_parks.m_buffer[m_InstanceID.Park].m_flags & DistrictPark.Flags.Created) != 0;
		case InstanceType.District:
			return Singleton<DistrictManager>.exists && (Singleton<DistrictManager>.instance.m_districts.m_buffer[m_InstanceID.District].m_flags & District.Flags.Created) != 0;
		case InstanceType.Citizen:
			return Singleton<CitizenManager>.exists && (Singleton<CitizenManager>.instance.m_citizens.m_buffer[m_InstanceID.Citizen].m_flags & Citizen.Flags.Created) != 0;
		default:
			return !m_InstanceID.IsEmpty;
		}
	}

	public void Show()
	{
		component.Show();
	}

	/// <summary>
	/// Closes the panel; a panel only hidden for a while (through the library) is not closed.
	/// </summary>
	public void Hide()
	{
		component.Hide();
		OnHide();
	}

	/// <summary>
	/// Late in the frame, so a derived panel's own Update does not take its place.
	/// </summary>
	private void LateUpdate()
	{
		if (component.isVisible)
		{
			UpdateBindings();
		}
	}

	/// <summary>
	/// Shows the library's panel of type T and points it at the instance.
	/// </summary>
	public static void Show<T>(Vector3 worldMousePosition, InstanceID instanceID) where T : WorldInfoPanel
	{
		T panel = UIView.library.Show<T>(typeof(T).Name);
		if (panel != null)
		{
			panel.SetTarget(worldMousePosition, instanceID);
		}
	}

	public static void HideAllWorldInfoPanels()
	{
		foreach (WorldInfoPanel panel in m_Panels.ToArray())
		{
			panel.Hide();
		}
	}
}
