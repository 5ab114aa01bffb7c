using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.Math;
using UnityEngine;

/// <summary>
/// A match at a sports venue: the home team against an opponent named from the event's seed; at
/// the end the match is won or lost by the win probability.
/// </summary>
public class SportMatchAI : EventAI
{
	public Color[] m_opponentColors;

	public bool m_allowChangeColor;

	public override void CreateEvent(ushort eventID, ref EventData data)
	{
		base.CreateEvent(eventID, ref data);
		if ((data.m_flags & EventData.Flags.CustomSeed) == EventData.Flags.None)
		{
			this.GenerateCustomSeed(eventID, ref data);
		}
	}

	protected override void EndEvent(ushort eventID, ref EventData data)
	{
		float probability = this.GetWinProbability(eventID, ref data);
		if (Singleton<SimulationManager>.instance.m_randomizer.Int32(100u) < probability)
		{
			data.m_flags |= EventData.Flags.Success;
			data.m_successCount++;
		}
		else
		{
			data.m_flags |= EventData.Flags.Failure;
			data.m_failureCount++;
		}
		base.EndEvent(eventID, ref data);
	}

	/// <summary>
	/// The chance to win in percent.
	/// </summary>
	protected virtual float GetWinProbability(ushort eventID, ref EventData data)
	{
		return 50f;
	}

	public virtual string GetTeamName(ushort eventID, ref EventData data)
	{
		return Singleton<SimulationManager>.instance.m_metaData.m_CityName;
	}

	public virtual string GetOpponentName(ushort eventID, ref EventData data)
	{
		Randomizer randomizer = new Randomizer(data.m_customSeed);
		return this.GenerateOpponentCityName(ref randomizer);
	}

	public virtual Color GetOpponentColor(ushort eventID, ref EventData data)
	{
		return Color.white;
	}

	/// <summary>
	/// True when the event's building stands in a campus area, which is given.
	/// </summary>
	public bool IsCampusEvent(ushort eventID, ref EventData data, out byte park)
	{
		park = 0;
		if (data.m_building == 0)
		{
			return false;
		}
		DistrictManager instance = Singleton<DistrictManager>.instance;
		park = instance.GetPark(Singleton<BuildingManager>.instance.m_buildings.m_buffer[data.m_building].m_position);
		return park != 0 && instance.m_parks.m_buffer[park].IsCampus;
	}

	/// <summary>
	/// The visitors in the venue's visit places, those on their way to it, and the places
	/// (five a visit unit) as the event allows.
	/// </summary>
	public void CountVisitors(ushort eventID, ref EventData data, out int visitorCount, out int otherCount, out int capacity)
	{
		visitorCount = 0;
		otherCount = 0;
		capacity = 0;
		if (data.m_building == 0)
		{
			return;
		}
		CitizenManager instance = Singleton<CitizenManager>.instance;
		ref Building building = ref Singleton<BuildingManager>.instance.m_buildings.m_buffer[data.m_building];
		uint unit = building.m_citizenUnits;
		int count = 0;
		while (unit != 0u && ++count <= CitizenManager.MAX_UNIT_COUNT)
		{
			if ((instance.m_units.m_buffer[unit].m_flags & CitizenUnit.Flags.Visit) != CitizenUnit.Flags.None)
			{
				capacity += 5;
				for (int i = 0; i < 5; i++)
				{
					uint citizen = instance.m_units.m_buffer[unit].GetCitizen(i);
					if (citizen != 0u && instance.m_citizens.m_buffer[citizen].CurrentLocation == Citizen.Location.Visit && instance.m_citizens.m_buffer[citizen].m_visitBuilding == data.m_building)
					{
						visitorCount++;
					}
				}
			}
			unit = instance.m_units.m_buffer[unit].m_nextUnit;
		}
		ushort target = building.m_targetCitizens;
		count = 0;
		while (target != 0 && ++count <= CitizenManager.MAX_INSTANCE_COUNT)
		{
			otherCount++;
			target = instance.m_instances.m_buffer[target].m_nextTargetInstance;
		}
		capacity = this.GetCapacity(eventID, ref data, capacity, capacity);
	}

	public void GenerateCustomSeed(ushort eventID, ref EventData data)
	{
		data.m_customSeed = Singleton<SimulationManager>.instance.m_randomizer.ULong64();
		data.m_flags |= EventData.Flags.CustomSeed;
	}

	public string GenerateOpponentCityName(ref Randomizer randomizer)
	{
		return Locale.Get("DISTRICT_NAME", randomizer.Int32(Locale.Count("DISTRICT_NAME")));
	}
}
