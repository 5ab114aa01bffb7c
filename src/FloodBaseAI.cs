/// <summary>
/// Base of the disasters that flood the ground; flooded buildings join the flood nearest to them.
/// </summary>
public class FloodBaseAI : DisasterAI
{
}
