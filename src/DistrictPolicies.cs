/// <summary>
/// Holds each district policy in two forms. The per-category [Flags] enums make each policy one
/// bit, so several policies of a category fit in one int. The flat Policies enum gives every policy
/// a single ID. A Policies ID packs the category into the bits from 5 up and the policy's index
/// into the low five bits, and that index is the bit position of the same policy in its category
/// enum. The count constants and the grouping masks follow from these bit layouts.
/// </summary>
public static class DistrictPolicies
{
    /// <summary>
    /// Category values run 0 to 6 in declaration order, which matches a Policies ID shifted right
    /// by five: Services IDs start at 32, and 32 &gt;&gt; 5 = 1 = Services.
    /// </summary>
    public enum Types
    {
        [ColossalFramework.EnumPositionAttribute("", 0)]
        Specialization,
        [ColossalFramework.EnumPositionAttribute("", 1)]
        Services,
        [ColossalFramework.EnumPositionAttribute("", 2)]
        Taxation,
        [ColossalFramework.EnumPositionAttribute("", 3)]
        CityPlanning,
        [ColossalFramework.EnumPositionAttribute("", 4)]
        Special,
        [ColossalFramework.EnumPositionAttribute("", 5)]
        Event,
        [ColossalFramework.EnumPositionAttribute("", 6)]
        Park
    }

    /// <summary>
    /// Each count equals the members of the matching flags enum other than None, which is also one
    /// more than its highest bit index: Specialization runs from bit 0 (Forest) to bit 8
    /// (Hightech), giving 9, and Services from bit 0 to bit 25, giving 26.
    /// </summary>
    public const int SPECIALIZATION_POLICY_COUNT = 9;

    /// <summary>
    /// Bit n here is the same policy as Policies ID n, e.g. Oil is 4 = 1 &lt;&lt; 2 and
    /// Policies.Oil is 2.
    /// </summary>
    [System.Flags]
    public enum Specialization
    {
        None = 0,
        Forest = 1,
        Farming = 2,
        Oil = 4,
        Ore = 8,
        Leisure = 16,
        Tourist = 32,
        Organic = 64,
        Selfsufficient = 128,
        Hightech = 256,
    }

    /// <summary>
    /// Groups the four industry bits, 1 | 2 | 4 | 8 = 15; with the commercial mask 16 | 32 | 64 =
    /// 112, residential 128 and office 256, the four masks add to 511 = 2^9 - 1, so each of the
    /// nine specialization bits is in exactly one group.
    /// </summary>
    public const Specialization IndustrySpecialization = (Specialization.Forest | Specialization.Farming | Specialization.Oil | Specialization.Ore);
    public const Specialization CommercialSpecialization = (Specialization.Leisure | Specialization.Tourist | Specialization.Organic);
    public const Specialization ResidentialSpecialization = Specialization.Selfsufficient;
    public const Specialization OfficeSpecialization = Specialization.Hightech;

    public const int SERVICE_POLICY_COUNT = 26;

    /// <summary>
    /// The top flag, BookFair = 33554432 = 1 &lt;&lt; 25, still fits the enum's signed int.
    /// </summary>
    [System.Flags]
    public enum Services
    {
        None = 0,
        PowerSaving = 1,
        WaterSaving = 2,
        SmokeDetectors = 4,
        RecreationBoost = 8,
        PetBan = 16,
        Recycling = 32,
        SmokingBan = 64,
        EducationBoost =  128,
        RecreationalUse = 256,
        FreeTransport = 512,
        SchoolsOut = 1024,
        DoubleSentences = 2048,
        ExtraInsulation = 4096,
        NoElectricity = 8192,
        OnlyElectricity = 16384,
        HelicopterPriority = 32768,
        PreferFerries = 65536,
        HighTicketPrices = 131072,
        EducationalBlimps = 262144,
        RecyclePlastic = 524288,
        PreferParks = 1048576,
        ParkMaintenanceBoost = 2097152,
        AutomatedSorting = 4194304,
        FreeWifi = 8388608,
        ForProfitEducation = 16777216,
        BookFair = 33554432
    }

    public const int TAXATION_POLICY_COUNT = 11;

    /// <summary>
    /// Bits 0 to 4 hold the raise policies and bits 5 to 9 the lower policies in the same order
    /// (ResLow, ResHigh, ComLow, ComHigh, Office), so each lower bit is its raise bit shifted left
    /// by five, e.g. TaxRaiseOffice 16 &lt;&lt; 5 = 512 = TaxLowerOffice.
    /// </summary>
    [System.Flags]
    public enum Taxation
    {
        None = 0,
        TaxRaiseResLow = 1,
        TaxRaiseResHigh = 2,
        TaxRaiseComLow = 4,
        TaxRaiseComHigh = 8,
        TaxRaiseOffice = 16,
        TaxLowerResLow = 32,
        TaxLowerResHigh = 64,
        TaxLowerComLow = 128,
        TaxLowerComHigh = 256,
        TaxLowerOffice = 512,
        DontTaxLeisure = 1024
    }

    public const int CITYPLANNING_POLICY_COUNT = 23;

    [System.Flags]
    public enum CityPlanning
    {
        None = 0,
        SmallBusiness = 1,
        BigBusiness = 2,
        IndustrySpace = 4,
        HighTechHousing = 8,
        HighriseBan = 16,
        HeavyTrafficBan = 32,
        EncourageBiking = 64,
        BikeBan = 128,
        NoLoudNoises = 256,
        OldTown = 512,
        StuddedTires = 1024,
        AntiSlip = 2048,
        LightningRods = 4096,
        FastRecovery = 8192,
        NoRebuild = 16384,
        VIPArea = 32768,
        CombustionEngineBan = 65536,
        ElectricCars = 131072,
        FilterIndustrialWaste = 262144,
        BoostConnections = 524288,
        WorkersUnion = 1048576,
        AutomatedToll = 2097152,
        Industry4point0 = 4194304
    }

    public const int SPECIAL_POLICY_COUNT = 1;

    /// <summary>
    /// Special has only the Reserved bit, which maps to Policies ID 128 = 4 &lt;&lt; 5 with index
    /// 0.
    /// </summary>
    [System.Flags]
    public enum Special
    {
        None = 0,
        Reserved = 1,
    }

    public const int EVENT_POLICY_COUNT = 17;

    [System.Flags]
    public enum Event
    {
        None = 0,
        SubsidizedYouth = 1,
        ComeOneComeAll = 2,
        MatchSecurity = 4,
        BandAdvertisement = 8,
        PremiumStudio = 16,
        CityParkAd = 32,
        AmusementParkAd = 64,
        NatureReserveAd = 128,
        ZooAd = 256,
        Team01Ad = 512,
        Team02Ad = 1024,
        Team03Ad = 2048,
        Team04Ad = 4096,
        Team05Ad = 8192,
        Team06Ad = 16384,
        Team07Ad = 32768,
        SponsorAd = 65536
    }

    public const int PARK_POLICY_COUNT = 18;

    [System.Flags]
    public enum Park
    {
        None = 0,
        AnimalEthics = 1,
        ParkAdvertisement = 2,
        MainPark = 4,
        FireworksBan = 8,
        FireworksBoost = 16,
        NightTours = 32,
        EvenMoreFun = 64,
        NatureRecycle = 128,
        ImprovedLogistics = 256,
        WorkSafety = 512,
        AdvancedAutomation = 1024,
        StudentHealthcare = 2048,
        FreeLunch = 4096,
        VisitingScholars = 8192,
        UniversalEducation = 16384,
        FreeFanMerchandise = 32768,
        VarsitySportsAds = 65536,
        SponsorshipDeal = 131072
    }

    /// <summary>
    /// Masks the four ad policies at bits 5 to 8: 32 + 64 + 128 + 256 = 480.
    /// </summary>
    public const Event HiddenEventPolicies = Event.CityParkAd | Event.AmusementParkAd | Event.NatureReserveAd | Event.ZooAd;
    /// <summary>
    /// Masks the seven team ad policies at bits 9 to 15: 512 + 1024 + ... + 32768 = 65024, i.e.
    /// 2^16 - 2^9; SponsorAd at bit 16 is in neither mask.
    /// </summary>
    public const Event HiddenVarsityEventPolicies = Event.Team01Ad | Event.Team02Ad | Event.Team03Ad | Event.Team04Ad | Event.Team05Ad | Event.Team06Ad | Event.Team07Ad;

    /// <summary>
    /// IDs are category base plus index, with bases 0, 32, 64, 96, 128, 160 and 192 written as sums
    /// of 1 &lt;&lt; 5, 1 &lt;&lt; 6 and 1 &lt;&lt; 7. Decoding ElectricCars = 64 + 32 + 17 = 113:
    /// 113 &gt;&gt; 5 = 3 is CityPlanning in Types, and 113 &amp; 31 = 17 selects
    /// CityPlanning.ElectricCars = 1 &lt;&lt; 17 = 131072. Five index bits allow 32 policies per
    /// category; Services, the largest, uses 26.
    /// </summary>
    public enum Policies
    {
        /// <summary>
        /// Uses -1 rather than 0 because 0 is already Forest, unlike the flags enums, where None =
        /// 0 means no bits set.
        /// </summary>
        None = -1,

        // Specialization
        [ColossalFramework.EnumPositionAttribute("Industry", "", 0)]
        Forest = 0,
        [ColossalFramework.EnumPositionAttribute("Industry", "", 1)]
        Farming = 1,
        /// <summary>
        /// The third attribute argument is not the ID and need not follow it: Oil (ID 2) carries 3
        /// and Ore (ID 3) carries 2. The first argument splits Specialization into Industry,
        /// Commercial, Residential and Office, each counting from 0.
        /// </summary>
        [ColossalFramework.EnumPositionAttribute("Industry", "", 3)]
        Oil = 2,
        [ColossalFramework.EnumPositionAttribute("Industry", "", 2)]
        Ore = 3,
        /// <summary>
        /// Commercial order is swapped the same way: Leisure (ID 4) carries 1 and Tourist (ID 5)
        /// carries 0.
        /// </summary>
        [ColossalFramework.EnumPositionAttribute("Commercial", "", 1)]
        Leisure = 4,
        [ColossalFramework.EnumPositionAttribute("Commercial", "", 0)]
        Tourist = 5,
        [ColossalFramework.EnumPositionAttribute("Commercial", "", 2)]
        Organic = 6,
        [ColossalFramework.EnumPositionAttribute("Residential", "", 0)]
        Selfsufficient = 7,
        [ColossalFramework.EnumPositionAttribute("Office", "", 0)]
        Hightech = 8,

        // Services
        [ColossalFramework.EnumPositionAttribute("Services", "", 4)]
        PowerSaving = (1 << 5),
        /// <summary>
        /// Services IDs are 32 + bit index: WaterSaving is 33 and Services.WaterSaving is 2 = 1
        /// &lt;&lt; 1.
        /// </summary>
        [ColossalFramework.EnumPositionAttribute("Services", "", 5)]
        WaterSaving = (1 << 5) + 1,
        [ColossalFramework.EnumPositionAttribute("Services", "", 6)]
        SmokeDetectors = (1 << 5) + 2,
        [ColossalFramework.EnumPositionAttribute("Services", "", 11)]
        RecreationBoost = (1 << 5) + 3,
        [ColossalFramework.EnumPositionAttribute("Services", "", 7)]
        PetBan = (1 << 5) + 4,
        [ColossalFramework.EnumPositionAttribute("Services", "", 8)]
        Recycling = (1 << 5) + 5,
        [ColossalFramework.EnumPositionAttribute("Services", "", 9)]
        SmokingBan = (1 << 5) + 6,
        /// <summary>
        /// Positions in Services, Taxation and CityPlanning share one running numbering instead of
        /// restarting per category, so Services values jump, e.g. from 9 to 24 here, around the
        /// Taxation and CityPlanning values.
        /// </summary>
        [ColossalFramework.EnumPositionAttribute("Services", "", 24)]
        EducationBoost = (1 << 5) + 7,
        [ColossalFramework.EnumPositionAttribute("Services", "", 30)]
        RecreationalUse = (1 << 5) + 8,
        [ColossalFramework.EnumPositionAttribute("Services", "", 31)]
        FreeTransport = (1 << 5) + 9,
        [ColossalFramework.EnumPositionAttribute("Services", "", 40)]
        SchoolsOut = (1 << 5) + 10,
        [ColossalFramework.EnumPositionAttribute("Services", "", 47)]
        DoubleSentences = (1 << 5) + 11,
        [ColossalFramework.EnumPositionAttribute("Services", "", 48)]
        ExtraInsulation = (1 << 5) + 12,
        [ColossalFramework.EnumPositionAttribute("Services", "", 49)]
        NoElectricity = (1 << 5) + 13,
        [ColossalFramework.EnumPositionAttribute("Services", "", 50)]
        OnlyElectricity = (1 << 5) + 14,
        [ColossalFramework.EnumPositionAttribute("Services", "", 57)]
        HelicopterPriority = (1 << 5) + 15,
        [ColossalFramework.EnumPositionAttribute("Services", "", 58)]
        PreferFerries = (1 << 5) + 16,
        [ColossalFramework.EnumPositionAttribute("Services", "", 59)]
        HighTicketPrices = (1 << 5) + 17,
        [ColossalFramework.EnumPositionAttribute("Services", "", 60)]
        EducationalBlimps = (1 << 5) + 18,
        [ColossalFramework.EnumPositionAttribute("Services", "", 61)]
        RecyclePlastic = (1 << 5) + 19,
        [ColossalFramework.EnumPositionAttribute("Services", "", 65)]
        PreferParks = (1 << 5) + 20,
        [ColossalFramework.EnumPositionAttribute("Services", "", 66)]
        ParkMaintenanceBoost = (1 << 5) + 21,
        [ColossalFramework.EnumPositionAttribute("Services", "", 71)]
        AutomatedSorting = (1 << 5) + 22,
        /// <summary>
        /// FreeWifi (ID 55) carries 70 and AutomatedSorting (ID 54) carries 71, the reverse of
        /// their ID order.
        /// </summary>
        [ColossalFramework.EnumPositionAttribute("Services", "", 70)]
        FreeWifi = (1 << 5) + 23,
        [ColossalFramework.EnumPositionAttribute("Services", "", 72)]
        ForProfitEducation = (1 << 5) + 24,
        [ColossalFramework.EnumPositionAttribute("Services", "", 73)]
        BookFair = (1 << 5) + 25,

        // Taxation
        [ColossalFramework.EnumPositionAttribute("Taxation", "", 12)]
        TaxRaiseResLow = (1 << 6),
        /// <summary>
        /// Taxation IDs are 64 + bit index, 64 to 74, and its positions 12 to 21 fill the gap
        /// between Services' 11 and CityPlanning's 22.
        /// </summary>
        [ColossalFramework.EnumPositionAttribute("Taxation", "", 13)]
        TaxRaiseResHigh = (1 << 6) + 1,
        [ColossalFramework.EnumPositionAttribute("Taxation", "", 14)]
        TaxRaiseComLow = (1 << 6) + 2,
        [ColossalFramework.EnumPositionAttribute("Taxation", "", 15)]
        TaxRaiseComHigh = (1 << 6) + 3,
        [ColossalFramework.EnumPositionAttribute("Taxation", "", 16)]
        TaxRaiseOffice = (1 << 6) + 4,
        [ColossalFramework.EnumPositionAttribute("Taxation", "", 17)]
        TaxLowerResLow = (1 << 6) + 5,
        [ColossalFramework.EnumPositionAttribute("Taxation", "", 18)]
        TaxLowerResHigh = (1 << 6) + 6,
        [ColossalFramework.EnumPositionAttribute("Taxation", "", 19)]
        TaxLowerComLow = (1 << 6) + 7,
        [ColossalFramework.EnumPositionAttribute("Taxation", "", 20)]
        TaxLowerComHigh = (1 << 6) + 8,
        [ColossalFramework.EnumPositionAttribute("Taxation", "", 21)]
        TaxLowerOffice = (1 << 6) + 9,
        /// <summary>
        /// DontTaxLeisure's position 43 falls between CityPlanning's 42 (BikeBan) and 44
        /// (NoLoudNoises).
        /// </summary>
        [ColossalFramework.EnumPositionAttribute("Taxation", "", 43)]
        DontTaxLeisure = (1 << 6) + 10,

        // CityPlanning
        [ColossalFramework.EnumPositionAttribute("CityPlanning", "", 22)]
        SmallBusiness = (1 << 6) + (1 << 5),
        /// <summary>
        /// CityPlanning IDs are 64 + 32 + index, running 96 to 118.
        /// </summary>
        [ColossalFramework.EnumPositionAttribute("CityPlanning", "", 23)]
        BigBusiness = (1 << 6) + (1 << 5) + 1,
        [ColossalFramework.EnumPositionAttribute("CityPlanning", "", 25)]
        IndustrySpace = (1 << 6) + (1 << 5) + 2,
        [ColossalFramework.EnumPositionAttribute("CityPlanning", "", 26)]
        HighTechHousing = (1 << 6) + (1 << 5) + 3,
        [ColossalFramework.EnumPositionAttribute("CityPlanning", "", 27)]
        HighriseBan = (1 << 6) + (1 << 5) + 4,
        [ColossalFramework.EnumPositionAttribute("CityPlanning", "", 32)]
        HeavyTrafficBan = (1 << 6) + (1 << 5) + 5,
        [ColossalFramework.EnumPositionAttribute("CityPlanning", "", 41)]
        EncourageBiking = (1 << 6) + (1 << 5) + 6,
        [ColossalFramework.EnumPositionAttribute("CityPlanning", "", 42)]
        BikeBan = (1 << 6) + (1 << 5) + 7,
        [ColossalFramework.EnumPositionAttribute("CityPlanning", "", 44)]
        NoLoudNoises = (1 << 6) + (1 << 5) + 8,
        [ColossalFramework.EnumPositionAttribute("CityPlanning", "", 45)]
        OldTown = (1 << 6) + (1 << 5) + 9,
        [ColossalFramework.EnumPositionAttribute("CityPlanning", "", 51)]
        StuddedTires = (1 << 6) + (1 << 5) + 10,
        [ColossalFramework.EnumPositionAttribute("CityPlanning", "", 52)]
        AntiSlip = (1 << 6) + (1 << 5) + 11,
        [ColossalFramework.EnumPositionAttribute("CityPlanning", "", 53)]
        LightningRods = (1 << 6) + (1 << 5) + 12,
        [ColossalFramework.EnumPositionAttribute("CityPlanning", "", 55)]
        FastRecovery = (1 << 6) + (1 << 5) + 13,
        [ColossalFramework.EnumPositionAttribute("CityPlanning", "", 56)]
        NoRebuild = (1 << 6) + (1 << 5) + 14,
        /// <summary>
        /// VIPArea (ID 111) carries 54, ahead of FastRecovery (ID 109) with 55 and NoRebuild (ID
        /// 110) with 56.
        /// </summary>
        [ColossalFramework.EnumPositionAttribute("CityPlanning", "", 54)]
        VIPArea = (1 << 6) + (1 << 5) + 15,
        [ColossalFramework.EnumPositionAttribute("CityPlanning", "", 62)]
        CombustionEngineBan = (1 << 6) + (1 << 5) + 16,
        [ColossalFramework.EnumPositionAttribute("CityPlanning", "", 63)]
        ElectricCars = (1 << 6) + (1 << 5) + 17,
        [ColossalFramework.EnumPositionAttribute("CityPlanning", "", 64)]
        FilterIndustrialWaste = (1 << 6) + (1 << 5) + 18,
        [ColossalFramework.EnumPositionAttribute("CityPlanning", "", 67)]
        BoostConnections = (1 << 6) + (1 << 5) + 19,
        [ColossalFramework.EnumPositionAttribute("CityPlanning", "", 68)]
        WorkersUnion = (1 << 6) + (1 << 5) + 20,
        [ColossalFramework.EnumPositionAttribute("CityPlanning", "", 69)]
        AutomatedToll = (1 << 6) + (1 << 5) + 21,
        [ColossalFramework.EnumPositionAttribute("CityPlanning", "", 74)]
        Industry4point0 = (1 << 6) + (1 << 5) + 22,

        // Special
        [ColossalFramework.EnumPositionAttribute("Special", "", 0)]
        Reserved = (1 << 7),

        // Event
        [ColossalFramework.EnumPositionAttribute("Event", "", 0)]
        SubsidizedYouth = (1 << 7) + (1 << 5),
        /// <summary>
        /// Special's lone Reserved ID is 128; Event IDs are 128 + 32 + index, 160 to 176, and from
        /// here on each category's positions restart at 0 and equal the index.
        /// </summary>
        [ColossalFramework.EnumPositionAttribute("Event", "", 1)]
        ComeOneComeAll = (1 << 7) + (1 << 5) + 1,
        [ColossalFramework.EnumPositionAttribute("Event", "", 2)]
        MatchSecurity = (1 << 7) + (1 << 5) + 2,
        [ColossalFramework.EnumPositionAttribute("Event", "", 3)]
        BandAdvertisement = (1 << 7) + (1 << 5) + 3,
        [ColossalFramework.EnumPositionAttribute("Event", "", 4)]
        PremiumStudio = (1 << 7) + (1 << 5) + 4,
        /// <summary>
        /// CityParkAd through ZooAd (IDs 165 to 168) are the four policies in HiddenEventPolicies.
        /// </summary>
        [ColossalFramework.EnumPositionAttribute("Event", "", 5)]
        CityParkAd = (1 << 7) + (1 << 5) + 5,
        [ColossalFramework.EnumPositionAttribute("Event", "", 6)]
        AmusementParkAd = (1 << 7) + (1 << 5) + 6,
        [ColossalFramework.EnumPositionAttribute("Event", "", 7)]
        NatureReserveAd = (1 << 7) + (1 << 5) + 7,
        [ColossalFramework.EnumPositionAttribute("Event", "", 8)]
        ZooAd = (1 << 7) + (1 << 5) + 8,
        /// <summary>
        /// Team01Ad through Team07Ad (IDs 169 to 175) make up HiddenVarsityEventPolicies.
        /// </summary>
        [ColossalFramework.EnumPositionAttribute("Event", "", 9)]
        Team01Ad = (1 << 7) + (1 << 5) + 9,
        [ColossalFramework.EnumPositionAttribute("Event", "", 10)]
        Team02Ad = (1 << 7) + (1 << 5) + 10,
        [ColossalFramework.EnumPositionAttribute("Event", "", 11)]
        Team03Ad = (1 << 7) + (1 << 5) + 11,
        [ColossalFramework.EnumPositionAttribute("Event", "", 12)]
        Team04Ad = (1 << 7) + (1 << 5) + 12,
        [ColossalFramework.EnumPositionAttribute("Event", "", 13)]
        Team05Ad = (1 << 7) + (1 << 5) + 13,
        [ColossalFramework.EnumPositionAttribute("Event", "", 14)]
        Team06Ad = (1 << 7) + (1 << 5) + 14,
        [ColossalFramework.EnumPositionAttribute("Event", "", 15)]
        Team07Ad = (1 << 7) + (1 << 5) + 15,
        [ColossalFramework.EnumPositionAttribute("Event", "", 16)]
        SponsorAd = (1 << 7) + (1 << 5) + 16,

        // Park
        [ColossalFramework.EnumPositionAttribute("Park", "", 0)]
        AnimalEthics = (1 << 7) + (1 << 6),
        /// <summary>
        /// Park IDs are 128 + 64 + index, running 192 to 209.
        /// </summary>
        [ColossalFramework.EnumPositionAttribute("Park", "", 1)]
        ParkAdvertisement = (1 << 7) + (1 << 6) + 1,
        [ColossalFramework.EnumPositionAttribute("Park", "", 2)]
        MainPark = (1 << 7) + (1 << 6) + 2,
        [ColossalFramework.EnumPositionAttribute("Park", "", 3)]
        FireworksBan = (1 << 7) + (1 << 6) + 3,
        [ColossalFramework.EnumPositionAttribute("Park", "", 4)]
        FireworksBoost = (1 << 7) + (1 << 6) + 4,
        [ColossalFramework.EnumPositionAttribute("Park", "", 5)]
        NightTours = (1 << 7) + (1 << 6) + 5,
        [ColossalFramework.EnumPositionAttribute("Park", "", 6)]
        EvenMoreFun = (1 << 7) + (1 << 6) + 6,
        [ColossalFramework.EnumPositionAttribute("Park", "", 7)]
        NatureRecycle = (1 << 7) + (1 << 6) + 7,
        /// <summary>
        /// From here the first argument changes to IndustryArea, then CampusArea and
        /// CampusAreaVarsity, although the IDs stay in the Park range and the flags stay in the
        /// Park enum.
        /// </summary>
        [ColossalFramework.EnumPositionAttribute("IndustryArea", "", 8)]
        ImprovedLogistics = (1 << 7) + (1 << 6) + 8,
        [ColossalFramework.EnumPositionAttribute("IndustryArea", "", 9)]
        WorkSafety = (1 << 7) + (1 << 6) + 9,
        [ColossalFramework.EnumPositionAttribute("IndustryArea", "", 10)]
        AdvancedAutomation = (1 << 7) + (1 << 6) + 10,
        [ColossalFramework.EnumPositionAttribute("CampusArea", "", 11)]
        StudentHealthcare = (1 << 7) + (1 << 6) + 11,
        [ColossalFramework.EnumPositionAttribute("CampusArea", "", 12)]
        FreeLunch = (1 << 7) + (1 << 6) + 12,
        [ColossalFramework.EnumPositionAttribute("CampusArea", "", 13)]
        VisitingScholars = (1 << 7) + (1 << 6) + 13,
        [ColossalFramework.EnumPositionAttribute("CampusArea", "", 14)]
        UniversalEducation = (1 << 7) + (1 << 6) + 14,
        [ColossalFramework.EnumPositionAttribute("CampusAreaVarsity", "", 15)]
        FreeFanMerchandise = (1 << 7) + (1 << 6) + 15,
        [ColossalFramework.EnumPositionAttribute("CampusAreaVarsity", "", 16)]
        VarsitySportsAds = (1 << 7) + (1 << 6) + 16,
        /// <summary>
        /// SponsorshipDeal is the highest ID, 192 + 17 = 209; 209 &gt;&gt; 5 = 6 is Park in Types,
        /// and 1 &lt;&lt; 17 = 131072 is Park.SponsorshipDeal.
        /// </summary>
        [ColossalFramework.EnumPositionAttribute("CampusAreaVarsity", "", 17)]
        SponsorshipDeal = (1 << 7) + (1 << 6) + 17
    }
}
