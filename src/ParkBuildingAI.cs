/// <summary>
/// A building inside a park area, reached by the park's paths through its gates.
/// </summary>
public class ParkBuildingAI : PlayerBuildingAI
{
}
