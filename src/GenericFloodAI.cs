/// <summary>
/// The flood that starts by itself where water rises over a building.
/// </summary>
public class GenericFloodAI : FloodBaseAI
{
}
