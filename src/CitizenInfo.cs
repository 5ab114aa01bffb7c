using System;
using UnityEngine;

/// <summary>
/// The prefab of a person or creature: its class, who it stands for (gender, sub culture, phase
/// of life) and its CitizenAI.
/// </summary>
public class CitizenInfo : PrefabInfo
{
	public ItemClass m_class;

	public Citizen.Gender m_gender;

	public Citizen.SubCulture m_subCulture;

	public Citizen.AgePhase m_agePhase;

	/// <summary>
	/// Distance walked in one simulation frame.
	/// </summary>
	public float m_walkSpeed = 1f;

	[NonSerialized]
	public CitizenAI m_citizenAI;

	public override void InitializePrefab()
	{
		base.InitializePrefab();
		if (this.m_citizenAI == null)
		{
			this.m_citizenAI = base.GetComponent<CitizenAI>();
			this.m_citizenAI.m_info = this;
			this.m_citizenAI.InitializeAI();
		}
	}

	public override void DestroyPrefab()
	{
		if (this.m_citizenAI != null)
		{
			this.m_citizenAI.ReleaseAI();
			this.m_citizenAI = null;
		}
		base.DestroyPrefab();
	}

	public override PrefabAI GetAI()
	{
		return this.m_citizenAI;
	}

	public override ItemClass.Service GetService()
	{
		return (this.m_class != null) ? this.m_class.m_service : ItemClass.Service.None;
	}
}
