/// <summary>
/// A hint about a kind of building.
/// </summary>
public class BuildingTypeGuide : GuideTriggerBase
{
	public BuildingInfo m_buildingInfo;

	public void Activate(GuideInfo guideInfo, BuildingInfo buildingInfo)
	{
		if (base.Activate(guideInfo))
		{
			this.m_buildingInfo = buildingInfo;
		}
	}
}
