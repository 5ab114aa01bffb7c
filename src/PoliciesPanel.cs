/// <summary>
/// The policies window.
/// </summary>
public class PoliciesPanel : ToolsModifierControl
{
	public bool isVisible
	{
		get { return component.isVisible; }
	}
}
