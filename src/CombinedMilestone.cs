/// <summary>
/// A milestone that is passed once every milestone that it requires is passed.
/// </summary>
public class CombinedMilestone : MilestoneInfo
{
	public MilestoneInfo[] m_requirePassed = new MilestoneInfo[0];

	public override bool IsPassed()
	{
		if (this.m_passed)
		{
			return true;
		}
		for (int i = 0; i < this.m_requirePassed.Length; i++)
		{
			if (this.m_requirePassed[i] != null && !this.m_requirePassed[i].IsPassed())
			{
				return false;
			}
		}
		return this.m_requirePassed.Length != 0;
	}
}
