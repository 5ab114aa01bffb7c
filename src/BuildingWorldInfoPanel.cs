using ColossalFramework;

/// <summary>
/// Base of the panels that show a building.
/// </summary>
public abstract class BuildingWorldInfoPanel : WorldInfoPanel
{
	protected string buildingName
	{
		get
		{
			if (!Singleton<BuildingManager>.exists || m_InstanceID.Building == 0)
			{
				return string.Empty;
			}
			return Singleton<BuildingManager>.instance.GetBuildingName(m_InstanceID.Building, InstanceID.Empty);
		}
	}
}
