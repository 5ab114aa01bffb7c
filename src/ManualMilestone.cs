using ColossalFramework;

/// <summary>
/// A milestone that the game passes and takes back itself, e.g. reaching a park area level.
/// </summary>
public class ManualMilestone : MilestoneInfo
{
	public void Unlock()
	{
		Singleton<UnlockManager>.instance.CheckMilestone(this, true, false);
	}

	public void Relock()
	{
		Singleton<UnlockManager>.instance.CheckMilestone(this, false, true);
	}
}
