using ColossalFramework.UI;

/// <summary>
/// Base of the tool option bars (brush sizes, strengths): refreshed each time it is shown.
/// </summary>
public abstract class OptionPanelBase : UICustomControl
{
	private void OnEnable()
	{
		if (component != null)
		{
			component.eventVisibilityChanged += OnPanelVisibilityChanged;
		}
	}

	private void OnDisable()
	{
		if (component != null)
		{
			component.eventVisibilityChanged -= OnPanelVisibilityChanged;
		}
	}

	private void OnPanelVisibilityChanged(UIComponent comp, bool visible)
	{
		if (visible)
		{
			Refresh();
		}
	}

	protected virtual void Refresh()
	{
	}

	public void HidePanel()
	{
		component.Hide();
	}
}
