/// <summary>
/// Lets the loaded mods change the costs that the game computes; with no mods loaded every cost
/// stays as it is.
/// </summary>
public class EconomyWrapper
{
	public void OnGetConstructionCost(ref int originalConstructionCost, ItemClass.Service service, ItemClass.SubService subService, ItemClass.Level level)
	{
	}
}
