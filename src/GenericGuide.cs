/// <summary>
/// A hint with no subject.
/// </summary>
public class GenericGuide : GuideTriggerBase
{
	public new void Activate(GuideInfo guideInfo)
	{
		base.Activate(guideInfo);
	}
}
