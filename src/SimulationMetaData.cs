/// <summary>
/// What a city records about itself besides the managers' data.
/// </summary>
public class SimulationMetaData
{
	public enum MetaBool
	{
		Undefined,
		False,
		True
	}

	public string m_CityName = "New City";

	public string m_ScenarioAsset;

	public MapThemeMetaData m_MapThemeMetaData;

	public MetaBool m_disableAchievements = MetaBool.Undefined;

	public uint m_dataFormatVersion = DataFormatVersion;

	/// <summary>
	/// The save data version this build writes: the highest version that the readers check for, so
	/// that they read every field written.
	/// </summary>
	public const uint DataFormatVersion = 112031u;
}
