using System;
using ColossalFramework;
using ColossalFramework.Globalization;

/// <summary>
/// A goal that unlocks what refers to it. UnlockManager keeps whether it is passed and tells the
/// listeners when that changes.
/// </summary>
public class MilestoneInfo
{
	public struct ProgressInfo
	{
		public string m_description;

		public long m_current;

		public long m_target;

		public float m_progress;

		public bool m_passed;
	}

	public string m_name;

	public bool m_openUnlockPanel;

	[NonSerialized]
	public bool m_passed;

	public virtual bool IsPassed()
	{
		return this.m_passed;
	}

	public virtual ProgressInfo GetLocalizedProgress()
	{
		ProgressInfo progress = default(ProgressInfo);
		progress.m_passed = this.IsPassed();
		progress.m_description = StringUtils.SafeFormat(Locale.Get("MILESTONE_DESC"), this.m_name);
		progress.m_current = progress.m_passed ? 1 : 0;
		progress.m_target = 1;
		progress.m_progress = progress.m_passed ? 1f : 0f;
		return progress;
	}
}
