using System;
using ColossalFramework;
using ColossalFramework.Math;

/// <summary>
/// One person of the city: where they live, work and visit, their state and their instance
/// (the walking figure) while they are out.
/// </summary>
public struct Citizen
{
	[Flags]
	public enum Flags : uint
	{
		None = 0u,
		Created = 1u,
		Tourist = 2u,
		Dead = 4u,
		Student = 8u,
		Education1 = 16u,
		Education2 = 32u,
		Education3 = 64u
	}

	public enum Location
	{
		Home,
		Work,
		Visit,
		Moving
	}

	public enum Gender
	{
		Male,
		Female
	}

	public enum SubCulture
	{
		Generic,
		Hippie,
		Hipster,
		Redneck,
		Gangsta
	}

	public enum AgePhase
	{
		Child,
		Teen0,
		Teen1,
		Young0,
		Young1,
		Young2,
		Adult0,
		Adult1,
		Adult2,
		Adult3,
		Senior0,
		Senior1,
		Senior2,
		Senior3
	}

	public enum AgeGroup
	{
		Child,
		Teen,
		Young,
		Adult,
		Senior
	}

	public enum Wealth
	{
		Low,
		Medium,
		High
	}

	public enum Education
	{
		Uneducated,
		OneSchool,
		TwoSchools,
		ThreeSchools
	}

	public enum Happiness
	{
		Bad,
		Poor,
		Good,
		Excellent,
		Superb
	}

	/// <summary>
	/// What a building gathers about the citizens of its units during a step.
	/// </summary>
	public struct BehaviourData
	{
		public int m_deadCount;
	}

	public const int AGE_LIMIT_CHILD = 15;

	public const int AGE_LIMIT_TEEN = 45;

	public const int AGE_LIMIT_YOUNG = 90;

	public const int AGE_LIMIT_ADULT = 180;

	public Flags m_flags;

	public ushort m_homeBuilding;

	public ushort m_workBuilding;

	public ushort m_visitBuilding;

	public ushort m_instance;

	public byte m_age;

	public byte m_health;

	public byte m_wellbeing;

	public byte m_family;

	public Location m_location;

	public Location CurrentLocation
	{
		get
		{
			return this.m_location;
		}
		set
		{
			this.m_location = value;
		}
	}

	public bool Dead
	{
		get
		{
			return (this.m_flags & Flags.Dead) != Flags.None;
		}
		set
		{
			this.m_flags = value ? (this.m_flags | Flags.Dead) : (this.m_flags & ~Flags.Dead);
		}
	}

	public Education EducationLevel
	{
		get
		{
			int count = 0;
			if ((this.m_flags & Flags.Education1) != Flags.None)
			{
				count++;
			}
			if ((this.m_flags & Flags.Education2) != Flags.None)
			{
				count++;
			}
			if ((this.m_flags & Flags.Education3) != Flags.None)
			{
				count++;
			}
			return (Education)count;
		}
	}

	public static Gender GetGender(uint citizenID)
	{
		return (Gender)new Randomizer(citizenID).Int32(2u);
	}

	public static AgeGroup GetAgeGroup(int age)
	{
		if (age < AGE_LIMIT_CHILD)
		{
			return AgeGroup.Child;
		}
		if (age < AGE_LIMIT_TEEN)
		{
			return AgeGroup.Teen;
		}
		if (age < AGE_LIMIT_YOUNG)
		{
			return AgeGroup.Young;
		}
		return (age < AGE_LIMIT_ADULT) ? AgeGroup.Adult : AgeGroup.Senior;
	}

	/// <summary>
	/// The phase of life that picks the look: teens, young and adults in sub-phases by education,
	/// seniors by the citizen's own seed.
	/// </summary>
	public static AgePhase GetAgePhase(Education education, int age, uint citizenID)
	{
		switch (GetAgeGroup(age))
		{
		case AgeGroup.Child:
			return AgePhase.Child;
		case AgeGroup.Teen:
			return (education == Education.Uneducated) ? AgePhase.Teen0 : AgePhase.Teen1;
		case AgeGroup.Young:
			return AgePhase.Young0 + Math.Min((int)education, 2);
		case AgeGroup.Adult:
			return AgePhase.Adult0 + (int)education;
		default:
			return AgePhase.Senior0 + new Randomizer(citizenID).Int32(4u);
		}
	}

	public static int GetHappiness(int health, int wellbeing)
	{
		return (health + wellbeing + 1) >> 1;
	}

	public static Happiness GetHappinessLevel(int happiness)
	{
		if (happiness < 25)
		{
			return Happiness.Bad;
		}
		if (happiness < 50)
		{
			return Happiness.Poor;
		}
		if (happiness < 75)
		{
			return Happiness.Good;
		}
		return (happiness < 90) ? Happiness.Excellent : Happiness.Superb;
	}

	public ushort GetBuildingByLocation()
	{
		switch (this.m_location)
		{
		case Location.Home:
			return this.m_homeBuilding;
		case Location.Work:
			return this.m_workBuilding;
		case Location.Visit:
			return this.m_visitBuilding;
		default:
			return 0;
		}
	}

	/// <summary>
	/// The look of the citizen: its instance's while it is out, otherwise one picked by its gender
	/// and phase of life.
	/// </summary>
	public CitizenInfo GetCitizenInfo(uint citizenID)
	{
		CitizenManager instance = Singleton<CitizenManager>.instance;
		if (this.m_instance != 0)
		{
			return instance.m_instances.m_buffer[this.m_instance].Info;
		}
		Randomizer randomizer = new Randomizer(citizenID);
		ItemClass.Service service = ((this.m_flags & Flags.Tourist) != Flags.None) ? ItemClass.Service.Tourism : ItemClass.Service.Residential;
		return instance.GetGroupCitizenInfo(ref randomizer, service, GetGender(citizenID), SubCulture.Generic, GetAgePhase(this.EducationLevel, this.m_age, citizenID));
	}

	/// <summary>
	/// A student's school level is that of the school they go to (their work building).
	/// </summary>
	public ItemClass.Level GetCurrentSchoolLevel(uint citizenID)
	{
		if ((this.m_flags & Flags.Student) == Flags.None || this.m_workBuilding == 0)
		{
			return ItemClass.Level.None;
		}
		BuildingInfo info = Singleton<BuildingManager>.instance.m_buildings.m_buffer[this.m_workBuilding].Info;
		return (info != null) ? info.m_class.m_level : ItemClass.Level.None;
	}

	public bool AddToUnit(uint citizen, ref CitizenUnit data)
	{
		for (int i = 0; i < 5; i++)
		{
			if (data.GetCitizen(i) == 0u)
			{
				data.SetCitizen(i, citizen);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Takes the citizen out of every unit of the kind in the chain that starts at unit.
	/// </summary>
	public void RemoveFromUnits(uint citizen, uint unit, CitizenUnit.Flags flag)
	{
		CitizenUnit[] units = Singleton<CitizenManager>.instance.m_units.m_buffer;
		int count = 0;
		while (unit != 0u)
		{
			if ((units[unit].m_flags & flag) != CitizenUnit.Flags.None)
			{
				for (int i = 0; i < 5; i++)
				{
					if (units[unit].GetCitizen(i) == citizen)
					{
						units[unit].SetCitizen(i, 0u);
					}
				}
			}
			unit = units[unit].m_nextUnit;
			if (++count > CitizenManager.MAX_UNIT_COUNT)
			{
				CODebugBase<LogChannel>.Error(LogChannel.Core, "Invalid list detected!\n" + Environment.StackTrace);
				break;
			}
		}
	}
}
