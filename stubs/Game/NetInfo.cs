// Stand-in for the game's road prefab: its class, which lanes it has and how fast cars go on it.
using System;
using UnityEngine;

public class NetInfo : PrefabInfo
{
	[Flags]
	public enum LaneType
	{
		None = 0,
		Vehicle = 1,
		Pedestrian = 2
	}

	public ItemClass m_class;

	public NetAI m_netAI;

	public float m_halfWidth = 8f;

	public bool m_hasForwardVehicleLanes;

	public bool m_hasBackwardVehicleLanes;

	public bool m_hasPedestrianLanes;

	public float m_averageVehicleLaneSpeed;

	public VehicleInfo.VehicleType m_vehicleTypes;

	public override void InitializePrefab()
	{
		base.InitializePrefab();
		if (m_netAI == null)
		{
			m_netAI = GetComponent<NetAI>();
		}
		if (m_netAI == null)
		{
			throw new PrefabException(this, "AI missing");
		}
		m_netAI.m_info = this;
	}

	public override PrefabAI GetAI()
	{
		return m_netAI;
	}

	public bool HasLanes(LaneType laneTypes, VehicleInfo.VehicleType vehicleTypes)
	{
		if ((laneTypes & LaneType.Pedestrian) != 0 && m_hasPedestrianLanes)
		{
			return true;
		}
		return (laneTypes & LaneType.Vehicle) != 0 && (m_hasForwardVehicleLanes || m_hasBackwardVehicleLanes) && (m_vehicleTypes & vehicleTypes) != 0;
	}
}

/// <summary>
/// The behaviour of a road prefab.
/// </summary>
public class NetAI : PrefabAI
{
	public NetInfo m_info;

	public virtual bool IsUnderground()
	{
		return false;
	}
}
