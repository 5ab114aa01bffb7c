/// <summary>
/// A hint about a kind of building.
/// </summary>
public class BuildingTypeGuide : GuideTriggerBase
{
	public BuildingInfo m_buildingInfo;
}
