using ColossalFramework.IO;

/// <summary>
/// The state of one hint trigger: activated with the hint to show, deactivated when its cause is
/// gone (it counts how often it was shown), or disabled for good once the player has done what it teaches. It is saved with the city.
/// </summary>
public abstract class GuideTriggerBase : IDataContainer
{
	public GuideInfo m_guideInfo;

	public bool m_disabled;

	public int m_displayCount;

	protected bool Activate(GuideInfo guideInfo)
	{
		if (this.m_disabled || guideInfo == null)
		{
			return false;
		}
		if (this.m_guideInfo == null)
		{
			this.m_displayCount++;
		}
		this.m_guideInfo = guideInfo;
		return true;
	}

	public virtual void Deactivate()
	{
		this.m_guideInfo = null;
	}

	public void Disable()
	{
		this.Deactivate();
		this.m_disabled = true;
	}

	public virtual void Serialize(DataSerializer s)
	{
		s.WriteBool(this.m_disabled);
		s.WriteInt32(this.m_displayCount);
	}

	public virtual void Deserialize(DataSerializer s)
	{
		this.m_disabled = s.ReadBool();
		this.m_displayCount = s.ReadInt32();
	}

	public virtual void AfterDeserialize(DataSerializer s)
	{
	}
}
