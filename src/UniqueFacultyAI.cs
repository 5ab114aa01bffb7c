using UnityEngine;

/// <summary>
/// A campus faculty that gives the whole city a bonus while it works: each active faculty of a
/// bonus takes its percentage off what the bonus lowers (Law: crime).
/// </summary>
public class UniqueFacultyAI : CampusBuildingAI
{
	public enum FacultyBonus
	{
		Law
	}

	public FacultyBonus m_facultyBonus;

	public int m_bonusPercentage = 10;

	// Summed percentages of the active faculties, by bonus.
	private static readonly int[] m_activeBonus = new int[1];

	public static int DecreaseByBonus(FacultyBonus bonus, int value)
	{
		return value * Mathf.Max(0, 100 - m_activeBonus[(int)bonus]) / 100;
	}

	protected override void ManualActivation(ushort buildingID, ref Building buildingData)
	{
		base.ManualActivation(buildingID, ref buildingData);
		m_activeBonus[(int)this.m_facultyBonus] += this.m_bonusPercentage;
	}

	protected override void ManualDeactivation(ushort buildingID, ref Building data)
	{
		base.ManualDeactivation(buildingID, ref data);
		m_activeBonus[(int)this.m_facultyBonus] -= this.m_bonusPercentage;
	}
}
