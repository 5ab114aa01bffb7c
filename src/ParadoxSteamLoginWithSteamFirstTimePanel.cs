/*
 * First-time Steam login prompt. Escape and N take the No path, hiding the panel with result 1.
 * Return and Y call OnClosed instead. The serialized button fields are not read by the code here.
 */
using ColossalFramework.UI;

public class ParadoxSteamLoginWithSteamFirstTimePanel : ParadoxAccountModalPanelBase
{
	[UnityEngine.SerializeField]
	private UIButton m_YesButton;

	[UnityEngine.SerializeField]
	private UIButton m_NoButton;

	[UnityEngine.SerializeField]
	private UIButton m_CloseButton;

	public ParadoxSteamLoginWithSteamFirstTimePanel()
	{
	}

	public void OnNoButtonClick()
	{
		UIView.library.Hide(base.GetType().Name, 1);
	}

	protected override void OnKeyDown(UIComponent comp, UIKeyEventParameter p)
	{
		if (!p.used)
		{
			if (p.keycode == UnityEngine.KeyCode.Escape || p.keycode == UnityEngine.KeyCode.N)
			{
				this.OnNoButtonClick();
				p.Use();
			}
			if (p.keycode == UnityEngine.KeyCode.Return || p.keycode == UnityEngine.KeyCode.Y)
			{
				this.OnClosed();
				p.Use();
			}
		}
	}
}
