/// <summary>
/// A hint about a city service, e.g. that more of it is needed.
/// </summary>
public class ServiceTypeGuide : GuideTriggerBase
{
	public ItemClass.Service m_service;

	public void Activate(GuideInfo guideInfo, ItemClass.Service service)
	{
		if (base.Activate(guideInfo))
		{
			this.m_service = service;
		}
	}
}
