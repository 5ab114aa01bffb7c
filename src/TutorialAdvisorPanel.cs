/// <summary>
/// The advisor: shows the tutorial topic of the panel in use, with its icon and picture.
/// </summary>
public class TutorialAdvisorPanel : ToolsModifierControl
{
	public string m_CurrentTopic;

	public string m_IconSprite;

	public string m_DescriptionSprite;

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
	/// Changes the topic; a null topic leaves the advisor without one.
	/// </summary>
	public void Refresh(string topic, string iconSprite = null, string descriptionSprite = null)
	{
		m_CurrentTopic = topic;
		m_IconSprite = iconSprite;
		m_DescriptionSprite = descriptionSprite;
	}
}
