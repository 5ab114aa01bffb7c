using ColossalFramework.UI;

/// <summary>
/// The options window; its pages (such as OptionsGameplayPanel) are controls of its children.
/// </summary>
public class OptionsMainPanel : UICustomControl
{
}
