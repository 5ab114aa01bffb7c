/// <summary>
/// Thank-you panel with no members of its own; all behavior comes from
/// ParadoxAccountThankYouPanelBase.
/// </summary>
public class ParadoxAccountThankYouCreatePanel : ParadoxAccountThankYouPanelBase
{
	public ParadoxAccountThankYouCreatePanel()
	{
	}
}
