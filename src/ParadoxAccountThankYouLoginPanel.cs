/// <summary>
/// Thank-you panel with no members of its own; all behavior comes from
/// ParadoxAccountThankYouPanelBase.
/// </summary>
public class ParadoxAccountThankYouLoginPanel : ParadoxAccountThankYouPanelBase
{
	public ParadoxAccountThankYouLoginPanel()
	{
	}
}
