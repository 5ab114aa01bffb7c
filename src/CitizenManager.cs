using System;
using ColossalFramework;
using ColossalFramework.Math;
using UnityEngine;

/// <summary>
/// Holds the citizens, their building units and the instances walking the city, and steps each
/// instance's AI every simulation frame.
/// </summary>
public class CitizenManager : SimulationManagerBase<CitizenManager, CitizenProperties>, ISimulationManager
{
	public const int MAX_CITIZEN_COUNT = 1048576;

	public const int MAX_UNIT_COUNT = 524288;

	public const int MAX_INSTANCE_COUNT = 65536;

	public Array32<Citizen> m_citizens;

	public Array32<CitizenUnit> m_units;

	public Array16<CitizenInstance> m_instances;

	public int m_unitCount;

	protected override void Awake()
	{
		base.Awake();
		this.m_citizens = new Array32<Citizen>(MAX_CITIZEN_COUNT);
		this.m_units = new Array32<CitizenUnit>(MAX_UNIT_COUNT);
		this.m_instances = new Array16<CitizenInstance>(MAX_INSTANCE_COUNT);
		// Item 0 of each array stands for "none" and is never handed out.
		uint item;
		this.m_citizens.CreateItem(out item);
		this.m_units.CreateItem(out item);
		ushort instance;
		this.m_instances.CreateItem(out instance);
	}

	/// <summary>
	/// A new citizen of the given age (in the simulation's age units) and family, in good health.
	/// </summary>
	public bool CreateCitizen(out uint citizen, int age, int family, ref Randomizer r)
	{
		if (!this.m_citizens.CreateItem(out citizen))
		{
			citizen = 0u;
			return false;
		}
		Citizen data = default(Citizen);
		data.m_flags = Citizen.Flags.Created;
		data.m_age = (byte)Mathf.Clamp(age, 0, 255);
		data.m_family = (byte)family;
		data.m_health = (byte)r.Int32(50, 100);
		data.m_wellbeing = (byte)r.Int32(50, 100);
		this.m_citizens.m_buffer[citizen] = data;
		return true;
	}

	/// <summary>
	/// Releases the citizen with its instance, and takes it out of the units of its buildings.
	/// </summary>
	public void ReleaseCitizen(uint citizen)
	{
		ref Citizen data = ref this.m_citizens.m_buffer[citizen];
		if ((data.m_flags & Citizen.Flags.Created) == Citizen.Flags.None)
		{
			return;
		}
		if (data.m_instance != 0)
		{
			ushort instance = data.m_instance;
			this.m_instances.m_buffer[instance].m_citizen = 0u;
			data.m_instance = 0;
			this.ReleaseCitizenInstance(instance);
		}
		Building[] buildings = Singleton<BuildingManager>.instance.m_buildings.m_buffer;
		if (data.m_homeBuilding != 0)
		{
			data.RemoveFromUnits(citizen, buildings[data.m_homeBuilding].m_citizenUnits, CitizenUnit.Flags.Home);
		}
		if (data.m_workBuilding != 0)
		{
			data.RemoveFromUnits(citizen, buildings[data.m_workBuilding].m_citizenUnits, CitizenUnit.Flags.Work | CitizenUnit.Flags.Student);
		}
		if (data.m_visitBuilding != 0)
		{
			data.RemoveFromUnits(citizen, buildings[data.m_visitBuilding].m_citizenUnits, CitizenUnit.Flags.Visit);
		}
		InstanceID id = default(InstanceID);
		id.Citizen = citizen;
		Singleton<InstanceManager>.instance.ReleaseInstance(id);
		data = default(Citizen);
		this.m_citizens.ReleaseItem(citizen);
	}

	/// <summary>
	/// A new instance of the info, for the citizen (0 for a figure of its own); its AI sets it up.
	/// </summary>
	public bool CreateCitizenInstance(out ushort instance, ref Randomizer randomizer, CitizenInfo info, uint citizen)
	{
		if (!this.m_instances.CreateItem(out instance))
		{
			instance = 0;
			return false;
		}
		CitizenInstance data = default(CitizenInstance);
		data.m_flags = CitizenInstance.Flags.Created;
		data.Info = info;
		data.m_citizen = citizen;
		this.m_instances.m_buffer[instance] = data;
		if (citizen != 0u)
		{
			this.m_citizens.m_buffer[citizen].m_instance = instance;
		}
		info.m_citizenAI.CreateInstance(instance, ref this.m_instances.m_buffer[instance]);
		return true;
	}

	public void ReleaseCitizenInstance(ushort instance)
	{
		ref CitizenInstance data = ref this.m_instances.m_buffer[instance];
		if ((data.m_flags & (CitizenInstance.Flags.Created | CitizenInstance.Flags.Deleted)) != CitizenInstance.Flags.Created)
		{
			return;
		}
		data.m_flags |= CitizenInstance.Flags.Deleted;
		CitizenInfo info = data.Info;
		if (info != null && info.m_citizenAI != null)
		{
			info.m_citizenAI.ReleaseInstance(instance, ref data);
		}
		if (data.m_citizen != 0u && this.m_citizens.m_buffer[data.m_citizen].m_instance == instance)
		{
			this.m_citizens.m_buffer[data.m_citizen].m_instance = 0;
		}
		InstanceID id = default(InstanceID);
		id.CitizenInstance = instance;
		Singleton<InstanceManager>.instance.ReleaseInstance(id);
		data = default(CitizenInstance);
		this.m_instances.ReleaseItem(instance);
	}

	/// <summary>
	/// One of the loaded citizen prefabs of the service that stands for the gender, sub culture and
	/// phase of life, each equally likely; null when there is none.
	/// </summary>
	public CitizenInfo GetGroupCitizenInfo(ref Randomizer r, ItemClass.Service service, Citizen.Gender gender, Citizen.SubCulture subCulture, Citizen.AgePhase agePhase)
	{
		CitizenInfo result = null;
		uint found = 0u;
		int count = PrefabCollection<CitizenInfo>.LoadedCount();
		for (int i = 0; i < count; i++)
		{
			CitizenInfo info = PrefabCollection<CitizenInfo>.GetLoaded((uint)i);
			if (info != null && info.m_class != null && info.m_class.m_service == service && info.m_gender == gender && info.m_subCulture == subCulture && info.m_agePhase == agePhase)
			{
				if (r.Int32(found + 1u) == found)
				{
					result = info;
				}
				found++;
			}
		}
		return result;
	}

	protected override void SimulationStepImpl(int subStep)
	{
		if (subStep == 0)
		{
			return;
		}
		CitizenInstance[] buffer = this.m_instances.m_buffer;
		for (int i = 1; i < buffer.Length; i++)
		{
			if ((buffer[i].m_flags & (CitizenInstance.Flags.Created | CitizenInstance.Flags.Deleted)) == CitizenInstance.Flags.Created)
			{
				CitizenInfo info = buffer[i].Info;
				if (info != null && info.m_citizenAI != null)
				{
					info.m_citizenAI.SimulationStep((ushort)i, ref buffer[i], Vector3.zero);
				}
			}
		}
	}

	string ISimulationManager.GetName()
	{
		return this.GetName();
	}

	ThreadProfiler ISimulationManager.GetSimulationProfiler()
	{
		return this.GetSimulationProfiler();
	}

	void ISimulationManager.SimulationStep(int subStep)
	{
		this.SimulationStep(subStep);
	}
}
