/*
 * Base behaviour for the prefab AI of a person or creature, where every virtual member does
 * nothing or returns a neutral default until a subclass overrides it. CitizenInfo.InitializePrefab
 * sets m_info and then calls InitializeAI. CitizenManager calls CreateInstance after storing the
 * new instance. It calls ReleaseInstance once the Deleted flag is set, and SimulationStep on every
 * non-zero substep for each instance that is created and not deleted.
 */
using ColossalFramework.Globalization;
using UnityEngine;

/// <summary>
/// Behaviour of a person or creature prefab: what its instances do from creation to release,
/// and what the info panels say about them.
/// </summary>
public class CitizenAI : PrefabAI
{
	/// <summary>
	/// CitizenInfo.InitializePrefab fills this in; because it is not serialized, it is set again on
	/// each load.
	/// </summary>
	[System.NonSerialized]
	public CitizenInfo m_info;

	public virtual bool IsAnimal()
	{
		return false;
	}

	public virtual void CreateInstance(ushort instanceID, ref CitizenInstance data)
	{
	}

	public virtual void LoadInstance(ushort instanceID, ref CitizenInstance data)
	{
	}

	public virtual void ReleaseInstance(ushort instanceID, ref CitizenInstance data)
	{
	}

	public virtual void SimulationStep(ushort instanceID, ref CitizenInstance data, Vector3 physicsLodRefPos)
	{
	}

	public virtual void SetSource(ushort instanceID, ref CitizenInstance data, ushort sourceBuilding)
	{
	}

	/// <summary>
	/// Treats the index as a building (targetIsNode false), so subclasses override only the
	/// four-argument overload.
	/// </summary>
	public void SetTarget(ushort instanceID, ref CitizenInstance data, ushort targetBuilding)
	{
		this.SetTarget(instanceID, ref data, targetBuilding, false);
	}

	public virtual void SetTarget(ushort instanceID, ref CitizenInstance data, ushort targetIndex, bool targetIsNode)
	{
	}

	public virtual void BuildingRelocated(ushort instanceID, ref CitizenInstance data, ushort building)
	{
	}

	public virtual void EnterParkArea(ushort instanceID, ref CitizenInstance data, byte park, ushort gateID)
	{
	}

	public virtual string GenerateName(ushort instanceID, bool useCitizen)
	{
		return null;
	}

	public virtual Color GetColor(ushort instanceID, ref CitizenInstance data, InfoManager.InfoMode infoMode)
	{
		// A figure with CustomColor shows its own m_color, converted from Color32; any other
		// figure is white.
		return ((data.m_flags & CitizenInstance.Flags.CustomColor) != CitizenInstance.Flags.None) ? (Color)data.m_color : Color.white;
	}

	public virtual string GetDebugString(ushort instanceID, ref CitizenInstance data)
	{
		return string.Empty;
	}

	public virtual string GetLocalizedStatus(ushort instanceID, ref CitizenInstance data, out InstanceID target)
	{
		target = InstanceID.Empty;
		return Locale.Get("CITIZEN_STATUS_CONFUSED");
	}

	/// <summary>
	/// The citizen-based overload, with the same confused status and empty target as the instance
	/// overload.
	/// </summary>
	public virtual string GetLocalizedStatus(uint citizenID, ref Citizen data, out InstanceID target)
	{
		target = InstanceID.Empty;
		return Locale.Get("CITIZEN_STATUS_CONFUSED");
	}
}
