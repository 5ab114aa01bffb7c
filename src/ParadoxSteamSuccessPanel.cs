/// <summary>
/// Success panel with no members of its own; all behavior comes from ParadoxAccountModalPanelBase.
/// </summary>
public class ParadoxSteamSuccessPanel : ParadoxAccountModalPanelBase
{
	public ParadoxSteamSuccessPanel()
	{
	}
}
