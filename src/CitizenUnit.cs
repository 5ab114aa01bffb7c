/*
 * A unit holds up to five citizen ids in fixed slots, where 0 marks a free slot. Citizen.AddToUnit
 * fills the first free slot, and RemoveFromUnits follows m_nextUnit, clearing every matching slot.
 */
using System;

/// <summary>
/// Five citizen places of a building (homes, work places, visit places or student places),
/// chained through m_nextUnit.
/// </summary>
public struct CitizenUnit
{
	[Flags]
	public enum Flags : ushort
	{
		None = 0,
		Created = 1,
		Home = 2,
		Work = 4,
		Visit = 8,
		Student = 16
	}

	public Flags m_flags;

	public ushort m_building;

	/// <summary>
	/// A value of 0 ends the chain, because unit 0 is never handed out.
	/// </summary>
	public uint m_nextUnit;

	public uint m_citizen0;

	public uint m_citizen1;

	public uint m_citizen2;

	public uint m_citizen3;

	public uint m_citizen4;

	public uint GetCitizen(int index)
	{
		switch (index)
		{
		case 0:
			return this.m_citizen0;
		case 1:
			return this.m_citizen1;
		case 2:
			return this.m_citizen2;
		case 3:
			return this.m_citizen3;
		case 4:
			return this.m_citizen4;
		// Any index outside 0 to 4 reads as a free slot.
		default:
			return 0u;
		}
	}

	public void SetCitizen(int index, uint citizen)
	{
		switch (index)
		{
		case 0:
			this.m_citizen0 = citizen;
			break;
		case 1:
			this.m_citizen1 = citizen;
			break;
		case 2:
			this.m_citizen2 = citizen;
			break;
		case 3:
			this.m_citizen3 = citizen;
			break;
		case 4:
			this.m_citizen4 = citizen;
			// Any index outside 0 to 4 is ignored.
			break;
		}
	}
}
