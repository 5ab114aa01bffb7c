/// <summary>
/// A store of an industry area's goods.
/// </summary>
public class WarehouseAI : PlayerBuildingAI
{
}
