/// <summary>
/// The advisor: shows the tutorial topic of the panel in use, with its icon and picture.
/// </summary>
public class TutorialAdvisorPanel : ToolsModifierControl
{
	public static string GetSpriteName(string panelName)
	{
		return "Advisor" + panelName;
	}

	/// <summary>
	/// Opens the advisor on a topic (after delay seconds; nothing is animated here).
	/// </summary>
	public void Show(string topic, string iconSprite, string descriptionSprite, float delay, bool force, bool overrideTutorial)
	{
		Refresh(topic, iconSprite, descriptionSprite);
		component.Show();
	}

	/// <summary>
	/// Changes the topic; nothing is drawn, so nothing of it is kept.
	/// </summary>
	public void Refresh(string topic, string iconSprite = null, string descriptionSprite = null)
	{
	}
}
