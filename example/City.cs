/*
 * Builds in code the objects a game would otherwise read from its scene and asset files, then
 * starts a new game from a map and lets callers advance it frame by frame. Load works in a fixed
 * order. First come the manager singletons, then the properties components, the prefab collections
 * and the UI panels. One engine frame follows, then the tool option bars, and the level load comes
 * last. The private helpers create a fresh game object, asset or UI component on each call and
 * return it for the caller to fill in. No helper caches or shares what it returns.
 */
using System.Collections.Generic;
using System.Reflection;
using ColossalFramework;
using ColossalFramework.UI;
using UnityEngine;

/// <summary>
/// Does the engine's part of the start: what the game's scene and asset files would hold is made
/// here (the managers, their properties with blank art, the prefabs, the UI view), then a new city
/// is loaded. The frames are run through the engine loop.
/// </summary>
public static class City
{
	/// <summary>
	/// Set to true on the first Load and never cleared. Every later call therefore returns before
	/// creating anything, and no second set of managers, properties objects or prefab collections
	/// can be made.
	/// </summary>
	private static bool m_loaded;

	public static void Load()
	{
		if (m_loaded)
		{
			return;
		}
		m_loaded = true;
		CreateManagers();
		CreateProperties();
		CreatePrefabs();
		CreateView();
		// This frame comes after every creation step, so all values CreateProperties set are in
		// place when the frame hands them over. It comes before CreateToolOptions, whose option
		// bars rely on the tool manager having received its tools in this frame.
		EngineLoop.RunFrame();
		CreateToolOptions();
		// The level load comes last, once every prefab collection is initialized and the UI
		// exists. The update mode asks for a new game from a map rather than loading a saved game.
		Singleton<LoadingManager>.instance.LoadLevel(SimulationManager.UpdateMode.NewGameFromMap);
	}

	/// <summary>
	/// Runs one engine frame per iteration, so a frames value of zero or less does nothing. Run
	/// does not call Load itself; callers load the city first, as Program does.
	/// </summary>
	public static void Run(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			EngineLoop.RunFrame();
		}
	}

	/// <summary>
	/// Each line only reads an instance property and throws the value away with a discard. The
	/// first access is what gets each manager made, in this order, before any properties object or
	/// prefab exists.
	/// </summary>
	private static void CreateManagers()
	{
		_ = SingletonLite<ColossalFramework.Globalization.LocaleManager>.instance;
		_ = Singleton<SimulationManager>.instance;
		_ = Singleton<LoadingManager>.instance;
		_ = Singleton<EconomyManager>.instance;
		_ = Singleton<UnlockManager>.instance;
		_ = Singleton<InstanceManager>.instance;
		_ = Singleton<ImmaterialResourceManager>.instance;
		_ = Singleton<TransferManager>.instance;
		_ = Singleton<MessageManager>.instance;
		_ = Singleton<NotificationManager>.instance;
		_ = Singleton<RenderManager>.instance;
		_ = Singleton<TerrainManager>.instance;
		_ = Singleton<WeatherManager>.instance;
		_ = Singleton<NetManager>.instance;
		_ = Singleton<PropManager>.instance;
		_ = Singleton<GuideManager>.instance;
		_ = Singleton<InfoManager>.instance;
		_ = Singleton<ToolManager>.instance;
		_ = Singleton<DistrictManager>.instance;
		_ = Singleton<BuildingManager>.instance;
		_ = Singleton<CitizenManager>.instance;
		_ = Singleton<EventManager>.instance;
		_ = Singleton<DisasterManager>.instance;
		_ = Singleton<CoverageManager>.instance;
	}

	/// <summary>
	/// Each call makes a new game object named name that holds only this one component. Every
	/// properties object and controller below therefore lives on its own object, and the returned
	/// component is the caller's handle for setting its fields.
	/// </summary>
	private static T Component<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	/// <summary>
	/// Makes a new material over a new shader on each call. No two callers share one, so changing
	/// one blank material never changes another.
	/// </summary>
	private static Material BlankMaterial()
	{
		return new Material(new Shader());
	}

	/// <summary>
	/// Builds a curve with exactly two keys, (x0, y0) and (x1, y1). For example, Curve(0f, 3f,
	/// 1000f, 2f) gives 3 at time 0 and 2 at time 1000. The keys' default tangents and the curve's
	/// wrap mode decide the values in between and outside that range.
	/// </summary>
	private static AnimationCurve Curve(float x0, float y0, float x1, float y1)
	{
		return new AnimationCurve(new Keyframe(x0, y0), new Keyframe(x1, y1));
	}

	/// <summary>
	/// The properties objects; their Awake queues their hand-over, which the loader runs on the
	/// next frame, after the values below are set.
	/// </summary>
	private static void CreateProperties()
	{
		DistrictProperties district = Component<DistrictProperties>("DistrictProperties");
		// The area name font gets both a base font and a blank material, and the icon atlas below
		// also gets a material. Neither district text asset has these left unset.
		UIDynamicFont font = new UIDynamicFont();
		font.baseFont = new Font();
		font.material = BlankMaterial();
		district.m_areaNameFont = font;
		district.m_areaIconAtlas = new UITextureAtlas();
		district.m_areaIconAtlas.material = BlankMaterial();
		district.m_areaNameShader = new Shader();
		district.m_areaIconShader = new Shader();
		district.m_areaMaterial = BlankMaterial();
		// Edge colours are opaque, and each area fill uses the same hue at alpha 0.3. Each Info
		// colour is copied from its normal counterpart, so the info view draws districts and parks
		// in the same colours as the normal view.
		district.m_districtEdgeColor = new Color(0.2f, 0.6f, 1f, 1f);
		district.m_districtAreaColor = new Color(0.2f, 0.6f, 1f, 0.3f);
		district.m_districtEdgeColorInfo = district.m_districtEdgeColor;
		district.m_districtAreaColorInfo = district.m_districtAreaColor;
		district.m_parkEdgeColor = new Color(0.3f, 0.8f, 0.3f, 1f);
		district.m_parkAreaColor = new Color(0.3f, 0.8f, 0.3f, 0.3f);
		district.m_parkEdgeColorInfo = district.m_parkEdgeColor;
		district.m_parkAreaColorInfo = district.m_parkAreaColor;
		district.m_districtNameColor = Color.white;
		district.m_parkNameColor = new Color(0f, 1f, 0f, 1f);
		district.m_industryNameColor = new Color(1f, 0.92f, 0.016f, 1f);
		district.m_campusNameColor = new Color(0f, 1f, 1f, 1f);
		district.m_nameShadowColor = new Color(0f, 0f, 0f, 1f);
		district.m_districtNameColorInfo = Color.white;
		district.m_parkNameColorInfo = new Color(0f, 1f, 0f, 1f);
		district.m_industryNameColorInfo = new Color(1f, 0.92f, 0.016f, 1f);
		district.m_campusNameColorInfo = new Color(0f, 1f, 1f, 1f);
		district.m_nameShadowColorInfo = new Color(0f, 0f, 0f, 1f);
		// SetParkProperties writes into tables held by the district properties' park properties.
		// It indexes those tables but never allocates them, so they must already be sized when
		// this runs.
		SetParkProperties(district.m_parkProperties);
		Component<BuildingProperties>("BuildingProperties").m_highlightShader = new Shader();
		CoverageProperties coverage = Component<CoverageProperties>("CoverageProperties");
		coverage.m_goodCoverage = new Color(0f, 1f, 0f, 1f);
		coverage.m_badCoverage = new Color(1f, 0f, 0f, 1f);
		DisasterProperties disaster = Component<DisasterProperties>("DisasterProperties");
		disaster.m_markerMaterial = BlankMaterial();
		disaster.m_targetTexture = new Texture2D(1, 1);
		// Uses a zero-length array rather than null, so there are no disaster settings but still
		// an array to iterate.
		disaster.m_disasterSettings = new DisasterProperties.DisasterSettings[0];
		Component<GuideController>("GuideController").m_academicYearMidterm = new GuideInfo();
		InfoProperties info = Component<InfoProperties>("InfoProperties");
		// Creates thirty entries. The loop gives each one its own new ModeProperties, so none
		// stays null, and every entry gets the same five colours.
		info.m_modeProperties = new InfoProperties.ModeProperties[30];
		for (int i = 0; i < info.m_modeProperties.Length; i++)
		{
			info.m_modeProperties[i] = new InfoProperties.ModeProperties();
			info.m_modeProperties[i].m_activeColor = new Color(0f, 1f, 0f, 1f);
			info.m_modeProperties[i].m_activeColorB = new Color(0f, 1f, 1f, 1f);
			info.m_modeProperties[i].m_inactiveColor = new Color(0.5f, 0.5f, 0.5f, 1f);
			info.m_modeProperties[i].m_targetColor = new Color(1f, 0.92f, 0.016f, 1f);
			info.m_modeProperties[i].m_negativeColor = new Color(1f, 0f, 0f, 1f);
		}
		info.m_neutralColor = Color.white;
		// Adds the disaster tool to the tool controller's own game object, next to the controller,
		// rather than to an object of its own.
		Component<ToolController>("Tool Controller").gameObject.AddComponent<DisasterTool>();
		Component<TerrainProperties>("TerrainProperties").m_dirtPrice = 100;
		Component<PropProperties>("PropProperties");
		Component<Camera>("Main Camera");
	}

	/// <summary>
	/// Fills the level entries of each park type from 1 upward, the industry and campus level
	/// tables, the campus settings and the area-wide curves. Every value comes from a fixed formula
	/// of the level number. Type 0 gets neither level entries nor an upkeep curve.
	/// </summary>
	private static void SetParkProperties(DistrictParkProperties park)
	{
		for (int type = 1; type < DistrictParkProperties.TYPE_COUNT; type++)
		{
			for (int level = 0; level < DistrictParkProperties.LEVEL_COUNT; level++)
			{
				// The level tables are flat, with a stride of 6 entries per type, so type 2 at
				// level 3 is index 2 * 6 + 3 = 15. If LEVEL_COUNT were above 6, one type's levels
				// would overlap the next type's.
				DistrictParkProperties.ParkLevelInfo info = park.m_parkLevelInfo[type * 6 + level];
				// Values grow linearly with the level. Level 0 gives an attractiveness cap of 50,
				// both factors 10, range 300, capacity factor 100 and level-up requirements of 0.
				// Level 2 gives 150, 20, 500, 200, with requirements of 20 and 10.
				info.m_maxAttractiveness = 50 * (level + 1);
				info.m_attractivenessFactor = 10 + 5 * level;
				info.m_entertainmentFactor = 10 + 5 * level;
				info.m_entertainmentRange = 300f + 100f * level;
				info.m_visitorCapacityFactor = 100 + 50 * level;
				info.m_defaultTicketPrice = 1000;
				info.m_visitorLevelupRequirement = 10 * level;
				info.m_entertainmentLevelupRequirement = 5 * level;
				// Creates a new milestone for each type and level. It is named from the park
				// type's enum name and the level, so Zoo at level 2 becomes ZooLevel2.
				park.m_parkLevelMilestones[type * 6 + level] = new ManualMilestone();
				park.m_parkLevelMilestones[type * 6 + level].m_name = ((DistrictPark.ParkType)type).ToString() + "Level" + level;
			}
			// One upkeep curve per park type, falling from 3 at 0 to 2 at 1000.
			park.m_parkAreaUpkeepCost[type] = Curve(0f, 3f, 1000f, 2f);
		}
		for (int level = 0; level < DistrictParkProperties.LEVEL_COUNT; level++)
		{
			// Industry levels improve in steps of 10. The processing rate factor runs 100, 110,
			// 120, the pollution factor runs 100, 90, 80, and both level-up requirements are 0 at
			// level 0.
			park.m_industryLevelInfo[level].m_processingRateFactor = 100 + 10 * level;
			park.m_industryLevelInfo[level].m_pollutionFactor = 100 - 10 * level;
			park.m_industryLevelInfo[level].m_productionLevelupRequirement = 100 * level;
			park.m_industryLevelInfo[level].m_workerLevelupRequirement = 5 * level;
			// Campus requirements use level - 1 clamped at 0, so levels 0 and 1 both need nothing.
			// Level 3 needs 200 students, 4 academic works and 100 attractiveness.
			park.m_campusLevelInfo[level].m_studentsRequirement = 100 * Mathf.Max(0, level - 1);
			park.m_campusLevelInfo[level].m_academicWorksRequirement = 2 * Mathf.Max(0, level - 1);
			park.m_campusLevelInfo[level].m_attractivenessRequirement = 50 * Mathf.Max(0, level - 1);
			// Tuition per student is 5 + level cast to uint, so level 0 gives 5 and level 4 gives
			// 9.
			park.m_campusLevelInfo[level].m_tuitionMoneyPerStudent = (uint)(5 + level);
			park.m_campusLevelInfo[level].m_exchangeStudentAttractiveness = 10 * level;
			// The maintenance cap is flat, at 100 at both ends of the curve.
			park.m_parkAreaMaxMaintenanceLevel[level] = Curve(0f, 100f, 1000f, 100f);
		}
		DistrictParkProperties.CampusProperties campus = park.m_campusProperties;
		campus.m_academicStaffCountMin = 5;
		campus.m_academicStaffCountMax = 20;
		campus.m_academicStaffMaxChanceBonus = 10;
		// The wage curve's keys sit on the staff bounds set just above: 5 staff cost 500 and 20
		// staff cost 2000.
		campus.m_academicStaffWageCost = Curve(5f, 500f, 20f, 2000f);
		campus.m_academicWorkBaseChance = 5;
		campus.m_campusBuildingMaxAcademicChanceBonus = 10;
		campus.m_studentsNeededForAcademicWorkChance = 100;
		campus.m_researchGrantPrice = 5000;
		campus.m_initialWinPercentageChance = 50;
		campus.m_randomChanceModifier = 10;
		campus.m_attractivenessBonusPerMatchWon = 2;
		campus.m_attractivenessBonusPerTrophy = 10;
		campus.m_maxVarsityAttractivenessBonus = 100;
		campus.m_minPrizePerTrophy = 1000;
		campus.m_prizeStep = 500;
		// Area-wide curves over 0 to 1000: deterioration rises from 1 to 10, and the entertainment
		// factor falls from 1 to 0.5.
		park.m_parkAreaDeteriorationRate = Curve(0f, 1f, 1000f, 10f);
		park.m_parkAreaEntertainmentFactor = Curve(0f, 1f, 1000f, 0.5f);
	}

	/// <summary>
	/// Returns a new ItemClass on every call, even for identical arguments. Prefabs that must share
	/// one object get the same returned instance, as the three university buildings do.
	/// </summary>
	private static ItemClass Class(ItemClass.Service service, ItemClass.SubService subService, ItemClass.Level level)
	{
		ItemClass itemClass = new ItemClass();
		itemClass.m_service = service;
		itemClass.m_subService = subService;
		itemClass.m_level = level;
		return itemClass;
	}

	/// <summary>
	/// A building prefab: the info and its AI on one object, as the asset holds them.
	/// </summary>
	private static T BuildingPrefab<T>(List<BuildingInfo> prefabs, string name, ItemClass itemClass, int width, int length) where T : BuildingAI
	{
		// The info and the AI are two components on one new game object. Callers reach the info
		// through GetComponent on the AI that is returned.
		GameObject gameObject = new GameObject(name);
		BuildingInfo info = gameObject.AddComponent<BuildingInfo>();
		info.m_class = itemClass;
		info.m_placementStyle = ItemClass.Placement.Manual;
		info.m_cellWidth = width;
		info.m_cellLength = length;
		// Each cell is 8 units and the height is fixed at 20, so a 4 by 4 prefab measures 32 by 20
		// by 32.
		info.m_size = new Vector3(width * 8f, 20f, length * 8f);
		// The info goes into the list before the AI is added. The list order, and so the array
		// given to InitializePrefabs, follows the order of the BuildingPrefab calls.
		prefabs.Add(info);
		return gameObject.AddComponent<T>();
	}

	private static void CreatePrefabs()
	{
		// Each prefab kind is gathered first and then registered once, with its whole array, in a
		// single InitializePrefabs call.
		List<BuildingInfo> buildings = new List<BuildingInfo>();
		// This one class object is shared by the administration, faculty and library. Every other
		// prefab gets its own class from Class.
		ItemClass university = Class(ItemClass.Service.PlayerEducation, ItemClass.SubService.PlayerEducationUniversity, ItemClass.Level.Level1);
		// The administration is the University's main campus building and the one that supports
		// the academic year event. The faculty and library join the same campus type with student
		// counts.
		MainCampusBuildingAI administration = BuildingPrefab<MainCampusBuildingAI>(buildings, "University Administration", university, 4, 4);
		administration.m_campusType = DistrictPark.ParkType.University;
		administration.m_supportEvents = EventManager.EventType.AcademicYear;
		CampusBuildingAI faculty = BuildingPrefab<CampusBuildingAI>(buildings, "University Faculty", university, 3, 3);
		faculty.m_campusType = DistrictPark.ParkType.University;
		faculty.m_studentCount = 200;
		faculty.m_workPlaceCount = 20;
		// Sets the door mask on the info that shares the AI's game object.
		faculty.GetComponent<BuildingInfo>().m_doorMask = PropInfo.DoorType.HangAround;
		CampusBuildingAI library = BuildingPrefab<CampusBuildingAI>(buildings, "University Library", university, 2, 2);
		library.m_campusType = DistrictPark.ParkType.University;
		library.m_studentCount = 100;
		library.m_campusAttractiveness = 20;
		library.GetComponent<BuildingInfo>().m_doorMask = PropInfo.DoorType.HangAround;
		VarsitySportsArenaAI arena = BuildingPrefab<VarsitySportsArenaAI>(buildings, "Basketball Arena", Class(ItemClass.Service.VarsitySports, ItemClass.SubService.None, ItemClass.Level.Level1), 4, 4);
		arena.m_sports = DistrictPark.Sports.Basketball;
		arena.m_supportEvents = EventManager.EventType.VarsitySports;
		arena.GetComponent<BuildingInfo>().m_doorMask = PropInfo.DoorType.HangAround;
		arena.m_visitPlaceCount = 100;
		// The two main gates share a class and a visitor count and differ only in park type,
		// Generic or Zoo. The pavilion and enclosure below both belong to Zoo parks.
		ParkGateAI gate = BuildingPrefab<ParkGateAI>(buildings, "City Park Main Gate", Class(ItemClass.Service.Beautification, ItemClass.SubService.BeautificationParks, ItemClass.Level.Level1), 2, 1);
		gate.m_parkType = DistrictPark.ParkType.Generic;
		gate.m_mainGate = true;
		gate.m_visitPlaceCount = 100;
		ParkGateAI zooGate = BuildingPrefab<ParkGateAI>(buildings, "Zoo Main Gate", Class(ItemClass.Service.Beautification, ItemClass.SubService.BeautificationParks, ItemClass.Level.Level1), 2, 1);
		zooGate.m_parkType = DistrictPark.ParkType.Zoo;
		zooGate.m_mainGate = true;
		zooGate.m_visitPlaceCount = 100;
		ParkBuildingAI pavilion = BuildingPrefab<ParkBuildingAI>(buildings, "Park Pavilion", Class(ItemClass.Service.Beautification, ItemClass.SubService.BeautificationParks, ItemClass.Level.Level1), 2, 2);
		pavilion.m_entertainmentAccumulation = 100;
		pavilion.m_attractivenessAccumulation = 500;
		pavilion.m_visitPlaceCount = 50;
		pavilion.m_parkType = DistrictPark.ParkType.Zoo;
		BuildingPrefab<ParkBuildingAI>(buildings, "Zoo Enclosure", Class(ItemClass.Service.Beautification, ItemClass.SubService.BeautificationParks, ItemClass.Level.Level1), 3, 3).m_parkType = DistrictPark.ParkType.Zoo;
		// The farm main building and the crop field share the Farming industry type. Only the
		// field produces output: grain at rate 100.
		MainIndustryBuildingAI farm = BuildingPrefab<MainIndustryBuildingAI>(buildings, "Farm Main Building", Class(ItemClass.Service.PlayerIndustry, ItemClass.SubService.PlayerIndustryFarming, ItemClass.Level.Level1), 3, 3);
		farm.m_industryType = DistrictPark.ParkType.Farming;
		farm.m_workPlaceCount = 10;
		IndustryBuildingAI field = BuildingPrefab<IndustryBuildingAI>(buildings, "Crop Field", Class(ItemClass.Service.PlayerIndustry, ItemClass.SubService.PlayerIndustryFarming, ItemClass.Level.Level1), 4, 4);
		field.m_industryType = DistrictPark.ParkType.Farming;
		field.m_workPlaceCount = 10;
		field.m_outputResource = TransferManager.TransferReason.Grain;
		field.m_outputRate = 100;
		SchoolAI school = BuildingPrefab<SchoolAI>(buildings, "Elementary School", Class(ItemClass.Service.Education, ItemClass.SubService.None, ItemClass.Level.Level1), 3, 3);
		school.m_studentCount = 300;
		school.GetComponent<BuildingInfo>().m_UICategory = "EducationDefault";
		// Each of these five prefabs is made in one expression. The returned AI is not kept, and
		// only the info's UI category is set through GetComponent.
		BuildingPrefab<PlayerBuildingAI>(buildings, "Disaster Response Unit", Class(ItemClass.Service.Disaster, ItemClass.SubService.None, ItemClass.Level.Level1), 3, 3).GetComponent<BuildingInfo>().m_UICategory = "FireDepartmentDisaster";
		BuildingPrefab<PoliceStationAI>(buildings, "Police Station", Class(ItemClass.Service.PoliceDepartment, ItemClass.SubService.None, ItemClass.Level.Level1), 2, 2).GetComponent<BuildingInfo>().m_UICategory = "PoliceDefault";
		BuildingPrefab<FireStationAI>(buildings, "Fire Station", Class(ItemClass.Service.FireDepartment, ItemClass.SubService.None, ItemClass.Level.Level1), 2, 2).GetComponent<BuildingInfo>().m_UICategory = "FireDepartmentFire";
		BuildingPrefab<PlayerBuildingAI>(buildings, "Medical Clinic", Class(ItemClass.Service.HealthCare, ItemClass.SubService.None, ItemClass.Level.Level1), 2, 2).GetComponent<BuildingInfo>().m_UICategory = "HealthcareDefault";
		BuildingPrefab<PlayerBuildingAI>(buildings, "Coal Power Plant", Class(ItemClass.Service.Electricity, ItemClass.SubService.None, ItemClass.Level.Level1), 4, 4).GetComponent<BuildingInfo>().m_UICategory = "ElectricityDefault";
		// The stadium supports football events. The museum below is registered with no settings
		// beyond its class and size.
		MonumentAI stadium = BuildingPrefab<MonumentAI>(buildings, "Stadium", Class(ItemClass.Service.Monument, ItemClass.SubService.None, ItemClass.Level.Level1), 6, 6);
		stadium.m_supportEvents = EventManager.EventType.Football;
		BuildingPrefab<MuseumAI>(buildings, "Museum", Class(ItemClass.Service.Monument, ItemClass.SubService.None, ItemClass.Level.Level1), 4, 4);
		// Registers every building made above under Buildings, in BuildingPrefab call order.
		PrefabCollection<BuildingInfo>.InitializePrefabs("Buildings", buildings.ToArray(), null);

		// Creates a single road prefab with a plain NetAI on the same object.
		NetInfo road = new GameObject("Basic Road").AddComponent<NetInfo>();
		road.gameObject.AddComponent<NetAI>();
		road.m_class = Class(ItemClass.Service.Road, ItemClass.SubService.None, ItemClass.Level.Level1);
		// The chained assignment sets forward lanes, backward lanes and pedestrian lanes all to
		// true. Car is the only vehicle type.
		road.m_hasForwardVehicleLanes = road.m_hasBackwardVehicleLanes = road.m_hasPedestrianLanes = true;
		road.m_averageVehicleLaneSpeed = 1f;
		road.m_vehicleTypes = VehicleInfo.VehicleType.Car;
		PrefabCollection<NetInfo>.InitializePrefabs("Roads", new NetInfo[] { road }, null);

		DisasterInfo sinkhole = new GameObject("Sinkhole").AddComponent<DisasterInfo>();
		sinkhole.gameObject.AddComponent<DisasterAI>();
		// The cooldown is 4096 frames; the u suffix makes the literal a uint.
		sinkhole.m_cooldownFrames = 4096u;
		PrefabCollection<DisasterInfo>.InitializePrefabs("Disasters", new DisasterInfo[] { sinkhole }, null);

		// The ad board's only variation is the park ad board, at probability 100 and tied to the
		// CityParkAd event policy. Both props go into the collection, so the variation points at a
		// registered prefab.
		PropInfo board = PropPrefab("Ad Board");
		PropInfo parkAd = PropPrefab("City Park Ad Board");
		board.m_variations = new PropInfo.Variation[] { new PropInfo.Variation { m_prop = parkAd, m_probability = 100, m_eventPolicy = DistrictPolicies.Event.CityParkAd } };
		PrefabCollection<PropInfo>.InitializePrefabs("Props", new PropInfo[] { board, parkAd }, null);

		// Three special citizens come first. Then the loops add one HumanAI prefab for every
		// gender and age phase, for each of the Residential and Tourism services.
		List<CitizenInfo> citizens = new List<CitizenInfo>();
		citizens.Add(CitizenPrefab<TogaPartygoerAI>("Toga Partygoer Male", ItemClass.Service.PlayerEducation, Citizen.Gender.Male, Citizen.SubCulture.Hippie, Citizen.AgePhase.Adult0));
		citizens.Add(CitizenPrefab<TogaPartygoerAI>("Toga Partygoer Female", ItemClass.Service.PlayerEducation, Citizen.Gender.Female, Citizen.SubCulture.Hippie, Citizen.AgePhase.Adult0));
		citizens.Add(CitizenPrefab<ServicePersonAI>("Mascot", ItemClass.Service.VarsitySports, Citizen.Gender.Male, Citizen.SubCulture.Generic, Citizen.AgePhase.Young0));
		foreach (ItemClass.Service service in new ItemClass.Service[] { ItemClass.Service.Residential, ItemClass.Service.Tourism })
		{
			foreach (Citizen.Gender gender in System.Enum.GetValues(typeof(Citizen.Gender)))
			{
				foreach (Citizen.AgePhase agePhase in System.Enum.GetValues(typeof(Citizen.AgePhase)))
				{
					// Each name joins the service, gender and age phase with spaces, for example
					// Residential Male Adult0. All of these use the Generic subculture.
					citizens.Add(CitizenPrefab<HumanAI>(service + " " + gender + " " + agePhase, service, gender, Citizen.SubCulture.Generic, agePhase));
				}
			}
		}
		PrefabCollection<CitizenInfo>.InitializePrefabs("Citizens", citizens.ToArray(), null);

		// The events object stays inactive while its collection and prefabs are assembled. Unity
		// holds back the Awake of a component added to an inactive object until activation, so the
		// collection wakes with m_prefabs already set.
		GameObject events = new GameObject("Events");
		events.SetActive(false);
		EventCollection collection = events.AddComponent<EventCollection>();
		// Each event prefab lives on its own game object, separate from the collection's object.
		AcademicYearAI academicYear = EventPrefab<AcademicYearAI>("Academic Year", EventManager.EventType.AcademicYear, EventManager.EventGroup.Campus);
		// The duration is 24 * 30 = 720.
		academicYear.m_eventDuration = 24f * 30f;
		VarsitySportsMatchAI match = EventPrefab<VarsitySportsMatchAI>("Basketball Match", EventManager.EventType.VarsitySports, EventManager.EventGroup.Sports);
		match.m_sport = DistrictPark.SportIndex.Basketball;
		match.m_ticketPrice = 2000;
		match.m_opponentColors = new Color[] { new Color(1f, 0f, 0f, 1f), new Color(0f, 0f, 1f, 1f) };
		// The collection stores the EventInfo components, fetched from the objects whose AI
		// EventPrefab returned.
		collection.m_prefabs = new EventInfo[] { academicYear.GetComponent<EventInfo>(), match.GetComponent<EventInfo>() };
		events.SetActive(true);
	}

	/// <summary>
	/// Builds a prop whose mesh is a single triangle, shared by the prop's own renderer and by its
	/// LOD object.
	/// </summary>
	private static PropInfo PropPrefab(string name)
	{
		GameObject gameObject = new GameObject(name);
		Mesh mesh = new Mesh();
		// The triangle is 4 units wide (x from -2 to 2) and 3 tall. This matches the generated
		// size (4, 3, 0) and the triangle area 0.5 * 4 * 3 = 6 set below.
		mesh.vertices = new Vector3[] { new Vector3(-2f, 0f, 0f), new Vector3(2f, 0f, 0f), new Vector3(0f, 3f, 0f) };
		mesh.triangles = new int[] { 0, 1, 2 };
		gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
		Material material = BlankMaterial();
		gameObject.AddComponent<MeshRenderer>().sharedMaterial = material;
		PropInfo info = gameObject.AddComponent<PropInfo>();
		// The LOD object is a separate game object with the same mesh and a second material over
		// the main material's shader.
		info.m_lodObject = new GameObject(name + " LOD");
		info.m_lodObject.AddComponent<MeshFilter>().sharedMesh = mesh;
		info.m_lodObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(material.shader);
		// Every prop made here gets its own Beautification class.
		info.m_class = Class(ItemClass.Service.Beautification, ItemClass.SubService.None, ItemClass.Level.Level1);
		info.m_generatedInfo = new PropInfoGen();
		info.m_generatedInfo.m_size = new Vector3(4f, 3f, 0f);
		info.m_generatedInfo.m_triangleArea = 6f;
		return info;
	}

	private static CitizenInfo CitizenPrefab<T>(string name, ItemClass.Service service, Citizen.Gender gender, Citizen.SubCulture subCulture, Citizen.AgePhase agePhase) where T : CitizenAI
	{
		GameObject gameObject = new GameObject(name);
		CitizenInfo info = gameObject.AddComponent<CitizenInfo>();
		// Citizen classes carry only the service; the subservice and level are both None.
		info.m_class = Class(service, ItemClass.SubService.None, ItemClass.Level.None);
		info.m_gender = gender;
		info.m_subCulture = subCulture;
		info.m_agePhase = agePhase;
		// T decides the AI type, so the same helper makes HumanAI, TogaPartygoerAI and
		// ServicePersonAI prefabs.
		gameObject.AddComponent<T>();
		return info;
	}

	private static T EventPrefab<T>(string name, EventManager.EventType type, EventManager.EventGroup group) where T : EventAI
	{
		GameObject gameObject = new GameObject(name);
		EventInfo info = gameObject.AddComponent<EventInfo>();
		info.m_type = type;
		info.m_group = group;
		// Returns the AI. The EventInfo stays reachable through GetComponent on the same object,
		// which is how CreatePrefabs collects it.
		return gameObject.AddComponent<T>();
	}

	/// <summary>
	/// The UI view with the panels that the simulation opens by itself, the world info panels, the
	/// key shortcuts and the panels whose layout sets their controls.
	/// </summary>
	private static void CreateView()
	{
		// Called first, before any panel is fetched from the library below.
		UIView.GetAView();
		AcademicYearReportPanel report = UIView.library.Get<AcademicYearReportPanel>("AcademicYearReportPanel");
		// The buttons are wired in code here. Each lambda ignores its component and event
		// arguments and calls the panel's own method.
		report.Find<UIButton>("PrevYear").eventClick += (c, p) => report.OnPrevYear();
		report.Find<UIButton>("NextYear").eventClick += (c, p) => report.OnNextYear();
		CampusWorldInfoPanel campus = UIView.library.Get<CampusWorldInfoPanel>("CampusWorldInfoPanel");
		campus.Find<UIButton>("ButtonBuyResearchGrant").eventClick += (c, p) => campus.OnBuyResearchGrant();
		VenueWorldInfoPanel venue = UIView.library.Get<VenueWorldInfoPanel>("VenueWorldInfoPanel");
		venue.m_policyActiveColor = new Color(0.2f, 0.8f, 0.2f, 1f);
		venue.m_policyInactiveColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		// The results of these two lookups are not kept.
		UIView.library.Get<CitizenWorldInfoPanel>("CitizenWorldInfoPanel");
		UIView.library.Get<GameKeyShortcuts>("GameKeyShortcuts");
		// The button template is registered before the info view panels and the info views bar are
		// made.
		UITemplateManager.AddTemplate("InfoViewButtonTemplate", typeof(UIButton));
		// Each strip gets one button per tab name, in order. The entertainment strip is widened to
		// 600 through the strip that Tabs returns.
		Tabs(UIView.library.Get<EducationInfoViewPanel>("EducationInfoViewPanel").component, "Tabstrip", "Elementary", "High", "University", "Campus", "Library");
		Tabs(UIView.library.Get<EntertainmentInfoViewPanel>("EntertainmentInfoViewPanel").component, "Tabstrip", "ParkNPlazas", "UniqueBuildings", "Parks", "Libraries", "SportArenas").width = 600f;
		// The info views panel gets its UIPanel when constructed, is attached to the view and
		// hidden, then deactivated. The InfoViewsBar added next therefore wakes on reactivation,
		// after its child container is set.
		GameObject infoViews = new GameObject("InfoViewsPanel", typeof(UIPanel));
		UIView.GetAView().AttachUIComponent(infoViews).Hide();
		infoViews.SetActive(false);
		infoViews.AddComponent<InfoViewsBar>().m_ChildContainer = infoViews.GetComponent<UIPanel>().AddUIComponent<UIPanel>();
		infoViews.SetActive(true);
		// The gameplay options panel is built under the options panel's component rather than at
		// the view's root.
		OptionsGameplayPanel options = LayoutPanel<OptionsGameplayPanel>("OptionsGameplayPanel", UIView.library.Get<OptionsMainPanel>("OptionsPanel").component);
		// The fields looked up here are children that LayoutPanel created from serialized fields.
		// Each name is a field name without its first two characters.
		options.Find<UITextField>("AutoSaveInterval").eventTextSubmitted += options.OnApplyAutoSaveInterval;
		options.Find<UITextField>("EditorAutoSaveInterval").eventTextSubmitted += options.OnApplyEditorAutoSaveInterval;
		// With a null parent, these three panels go to the view's root and start hidden.
		LayoutPanel<ParadoxSteamLinkingPanel>("ParadoxSteamLinkingPanel", null);
		LayoutPanel<ParadoxSteamConfirmOverwriteSteamPanel>("ParadoxSteamConfirmOverwriteSteamPanel", null);
		LayoutPanel<ParadoxSteamLoginWithSteamFirstTimePanel>("ParadoxSteamLoginWithSteamFirstTimePanel", null);
	}

	/// <summary>
	/// A tab strip of a panel's layout: a button per tab, in tab order.
	/// </summary>
	private static UITabstrip Tabs(UIComponent parent, string name, params string[] tabs)
	{
		// Adds buttons in argument order, each named after its tab; with no tab names the strip
		// has no buttons. The strip is returned so callers can size it.
		UITabstrip strip = parent.AddUIComponent<UITabstrip>();
		strip.name = name;
		foreach (string tab in tabs)
		{
			strip.AddUIComponent<UIButton>().name = tab;
		}
		return strip;
	}

	/// <summary>
	/// The tools' option bars; their Awake takes the tools from the scene's tool controller, which
	/// the first frame has handed to the tool manager.
	/// </summary>
	private static void CreateToolOptions()
	{
		// Finds OptionsBar by name; it must already exist when this runs. Both option panels are
		// built under it.
		UIComponent optionsBar = UIView.Find<UIPanel>("OptionsBar");
		// The district option panel is itself the tab strip, with one button per brush size. The
		// DistrictOptionPanel component goes on that strip's game object.
		UITabstrip districtOptions = Tabs(optionsBar, "DistrictOptionPanel", "BrushSmall", "BrushMedium", "BrushLarge");
		districtOptions.gameObject.AddComponent<DistrictOptionPanel>();
		// The landscaping panel is a plain panel holding a brush size strip and a strength button
		// with three states.
		UIPanel landscapingOptions = optionsBar.AddUIComponent<UIPanel>();
		landscapingOptions.name = "LandscapingOptionPanel";
		Tabs(landscapingOptions, "BrushSizeStrip", "BrushSmall", "BrushMedium", "BrushLarge");
		UIMultiStateButton strength = landscapingOptions.AddUIComponent<UIMultiStateButton>();
		strength.name = "BrushStrength";
		strength.stateCount = 3;
		LandscapingOptionPanel landscaping = landscapingOptions.gameObject.AddComponent<LandscapingOptionPanel>();
		// Each of the four brushes gets a new default BrushInfo.
		landscaping.m_ShiftBrushInfo = new LandscapingOptionPanel.BrushInfo();
		landscaping.m_LevelBrushInfo = new LandscapingOptionPanel.BrushInfo();
		landscaping.m_SoftenBrushInfo = new LandscapingOptionPanel.BrushInfo();
		landscaping.m_SlopeBrushInfo = new LandscapingOptionPanel.BrushInfo();
	}

	/// <summary>
	/// A panel whose layout sets its control's serialized fields: built inactive, each serialized
	/// control a child named after its field, then activated (Awake runs with the fields set).
	/// </summary>
	private static T LayoutPanel<T>(string name, UIComponent parent) where T : MonoBehaviour
	{
		GameObject gameObject = new GameObject(name);
		gameObject.SetActive(false);
		UIPanel panel = gameObject.AddComponent<UIPanel>();
		T control = gameObject.AddComponent<T>();
		// Only non-public instance fields are read. Public fields are skipped even if marked
		// SerializeField, and private fields declared in base classes of T are not returned
		// either.
		foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
		{
			if (field.IsDefined(typeof(SerializeField), false))
			{
				// The child's type is the field's own type, so each such field must have a
				// UIComponent type for AddUIComponent to take it.
				UIComponent child = panel.AddUIComponent(field.FieldType);
				// Drops the first two characters of the field name, so a field named m_Foo gives a
				// child named Foo, the name callers pass to Find. A field name shorter than two
				// characters makes Substring throw.
				child.name = field.Name.Substring(2);
				field.SetValue(control, child);
			}
		}
		// Without a parent, the panel goes to the view's root and is hidden. With a parent, it is
		// attached under it and its visibility is left unchanged.
		if (parent == null)
		{
			UIView.GetAView().AttachUIComponent(gameObject);
			panel.Hide();
		}
		else
		{
			parent.AttachUIComponent(gameObject);
		}
		// The control is returned only after activation, so any handler the caller adds afterwards
		// comes after its Awake.
		gameObject.SetActive(true);
		return control;
	}
}
