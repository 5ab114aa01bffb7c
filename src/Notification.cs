using System;

/// <summary>
/// The problem icons a building can show: one bit a problem, with the major and fatal bits telling
/// how bad they are.
/// </summary>
public static class Notification
{
	[Flags]
	public enum Problem : ulong
	{
		None = 0uL,
		Electricity = 1uL << 0,
		Water = 1uL << 1,
		Sewage = 1uL << 2,
		Heating = 1uL << 3,
		Crime = 1uL << 4,
		Death = 1uL << 5,
		Flood = 1uL << 6,
		RoadNotConnected = 1uL << 7,
		PathNotConnected = 1uL << 8,
		PathNotConnectedCampus = 1uL << 9,
		NoPark = 1uL << 10,
		NoMainGate = 1uL << 11,
		WrongAreaType = 1uL << 12,
		NoIndustryArea = 1uL << 13,
		NoCampusArea = 1uL << 14,
		NotInCampusArea = 1uL << 15,
		WrongCampusAreaType = 1uL << 16,
		MajorProblem = 1uL << 62,
		FatalProblem = 1uL << 63
	}

	public const Problem SeverityMask = Problem.MajorProblem | Problem.FatalProblem;

	public static Problem AddProblems(Problem problems1, Problem problems2)
	{
		return problems1 | problems2;
	}

	/// <summary>
	/// Takes the problems away; once no problem is left, the severity goes with them.
	/// </summary>
	public static Problem RemoveProblems(Problem problems1, Problem problems2)
	{
		Problem result = problems1 & ~(problems2 & ~SeverityMask);
		if ((result & ~SeverityMask) == Problem.None)
		{
			return Problem.None;
		}
		return result;
	}
}
