using ColossalFramework.UI;

/// <summary>
/// Tags a UI component. While the component lies in a hidden panel, the button that opens that
/// panel (m_ParentOverride) is the one to click first.
/// </summary>
public class TutorialUITag : MonoTutorialTag
{
	public UIComponent m_ParentOverride;

	public UIComponent finalTarget
	{
		get { return GetComponent<UIComponent>(); }
	}

	public UIComponent target
	{
		get
		{
			UIComponent final = finalTarget;
			return (final != null && !final.isVisible && m_ParentOverride != null) ? m_ParentOverride : final;
		}
	}
}
