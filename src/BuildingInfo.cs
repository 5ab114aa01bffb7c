using System;
using UnityEngine;

/// <summary>
/// A building prefab: its class, lot size and shape, and the BuildingAI component beside it that
/// runs the buildings made from it.
/// </summary>
public class BuildingInfo : PrefabInfo
{
	public enum ZoningMode
	{
		Straight,
		CornerLeft,
		CornerRight
	}

	/// <summary>
	/// A building placed with its parent: position and angle (degrees) are relative to the parent.
	/// </summary>
	[Serializable]
	public class SubInfo
	{
		public BuildingInfo m_buildingInfo;

		public Vector3 m_position;

		public float m_angle;

		public bool m_fixedHeight;
	}

	public ItemClass m_class;

	public ItemClass.Placement m_placementStyle;

	public int m_cellWidth = 1;

	public int m_cellLength = 1;

	public Vector3 m_size;

	public bool m_circular;

	public bool m_fixedHeight;

	public bool m_hasPedestrianPaths;

	public int m_hasParkingSpaces;

	public float m_collisionHeight;

	public ZoningMode m_zoningMode;

	public PropInfo.DoorType m_doorMask;

	public SubInfo[] m_subBuildings;

	public MilestoneInfo m_UnlockMilestone;

	public string m_UICategory;

	[NonSerialized]
	public BuildingAI m_buildingAI;

	[NonSerialized]
	public BuildingInfoGen m_generatedInfo;

	public override string category => this.m_UICategory;

	public override void InitializePrefab()
	{
		base.InitializePrefab();
		if (this.m_class == null)
		{
			throw new PrefabException(this, "Class missing");
		}
		this.m_buildingAI = base.GetComponent<BuildingAI>();
		if (this.m_buildingAI == null)
		{
			throw new PrefabException(this, "AI missing");
		}
		this.m_buildingAI.m_info = this;
		if (this.m_generatedInfo == null)
		{
			// The lot is 8 units a cell; the mesh bounds default to the lot and the prefab's height.
			this.m_generatedInfo = new BuildingInfoGen();
			this.m_generatedInfo.m_min = new Vector3((float)this.m_cellWidth * -4f, 0f, (float)this.m_cellLength * -4f);
			this.m_generatedInfo.m_max = new Vector3((float)this.m_cellWidth * 4f, this.m_size.y, (float)this.m_cellLength * 4f);
		}
		this.m_buildingAI.InitializePrefab();
	}

	public override void DestroyPrefab()
	{
		if (this.m_buildingAI != null)
		{
			this.m_buildingAI.DestroyPrefab();
			this.m_buildingAI.m_info = null;
		}
		base.DestroyPrefab();
	}

	public override void CheckReferences()
	{
		base.CheckReferences();
		if (this.m_subBuildings != null)
		{
			for (int i = 0; i < this.m_subBuildings.Length; i++)
			{
				if (this.m_subBuildings[i].m_buildingInfo == null)
				{
					throw new PrefabException(this, "Sub building " + i + " missing");
				}
			}
		}
	}

	public override PrefabAI GetAI()
	{
		return this.m_buildingAI;
	}

	public override MilestoneInfo GetUnlockMilestone()
	{
		return this.m_UnlockMilestone;
	}

	public override ItemClass.Service GetService()
	{
		return (this.m_class == null) ? ItemClass.Service.None : this.m_class.m_service;
	}

	public override ItemClass.SubService GetSubService()
	{
		return (this.m_class == null) ? ItemClass.SubService.None : this.m_class.m_subService;
	}

	public override ItemClass.Level GetClassLevel()
	{
		return (this.m_class == null) ? ItemClass.Level.None : this.m_class.m_level;
	}

	public override int GetConstructionCost()
	{
		return (this.m_buildingAI == null) ? 0 : this.m_buildingAI.GetConstructionCost();
	}

	public override int GetMaintenanceCost()
	{
		return (this.m_buildingAI == null) ? 0 : this.m_buildingAI.GetMaintenanceCost();
	}

	/// <summary>
	/// Hands the per-instance shader values to the renderer; nothing is drawn here.
	/// </summary>
	public void SetRenderParameters(ushort buildingID, Vector3 position, Quaternion rotation, Vector4 buildingState, Vector4 objectIndex, float activeIndex, int specialIndex, bool specialBool, Color color, Color emissive)
	{
	}
}
