/*
 * Runs a school building: it reports its student places as citizen units, scales its coverage
 * radius and district capacity by the production rate, and colours itself in the education info
 * view. Each production step reads the enrolled students through GetStudentCount and adds them,
 * along with the scaled capacity, to the temporary counters of the building's district for its
 * education level. EducationLevel picks which of the three counter sets is used, both there and
 * for the citywide figure.
 */
using ColossalFramework;
using UnityEngine;

/// <summary>
/// A school: its student units hold the students enrolled, it gives its district education
/// capacity at its rate and covers the area within its education radius.
/// </summary>
public class SchoolAI : PlayerBuildingAI
{
	public int m_studentCount = 100;

	public float m_educationRadius = 500f;

	// Player education (campus) buildings teach at university level; city schools at their class level.
	private int EducationLevel
	{
		get
		{
			if (this.m_info.m_class.m_service == ItemClass.Service.PlayerEducation)
			{
				return 3;
			}
			// A class level value of 0 gives 1, 1 gives 2, and anything from 2 up gives 3; the
			// clamp keeps any other level inside 1 to 3.
			return Mathf.Clamp((int)this.m_info.m_class.m_level + 1, 1, 3);
		}
	}

	public override void GetUnitCounts(out int workCount, out int visitCount, out int studentCount)
	{
		base.GetUnitCounts(out workCount, out visitCount, out studentCount);
		// Students are held in units of five, rounded up: 100 students give 20 units, and 101 give
		// 21.
		studentCount = (this.m_studentCount + 4) / 5;
	}

	public override float GetCurrentRange(ushort buildingID, ref Building data)
	{
		if ((data.m_flags & Building.Flags.Active) == Building.Flags.None)
		{
			return 0f;
		}
		// At production rate 50 the radius is 500 × 50 × 0.01 = 250; an inactive school covers
		// nothing.
		return this.m_educationRadius * (float)data.m_productionRate * 0.01f;
	}

	public override Color GetColor(ushort buildingID, ref Building data, InfoManager.InfoMode infoMode)
	{
		if (infoMode == InfoManager.InfoMode.Education)
		{
			InfoProperties properties = Singleton<InfoManager>.instance.m_properties;
			return ((data.m_flags & Building.Flags.Active) != Building.Flags.None) ? properties.m_modeProperties[(int)infoMode].m_activeColor : properties.m_modeProperties[(int)infoMode].m_inactiveColor;
		}
		return base.GetColor(buildingID, ref data, infoMode);
	}

	/// <summary>
	/// count: the students enrolled in the building's student units; capacity: its places;
	/// global: the city's students at its level, as counted at the last district step.
	/// </summary>
	public void GetStudentCount(ushort buildingID, ref Building data, out int count, out int capacity, out int global)
	{
		Citizen.BehaviourData behaviour = default(Citizen.BehaviourData);
		int alive;
		base.CountCitizens(buildingID, ref data, CitizenUnit.Flags.Student, ref behaviour, out alive, out count);
		capacity = this.m_studentCount;
		// Slot 0 of the district buffer holds the city totals that global reports.
		District city = Singleton<DistrictManager>.instance.m_districts.m_buffer[0];
		switch (this.EducationLevel)
		{
		case 1:
			global = (int)city.m_student1Data.m_finalCount;
			break;
		case 2:
			global = (int)city.m_student2Data.m_finalCount;
			break;
		default:
			global = (int)city.m_student3Data.m_finalCount;
			break;
		}
	}

	protected override void ProduceGoods(ushort buildingID, ref Building buildingData, ref Building.Frame frameData, int productionRate, int finalProductionRate, ref Citizen.BehaviourData behaviour, int aliveWorkerCount, int totalWorkerCount, int workPlaceCount, int aliveVisitorCount, int totalVisitorCount, int visitPlaceCount)
	{
		base.ProduceGoods(buildingID, ref buildingData, ref frameData, productionRate, finalProductionRate, ref behaviour, aliveWorkerCount, totalWorkerCount, workPlaceCount, aliveVisitorCount, totalVisitorCount, visitPlaceCount);
		int count;
		int capacity;
		int global;
		this.GetStudentCount(buildingID, ref buildingData, out count, out capacity, out global);
		// Only the places shrink with the rate: 100 places at 80% give 80, while the enrolled
		// count is added whole.
		capacity = capacity * finalProductionRate / 100;
		DistrictManager districtManager = Singleton<DistrictManager>.instance;
		byte district = districtManager.GetDistrict(buildingData.m_position);
		switch (this.EducationLevel)
		{
		case 1:
			// Adds to the district's running totals for this level; the level chosen here must
			// match the one GetStudentCount uses, so that count and capacity land in the same set.
			districtManager.m_districts.m_buffer[(int)district].m_productionData.m_tempEducation1Capacity += (uint)capacity;
			districtManager.m_districts.m_buffer[(int)district].m_student1Data.m_tempCount += (uint)count;
			break;
		case 2:
			districtManager.m_districts.m_buffer[(int)district].m_productionData.m_tempEducation2Capacity += (uint)capacity;
			districtManager.m_districts.m_buffer[(int)district].m_student2Data.m_tempCount += (uint)count;
			break;
		default:
			districtManager.m_districts.m_buffer[(int)district].m_productionData.m_tempEducation3Capacity += (uint)capacity;
			districtManager.m_districts.m_buffer[(int)district].m_student3Data.m_tempCount += (uint)count;
			break;
		}
	}
}
