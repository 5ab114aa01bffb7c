using ColossalFramework.UI;

/// <summary>
/// The main toolbar: remembers the selected sub tab of the open build menu, keeps the advisor on
/// that topic and puts the default tool back.
/// </summary>
public class GameMainToolbar : ToolsModifierControl
{
	public int m_currentSubTabIndex;

	public static GameMainToolbar instance
	{
		get { return UIView.library.Get<GameMainToolbar>("MainToolbar"); }
	}

	public void UpdateAdvisor()
	{
		advisorPanel.Refresh("MainToolbarSubTab" + m_currentSubTabIndex, null, null);
	}

	public void ResetLastTool()
	{
		SetTool<DefaultTool>();
	}
}
