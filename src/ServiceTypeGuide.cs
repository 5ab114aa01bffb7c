/// <summary>
/// A hint about a city service, e.g. that more of it is needed.
/// </summary>
public class ServiceTypeGuide : GuideTriggerBase
{
	public void Activate(GuideInfo guideInfo, ItemClass.Service service)
	{
		base.Activate(guideInfo);
	}
}
