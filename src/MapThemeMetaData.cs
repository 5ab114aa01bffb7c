/// <summary>
/// The map theme's settings that override the scene's defaults.
/// </summary>
public class MapThemeMetaData
{
	public DisasterProperties.DisasterSettings[] disasterSettings;
}
