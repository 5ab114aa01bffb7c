using ColossalFramework;
using ColossalFramework.UI;

/// <summary>
/// Base of the build menus that make their buttons from the loaded prefabs. Buttons are kept and
/// reused in spawn order by each refresh; the ones a refresh does not spawn again are hidden.
/// </summary>
public abstract class GeneratedPanel : ToolsModifierControl
{
	protected int m_ObjectIndex;

	public static UIComponent landscapingTooltipBox
	{
		get { return UIView.Find("LandscapingTooltip"); }
	}

	public static UIComponent defaultTooltipBox
	{
		get { return UIView.Find("DefaultTooltip"); }
	}

	public virtual ItemClass.Service service
	{
		get { return ItemClass.Service.None; }
	}

	protected virtual void Start()
	{
		RefreshPanel();
	}

	private void OnEnable()
	{
		if (Singleton<UnlockManager>.exists)
		{
			Singleton<UnlockManager>.instance.m_milestonesUpdated += RefreshPanel;
		}
	}

	private void OnDisable()
	{
		if (Singleton<UnlockManager>.exists)
		{
			Singleton<UnlockManager>.instance.m_milestonesUpdated -= RefreshPanel;
		}
	}

	public abstract void RefreshPanel();

	protected void CleanPanel(UIComponent container)
	{
		m_ObjectIndex = 0;
		foreach (UIComponent child in container.components)
		{
			child.isVisible = false;
		}
	}

	/// <summary>
	/// The next button of the container, made when the container has none left to reuse.
	/// </summary>
	protected UIButton SpawnButton(UIComponent container, out bool created)
	{
		UIButton button = (container.childCount > m_ObjectIndex) ? (container.components[m_ObjectIndex] as UIButton) : null;
		created = button == null;
		if (created)
		{
			button = container.AddUIComponent<UIButton>();
			button.zOrder = m_ObjectIndex;
		}
		m_ObjectIndex++;
		button.isVisible = true;
		return button;
	}

	protected static void SetSprites(UIButton button, string spriteName)
	{
		button.normalFgSprite = spriteName;
		button.focusedFgSprite = spriteName + "Focused";
		button.hoveredFgSprite = spriteName + "Hovered";
		button.pressedFgSprite = spriteName + "Pressed";
		button.disabledFgSprite = spriteName + "Disabled";
	}
}
