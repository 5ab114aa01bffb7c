/*
 * Tracks which numbered academic works a campus has produced, with each of three generic slots
 * held as a bitmask where bit i marks work i as done. For each campus type, a generic slot (One,
 * Two or Three) maps to a concrete work type, and that work type's name is the locale key whose
 * entry count sets how many works the slot holds. The add methods set a free bit and raise
 * m_worksCount, while the query methods scan the masks against those counts. Serialize and
 * Deserialize persist the four ints in a fixed order.
 */
using ColossalFramework;
using ColossalFramework.Globalization;
using System.Collections.Generic;
using UnityEngine;

public struct AcademicWorksData
{
	/// <summary>
	/// Slot selector whose numeric values 1 to 3 are also cycled arithmetically by
	/// AddRandomWorkImpl, so the values must stay contiguous; None (0) marks failure.
	/// </summary>
	public enum AcademicWorkGenericType : byte
	{
		None,
		One,
		Two,
		Three
	}

	/// <summary>
	/// Each name is turned into a locale key through ToString, so renaming a member changes which
	/// localized titles and counts are found.
	/// </summary>
	public enum AcademicWorkType : byte
	{
		Artisanry = 1,
		Hospitality = 2,
		ITAndEngineering = 3,
		Cinematography = 4,
		Music = 5,
		Literature = 6,
		Dissertation = 7,
		Discovery = 8,
		ScientificStudy = 9,
		None = 0
	}

	/// <summary>
	/// Bitmasks of completed works for slots One, Two and Three; bit i set means work i of that
	/// slot is taken.
	/// </summary>
	public int m_worksType1;
	public int m_worksType2;
	public int m_worksType3;
	/// <summary>
	/// Only raised by AddRandomWork and the public AddRandomWorkToType on success;
	/// AddRandomWorkImpl leaves it alone.
	/// </summary>
	public int m_worksCount;

	/// <summary>
	/// Returns the number of localized entries under ACADEMICWORK for the type, or 0 with an error
	/// log if none exist; callers subtract 1 to get the highest valid bit index, so a missing key
	/// gives -1 and their scan loops run zero times.
	/// </summary>
	public static int GetMaxNumber (AcademicWorkType type)
	{
		string typeName = type.ToString();
		if(!Locale.Exists("ACADEMICWORK", typeName))
		{
			Debug.LogError("No max number exists for " + type.ToString());
			return 0;
		}
		else
		{
			return (int)Locale.Count("ACADEMICWORK", typeName);
		}
	}

	/// <summary>
	/// Maps campus type plus slot to the concrete work type, e.g. LiberalArts with Two gives Music;
	/// any other combination, including slot None, logs an error and returns None.
	/// </summary>
	public static AcademicWorkType GetAcademicWorkType(DistrictPark.ParkType parkType, AcademicWorkGenericType workType)
	{
		switch(parkType)
		{
		case DistrictPark.ParkType.TradeSchool:
			if(workType == AcademicWorkGenericType.One) return AcademicWorkType.Artisanry;
			if(workType == AcademicWorkGenericType.Two) return AcademicWorkType.Hospitality;
			if(workType == AcademicWorkGenericType.Three) return AcademicWorkType.ITAndEngineering;
			break;
		case DistrictPark.ParkType.LiberalArts:
			if(workType == AcademicWorkGenericType.One) return AcademicWorkType.Cinematography;
			if(workType == AcademicWorkGenericType.Two) return AcademicWorkType.Music;
			if(workType == AcademicWorkGenericType.Three) return AcademicWorkType.Literature;
			break;
		case DistrictPark.ParkType.University:
			if(workType == AcademicWorkGenericType.One) return AcademicWorkType.Dissertation;
			if(workType == AcademicWorkGenericType.Two) return AcademicWorkType.Discovery;
			if(workType == AcademicWorkGenericType.Three) return AcademicWorkType.ScientificStudy;
			break;
		}
		Debug.LogError("Work type not defined for " + parkType.ToString() + ", " + workType.ToString());
		return AcademicWorkType.None;
	}

	/// <summary>
	/// Wraps AddRandomWorkImpl and is the only path that counts a randomly slotted work; on failure
	/// the out values are -1 and None.
	/// </summary>
	public static void AddRandomWork(ref AcademicWorksData dataToAddTo, DistrictPark.ParkType parkType, out AcademicWorkGenericType genericWorkType, out int workIndex)
	{
		if(AddRandomWorkImpl(ref dataToAddTo, parkType, out genericWorkType, out workIndex))
			dataToAddTo.m_worksCount++;
		else
			Debug.LogError("Can not add any more academic works");
	}

	private static bool AddRandomWorkImpl(ref AcademicWorksData data, DistrictPark.ParkType parkType, out AcademicWorkGenericType genericWorkType, out int workIndex)
	{
		// Picks a starting slot and a coin-flip direction, then tries at most three slots,
		// rotating with wrap-around; for example, start 3 going forward tries 3, 1, then 2.
		int random = Singleton<SimulationManager>.instance.m_randomizer.Int32(1, 3);
		bool randomDir = Singleton<SimulationManager>.instance.m_randomizer.Int32(0, 99) < 50;
		for(int i = 0; i < 3; i++)
		{
			genericWorkType = (AcademicWorkGenericType)random;
			// Recomputed on every pass because each slot can have a different number of works.
			int maxNumber = GetMaxNumber(GetAcademicWorkType(parkType, genericWorkType)) - 1;
			switch (genericWorkType)
			{
			case AcademicWorkGenericType.One:
				if(AddRandomWorkToType(ref data.m_worksType1, maxNumber, out workIndex))
					return true;
				break;
			case AcademicWorkGenericType.Two:
				if(AddRandomWorkToType(ref data.m_worksType2, maxNumber, out workIndex))
					return true;
				break;
			case AcademicWorkGenericType.Three:
				if(AddRandomWorkToType(ref data.m_worksType3, maxNumber, out workIndex))
					return true;
				break;
			}
			if(randomDir)
			{
				random++;
				if (random > 3) random = 1;
			}
			else
			{
				random--;
				if (random < 1) random = 3;
			}
		}
		// Reached only when every slot's own search failed, i.e. all reachable bits are set.
		workIndex = -1;
		genericWorkType = AcademicWorkGenericType.None;
		return false;
	}

	/// <summary>
	/// Adds a work to one chosen slot and counts it; an unknown slot or a full slot leaves data
	/// unchanged and returns false with index -1.
	/// </summary>
	public static bool AddRandomWorkToType(ref AcademicWorksData data, DistrictPark.ParkType parkType, AcademicWorkGenericType genericWorkType, out int workIndex)
	{
		int maxNumber = GetMaxNumber(GetAcademicWorkType(parkType, genericWorkType)) - 1;
		switch (genericWorkType)
		{
		case AcademicWorkGenericType.One:
			if(AddRandomWorkToType(ref data.m_worksType1, maxNumber, out workIndex))
			{
				data.m_worksCount++;
				return true;
			}
			break;
		case AcademicWorkGenericType.Two:
			if(AddRandomWorkToType(ref data.m_worksType2, maxNumber, out workIndex))
			{
				data.m_worksCount++;
				return true;
			}
			break;
		case AcademicWorkGenericType.Three:
			if(AddRandomWorkToType(ref data.m_worksType3, maxNumber, out workIndex))
			{
				data.m_worksCount++;
				return true;
			}
			break;
		}
		workIndex = -1;
		return false;
	}

	/// <summary>
	/// Sets one clear bit among indices 0..maxNumber and reports its index; the mask is changed
	/// only on success.
	/// </summary>
	private static bool AddRandomWorkToType(ref int existingWorks, int maxNumber, out int workIndex)
	{
		// Try to get random work type first
		workIndex = 0;
		// Cheap path: up to five random draws, which usually succeed while the mask is sparse.
		for(int i = 0; i < 5; i++)
		{
			workIndex = Singleton<SimulationManager>.instance.m_randomizer.Int32(0, maxNumber);
			int check = 1 << workIndex;
			if((existingWorks & check) == 0)
			{
				existingWorks = existingWorks | check;
				return true;
			}
		}
		// If can not get random, it means that the worker already has many research works done, so let's do a slight search
		workIndex = Singleton<SimulationManager>.instance.m_randomizer.Int32(0, maxNumber);
		bool randomDir = Singleton<SimulationManager>.instance.m_randomizer.Int32(0, 99) < 50;
		// Visits each of the maxNumber+1 indices exactly once by stepping from a random start and
		// wrapping at both ends, so a clear bit is found if any exists; for example, with
		// maxNumber 4, start 3 and going backward, the order is 3, 2, 1, 0, 4.
		for(int i = 0; i <= maxNumber; i++)
		{
			int check = 1 << workIndex;
			if((existingWorks & check) == 0)
			{
				existingWorks = existingWorks | check;
				return true;
			}
			if(randomDir)
			{
				workIndex++;
				if (workIndex > maxNumber) workIndex = 0;
			}
			else
			{
				workIndex--;
				if (workIndex < 0) workIndex = maxNumber;
			}
		}
		workIndex = -1;
		return false;
	}

	/// <summary>
	/// True only when every index up to each slot's own maximum is set in that slot's mask; the
	/// loop runs to the largest maximum and skips slots whose range is already exhausted, returning
	/// false at the first clear bit. Each checked title is written to the error log.
	/// </summary>
	public static bool HasGottenAllAcademicWorks(ref AcademicWorksData data, DistrictPark.ParkType parkType)
	{
		int maxNumber1 = GetMaxNumber(GetAcademicWorkType(parkType, AcademicWorkGenericType.One)) - 1;
		int maxNumber2 = GetMaxNumber(GetAcademicWorkType(parkType, AcademicWorkGenericType.Two)) - 1;
		int maxNumber3 = GetMaxNumber(GetAcademicWorkType(parkType, AcademicWorkGenericType.Three)) - 1;
		int max = Mathf.Max(new int[] { maxNumber1, maxNumber2, maxNumber3 });
		int check = 0;
		for(int i = 0; i <= max; i++)
		{
			if(i <= maxNumber1)
			{
				Debug.LogError("Checking " + Locale.Get("ACADEMICWORK", GetAcademicWorkType(parkType, AcademicWorkGenericType.One).ToString(), i));
				check = 1 << i;
				if((data.m_worksType1 & check) == 0)
					return false;
			}
			if(i <= maxNumber2)
			{
				Debug.LogError("Checking " + Locale.Get("ACADEMICWORK", GetAcademicWorkType(parkType, AcademicWorkGenericType.Two).ToString(), i));
				check = 1 << i;
				if((data.m_worksType2 & check) == 0)
					return false;
			}
			if(i <= maxNumber3)
			{
				Debug.LogError("Checking " + Locale.Get("ACADEMICWORK", GetAcademicWorkType(parkType, AcademicWorkGenericType.Three).ToString(), i));
				check = 1 << i;
				if((data.m_worksType3 & check) == 0)
					return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Rebuilds the list with each slot that still has at least one clear bit, in One, Two, Three
	/// order; for example, with 5 works (maxNumber 4) and mask 0b11110, bit 0 is clear, so One is
	/// added. The caller's list is cleared first.
	/// </summary>
	public static void AreAcademicWorksAvailable(ref AcademicWorksData data, DistrictPark.ParkType parkType, List<AcademicWorkGenericType> workTypesList)
	{
		int maxNumber1 = GetMaxNumber(GetAcademicWorkType(parkType, AcademicWorkGenericType.One)) - 1;
		int maxNumber2 = GetMaxNumber(GetAcademicWorkType(parkType, AcademicWorkGenericType.Two)) - 1;
		int maxNumber3 = GetMaxNumber(GetAcademicWorkType(parkType, AcademicWorkGenericType.Three)) - 1;
		int check = 0;
		workTypesList.Clear();
		for(int i = 0; i <= maxNumber1; i++)
		{
			check = 1 << i;
			if((data.m_worksType1 & check) == 0)
			{
				workTypesList.Add(AcademicWorkGenericType.One);
				break;
			}
		}
		for(int i = 0; i <= maxNumber2; i++)
		{
			check = 1 << i;
			if((data.m_worksType2 & check) == 0)
			{
				workTypesList.Add(AcademicWorkGenericType.Two);
				break;
			}
		}
		for(int i = 0; i <= maxNumber3; i++)
		{
			check = 1 << i;
			if((data.m_worksType3 & check) == 0)
			{
				workTypesList.Add(AcademicWorkGenericType.Three);
				break;
			}
		}
	}

	/// <summary>
	/// Fills three parallel lists, one entry per set bit, so index k of types, titles and
	/// descriptions describes the same work; entries come from slot One in ascending index, then
	/// Two, then Three.
	/// </summary>
	public static void GetAllAvailableAcademicWorks(ref AcademicWorksData data, DistrictPark.ParkType parkType, List<string> types, List<string> titles, List<string> descriptions)
	{
		types.Clear();
		titles.Clear();
		descriptions.Clear();
		AcademicWorkType t1 = GetAcademicWorkType(parkType, AcademicWorkGenericType.One);
		AcademicWorkType t2 = GetAcademicWorkType(parkType, AcademicWorkGenericType.Two);
		AcademicWorkType t3 = GetAcademicWorkType(parkType, AcademicWorkGenericType.Three);
		string typeName1 = t1.ToString();
		string typeName2 = t2.ToString();
		string typeName3 = t3.ToString();
		int maxNumber1 = GetMaxNumber(t1) - 1;
		int maxNumber2 = GetMaxNumber(t2) - 1;
		int maxNumber3 = GetMaxNumber(t3) - 1;
		int check = 0;
		for(int i = 0; i <= maxNumber1; i++)
		{
			check = 1 << i;
			if((data.m_worksType1 & check) != 0)
			{
				types.Add(t1.ToString());
				titles.Add(Locale.Get("ACADEMICWORK", typeName1, i));
				descriptions.Add(Locale.Get("ACADEMICWORK_DESC", typeName1, i));
			}
		}
		for(int i = 0; i <= maxNumber2; i++)
		{
			check = 1 << i;
			if((data.m_worksType2 & check) != 0)
			{
				types.Add(t2.ToString());
				titles.Add(Locale.Get("ACADEMICWORK", typeName2, i));
				descriptions.Add(Locale.Get("ACADEMICWORK_DESC", typeName2, i));
			}
		}
		for(int i = 0; i <= maxNumber3; i++)
		{
			check = 1 << i;
			if((data.m_worksType3 & check) != 0)
			{
				types.Add(t3.ToString());
				titles.Add(Locale.Get("ACADEMICWORK", typeName3, i));
				descriptions.Add(Locale.Get("ACADEMICWORK_DESC", typeName3, i));
			}
		}
	}

	/// <summary>
	/// Field order must match Deserialize exactly, since the stream carries no field tags.
	/// </summary>
	public void Serialize(ColossalFramework.IO.DataSerializer s)
	{
		s.WriteInt32(m_worksType1);
		s.WriteInt32(m_worksType2);
		s.WriteInt32(m_worksType3);
		s.WriteInt32(m_worksCount);
	}

	public void Deserialize(ColossalFramework.IO.DataSerializer s)
	{
		m_worksType1 = s.ReadInt32();
		m_worksType2 = s.ReadInt32();
		m_worksType3 = s.ReadInt32();
		m_worksCount = s.ReadInt32();
	}
}
