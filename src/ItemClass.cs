using System;

/// <summary>
/// The service, sub service and level that a prefab belongs to; budgets, unlocks and info modes
/// are keyed by them.
/// </summary>
public class ItemClass
{
	public enum Service
	{
		None,
		Residential,
		Commercial,
		Industrial,
		Office,
		Citizen,
		Tourism,
		Road,
		Electricity,
		Water,
		Beautification,
		Garbage,
		HealthCare,
		PoliceDepartment,
		Education,
		Monument,
		FireDepartment,
		PublicTransport,
		Disaster,
		PlayerIndustry,
		PlayerEducation,
		Museums,
		VarsitySports
	}

	public enum SubService
	{
		None,
		PublicTransportPost,
		PublicTransportTours,
		BeautificationParks,
		PlayerIndustryForestry,
		PlayerIndustryFarming,
		PlayerIndustryOil,
		PlayerIndustryOre,
		PlayerEducationTradeSchool,
		PlayerEducationLiberalArts,
		PlayerEducationUniversity
	}

	public enum Level
	{
		None = -1,
		Level1,
		Level2,
		Level3,
		Level4,
		Level5
	}

	[Flags]
	public enum Availability
	{
		None = 0,
		Game = 1,
		MapEditor = 2,
		AssetEditor = 4,
		ScenarioEditor = 8,
		ThemeEditor = 16,
		Editors = MapEditor | AssetEditor | ScenarioEditor | ThemeEditor,
		All = Game | Editors
	}

	public enum Placement
	{
		Manual,
		Automatic,
		Procedural
	}

	public enum Zone
	{
		Unzoned,
		Distant,
		ResidentialLow,
		ResidentialHigh,
		CommercialLow,
		CommercialHigh,
		Industrial,
		Office,
		None = 15
	}

	public const int PUBLIC_SERVICE_COUNT = 12;

	public Service m_service;

	public SubService m_subService;

	public Level m_level = Level.None;

	/// <summary>
	/// Public services count from Road; other services have no public index.
	/// </summary>
	public static int GetPublicServiceIndex(Service service)
	{
		int index = service - Service.Road;
		if (index < 0 || index >= PUBLIC_SERVICE_COUNT)
		{
			return -1;
		}
		return index;
	}
}
