/// <summary>
/// The overview of the city's park areas, opened from the entertainment info view.
/// </summary>
public class ParksOverviewPanel : ToolsModifierControl
{
}
