/*
 * Fills a citizen's info panel with a happiness sprite, an occupation line, a workplace button, an
 * AI-supplied status and a target button. Start wires the workplace and target buttons to the
 * shared OnTargetClick handler, and UpdateBindings stores the InstanceID each button should open
 * in its objectUserData on every refresh. Occupation is decided in order: tourist or exchange
 * student, then current school, then job title, then unemployed. Job titles come from the
 * workplace AI when it supplies one, and otherwise from a localized generic title.
 */
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.Math;
using ColossalFramework.UI;

public abstract class HumanWorldInfoPanel : LivingCreatureWorldInfoPanel
{
    protected UISprite m_Happiness;
    protected UILabel m_Occupation;
    protected UIButton m_Workplace;
    protected UILabel m_Status;
    protected UIButton m_Target;
    /// <summary>
    /// Static and reseeded with the citizen ID before each use, so a given citizen always makes the
    /// same draw.
    /// </summary>
    private static Randomizer m_randomizer;

    protected override void Start()
    {
        base.Start();

        this.m_Status = base.Find<UILabel>("Status");
        this.m_Target = base.Find<UIButton>("Target");

        if (this.m_Target != null)
        {
            this.m_Target.eventClick += new MouseEventHandler(OnTargetClick);
        }

        this.m_Occupation = base.Find<UILabel>("Occupation");
        this.m_Workplace = base.Find<UIButton>("Workplace");

        if (this.m_Workplace != null)
        {
            this.m_Workplace.eventClick += new MouseEventHandler(this.OnTargetClick);
        }

        this.m_Happiness = base.Find<UISprite>("Happiness");
    }

    /// <summary>
    /// Builds the locale sub-key by joining the two enum names. For example, wealth Low and age
    /// Adult give "LowAdult".
    /// </summary>
    protected static string GetAgeAndWealth(Citizen.Wealth wealth, Citizen.AgeGroup age)
    {
        return Locale.Get("TOURIST_AGEWEALTH", wealth + "" + age);
    }

    protected static string GetAgeAndEducation(Citizen.Education education, Citizen.AgeGroup age)
    {
        return Locale.Get("CITIZEN_AGEEDUCATION", education + "" + age);
    }

    protected override void UpdateBindings()
    {
        base.UpdateBindings();

        if (Singleton<CitizenManager>.exists)
        {
            CitizenManager citizenManager = Singleton<CitizenManager>.instance;
            if (this.m_InstanceID.Type == InstanceType.Citizen && this.m_InstanceID.Citizen != 0u)
            {
                uint citizen = this.m_InstanceID.Citizen;

                CitizenInfo citizenInfo = citizenManager.m_citizens.m_buffer[citizen].GetCitizenInfo(citizen);

                int happiness = Citizen.GetHappiness(citizenManager.m_citizens.m_buffer[citizen].m_health, citizenManager.m_citizens.m_buffer[citizen].m_wellbeing);
                ItemClass.Level schoolLevel = citizenManager.m_citizens.m_buffer[citizen].GetCurrentSchoolLevel(citizen);
                ushort workBuilding = citizenManager.m_citizens.m_buffer[citizen].m_workBuilding;

                string occupation = string.Empty;
                if ((citizenManager.m_citizens.m_buffer[citizen].m_flags & Citizen.Flags.Tourist) != Citizen.Flags.None)
                {
                    if (SteamHelper.IsDLCOwned(SteamHelper.DLC.CampusDLC))
                    {
                        // Scales the attractiveness bonus to a 0 to 100 scale and compares it with
                        // a per-citizen draw. For example, a bonus of 0.25 gives 25, so a draw of
                        // 10 shows "exchange student" and a draw of 60 shows "tourist". Without
                        // the Campus DLC every tourist is shown as a tourist.
                        float bonusBuffer = Singleton<ImmaterialResourceManager>.instance.CheckExchangeStudentAttractivenessBonus() * 100;
                        m_randomizer = new Randomizer(citizen);
                        int currentChanceBonus = m_randomizer.Int32(0, 100);
                        if (currentChanceBonus < bonusBuffer)
                        {
                            occupation = Locale.Get("CITIZEN_OCCUPATION_EXCHANGESTUDENT");
                        }
                        else
                        {
                            occupation = Locale.Get("CITIZEN_OCCUPATION_TOURIST");
                        }
                    }
                    else
                    {
                        occupation = Locale.Get("CITIZEN_OCCUPATION_TOURIST");
                    }
                }
                else if (schoolLevel != ItemClass.Level.None)
                {
                    occupation = Locale.Get("CITIZEN_SCHOOL_LEVEL", schoolLevel.ToString());
                }
                else
                {
                    if (workBuilding != 0)
                    {
                        occupation = GetJobTitle(citizen, workBuilding);
                    }
                    else
                    {
                        occupation = Locale.Get("CITIZEN_OCCUPATION_UNEMPLOYED");
                    }
                }

                this.m_Happiness.spriteName = ToolsModifierControl.GetHappinessString(Citizen.GetHappinessLevel(happiness));
                this.m_Occupation.text = occupation;
                if (workBuilding != 0 && Singleton<BuildingManager>.exists)
                {
                    InstanceID id = default(InstanceID);
                    id.Building = workBuilding;
                    // The workplace button carries a building InstanceID, which OnTargetClick
                    // reads.
                    this.m_Workplace.objectUserData = id;
                    this.m_Workplace.text = Singleton<BuildingManager>.instance.GetBuildingName(workBuilding, this.m_InstanceID);
                    this.m_Workplace.isVisible = true;
                }
                else
                {
                    this.m_Workplace.text = string.Empty;
                    this.m_Workplace.isVisible = false;
                }
                this.ShortenTextToFitParent(this.m_Workplace);
                InstanceID target = InstanceID.Empty;
                // The citizen AI both returns the status text and fills in the target instance.
                this.m_Status.text = citizenInfo.m_citizenAI.GetLocalizedStatus(citizen, ref citizenManager.m_citizens.m_buffer[citizen], out target);
                // The target button shows a building's name, or for a net node, the name of its
                // transport line. Any other target, including a node without a line, hides the
                // button.
                if (target.Building != 0)
                {
                    this.m_Target.objectUserData = target;
                    this.m_Target.text = Singleton<BuildingManager>.instance.GetBuildingName(target.Building, this.m_InstanceID);
                    this.ShortenTextToFitParent(this.m_Target);
                    this.m_Target.isVisible = true;
                }
                else
                {
                    if (target.NetNode != 0)
                    {
                        ushort transportLine = Singleton<NetManager>.instance.m_nodes.m_buffer[target.NetNode].m_transportLine;
                        if (transportLine != 0)
                        {
                            this.m_Target.objectUserData = target;
                            this.m_Target.text = Singleton<TransportManager>.instance.GetLineName(transportLine);
                            this.ShortenTextToFitParent(this.m_Target);
                            this.m_Target.isVisible = true;
                        }
                        else
                        {
                            this.m_Target.isVisible = false;
                        }
                    }
                    else
                    {
                        this.m_Target.isVisible = false;
                    }
                }
            }
        }

    }

    /// <summary>
    /// Returns the workplace AI's title when it is a CommonBuildingAI and gives one, and otherwise
    /// falls back to a localized generic title. The locale preposition is always appended.
    /// </summary>
    private string GetJobTitle(uint citizenID, ushort workplaceID)
    {
        CitizenManager citizenManager = Singleton<CitizenManager>.instance;
        Citizen.Education educationLevel = citizenManager.m_citizens.m_buffer[citizenID].EducationLevel;
        Citizen.Gender gender = citizenManager.m_citizens.m_buffer[citizenID].GetCitizenInfo(citizenID).m_gender;

        CommonBuildingAI buildingAI = Singleton<BuildingManager>.instance.m_buildings.m_buffer[workplaceID].Info.m_buildingAI as CommonBuildingAI;
        string result = string.Empty;
        if (buildingAI != null)
        {
            result = buildingAI.GetTitle(gender, educationLevel, workplaceID, citizenID);
        }

        if (result == string.Empty)
        {
            // The seed is workplace plus citizen ID, so the same citizen at the same workplace
            // always gets the same title variant. The variant number is passed as the locale
            // sub-key.
            Randomizer randomizer = new Randomizer(workplaceID + citizenID);
            int positionNumber = randomizer.Int32(1, 5);
            // Only the four listed education levels pick a generic title; any other value leaves
            // the result empty, and only the preposition is returned.
            switch (educationLevel)
            {
                case Citizen.Education.Uneducated:
                    result = Locale.Get((gender == Citizen.Gender.Female) ? "CITIZEN_OCCUPATION_PROFESSION_UNEDUCATED_FEMALE" : "CITIZEN_OCCUPATION_PROFESSION_UNEDUCATED", positionNumber.ToString());
                    break;
                case Citizen.Education.OneSchool:
                    result = Locale.Get((gender == Citizen.Gender.Female) ? "CITIZEN_OCCUPATION_PROFESSION_EDUCATED_FEMALE" : "CITIZEN_OCCUPATION_PROFESSION_EDUCATED", positionNumber.ToString());
                    break;
                case Citizen.Education.TwoSchools:
                    result = Locale.Get((gender == Citizen.Gender.Female) ? "CITIZEN_OCCUPATION_PROFESSION_WELLEDUCATED_FEMALE" : "CITIZEN_OCCUPATION_PROFESSION_WELLEDUCATED", positionNumber.ToString());
                    break;
                case Citizen.Education.ThreeSchools:
                    result = Locale.Get((gender == Citizen.Gender.Female) ? "CITIZEN_OCCUPATION_PROFESSION_HIGHLYEDUCATED_FEMALE" : "CITIZEN_OCCUPATION_PROFESSION_HIGHLYEDUCATED", positionNumber.ToString());
                    break;
            }
        }

        return result + " " + Locale.Get("CITIZEN_OCCUPATION_LOCATIONPREPOSITION");
    }
}
