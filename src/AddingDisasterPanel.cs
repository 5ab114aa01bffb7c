using ColossalFramework.UI;

/// <summary>
/// The scenario editor's panel that adds a disaster to the current trigger's effects.
/// </summary>
public class AddingDisasterPanel : ToolsModifierControl
{
	/// <summary>
	/// The effect item being edited; null when none is.
	/// </summary>
	public UIComponent m_currentEffectItem;

	public static AddingDisasterPanel instance
	{
		get { return UIView.library.Get<AddingDisasterPanel>("AddingDisasterPanel"); }
	}

	public void SelectDisaster(ushort disaster)
	{
	}
}
