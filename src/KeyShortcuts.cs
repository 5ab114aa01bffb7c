/*
 * Keyboard shortcut actions that act on the game by simulating clicks on UI elements or by queuing
 * simulation changes. The tag, pause and speed shortcuts first report their shortcut name to
 * PopsManager when it exists. Tool-mode, snapping and elevation shortcuts work on whichever child
 * of the OptionsBar panel is visible, found through a cached lookup. The tool-mode shortcut falls
 * back from a generic ToolMode container to named buttons. Pause and speed changes are queued
 * through SimulationManager.AddAction instead of being set at once.
 */
using ColossalFramework;
using ColossalFramework.UI;

public abstract class KeyShortcuts : UIKeyShortcuts
{
	/// <summary>
	/// Cached lookups, filled lazily by the optionsBar and currentlyVisibleOptionPanel properties.
	/// </summary>
	private UIPanel m_optionsBar;
	private UIComponent m_currentlyVisibleOptionPanel;

	protected KeyShortcuts() { }

	// Needed to select the UI buttons by giving the tag string of the UI element
	protected void SelectUIButton(string tagString)
	{
		if (Singleton<PopsManager>.exists) // POPS: RECORDING DATA START
			Singleton<PopsManager>.instance.ShortcutPressed(tagString); // POPS: RECORDING DATA END

		TutorialUITag targetTag = MonoTutorialTag.Find(tagString) as TutorialUITag;
		// Nothing happens when no tag has this string or the tag has no finalTarget.
		if (targetTag != null && targetTag.finalTarget != null)
		{
			// target is read again after each simulated click, so each click can move it a step
			// closer to finalTarget. The loop stops after clicking finalTarget, stops early when
			// the current target is disabled, and logs an error after 100 clicks without reaching
			// it.
			for (int iterMax = 100; iterMax > 0; --iterMax)
			{
				if (targetTag.target == targetTag.finalTarget)
				{
					targetTag.target.SimulateClick();
					return;
				}

				targetTag.target.SimulateClick();

				if (!targetTag.target.isEnabled)
					return;
			}

			CODebugBase<LogChannel>.Error(LogChannel.CommandLine, "SelectUIButton() was terminated to prevent an infinite loop. This might be some kind of bug... :D");
		}
	}

	protected void SimulationPause()
	{
		if (Singleton<PopsManager>.exists) // POPS: RECORDING DATA START
			Singleton<PopsManager>.instance.ShortcutPressed("simulation_pause"); // POPS: RECORDING DATA END
		
		if (Singleton<SimulationManager>.exists)
		{
			// The toggle runs inside the queued action, so it reads the paused state when the
			// simulation processes the action, not when the key was pressed.
			Singleton<SimulationManager>.instance.AddAction(delegate
			{
				Singleton<SimulationManager>.instance.SimulationPaused = !Singleton<SimulationManager>.instance.SimulationPaused;
			});
		}
	}

	protected void SimulationSpeed1()
	{
		if (Singleton<PopsManager>.exists) // POPS: RECORDING DATA START
			Singleton<PopsManager>.instance.ShortcutPressed("simulation_speed_1"); // POPS: RECORDING DATA END

		if (Singleton<SimulationManager>.exists)
		{
			Singleton<SimulationManager>.instance.AddAction(delegate
			{
				// Speed is set to a fixed value, so pressing the same key twice leaves it
				// unchanged.
				Singleton<SimulationManager>.instance.SelectedSimulationSpeed = 1;
			});
		}
	}

	protected void SimulationSpeed2()
    {
        if (Singleton<PopsManager>.exists) // POPS: RECORDING DATA START
            Singleton<PopsManager>.instance.ShortcutPressed("simulation_speed_2"); // POPS: RECORDING DATA END

        if (Singleton<SimulationManager>.exists)
        {
			Singleton<SimulationManager>.instance.AddAction(delegate
			{
				Singleton<SimulationManager>.instance.SelectedSimulationSpeed = 2;
			});
        }
    }

	protected void SimulationSpeed3()
    {
        if (Singleton<PopsManager>.exists) // POPS: RECORDING DATA START
            Singleton<PopsManager>.instance.ShortcutPressed("simulation_speed_3"); // POPS: RECORDING DATA END

        if (Singleton<SimulationManager>.exists)
        {
			Singleton<SimulationManager>.instance.AddAction(delegate
			{
				Singleton<SimulationManager>.instance.SelectedSimulationSpeed = 3;
			});
        }
    }

	protected void PressToolModeButton(int index)
	{
		UIComponent currentPanel = currentlyVisibleOptionPanel;
		if (currentPanel != null)
		{
			// A ToolMode container in the visible panel takes priority, and its child whose zOrder
			// equals index is clicked. The panel-specific fallback below runs only when no such
			// button is found.
			UIComponent toolMode = currentlyVisibleOptionPanel.Find<UIComponent>("ToolMode");
			if (toolMode != null)
			{
				foreach (UIComponent uiButton in toolMode.components)
				{
					if (uiButton.zOrder == index)
					{
						UIButton button = uiButton as UIButton;
						if (button != null)
						{
							button.SimulateClick();
							return;
						}
					}
				}
			}

			// Zoning panels map indices to Fill, Marquee, BrushSmall and BrushLarge, and any other
			// panel uses the three brush sizes. So index 1 clicks Marquee in zoning and
			// BrushMedium elsewhere.
			if (currentPanel.name == "ZoningOptionPanel")
			{
				PressZoningToolButton(index);
			}
			else
			{
				PressBrushSizeButton(index);
			}
		}
	}

	private void PressZoningToolButton(int index)
	{
		UIComponent currentPanel = currentlyVisibleOptionPanel;
		if (currentPanel != null)
		{
			UIButton uiButton = null;
			switch (index)
			{
				case 0: uiButton = currentPanel.Find<UIButton>("Fill"); break;
				case 1: uiButton = currentPanel.Find<UIButton>("Marquee"); break;
				case 2: uiButton = currentPanel.Find<UIButton>("BrushSmall"); break;
				case 3: uiButton = currentPanel.Find<UIButton>("BrushLarge"); break;
			}
			if (uiButton != null)
			{
				uiButton.SimulateClick();
			}
		}
	}
	
	private void PressBrushSizeButton(int index)
	{
		UIComponent currentPanel = currentlyVisibleOptionPanel;
		if (currentPanel != null)
		{
			UIButton uiButton = null;
			// Index 3 or higher matches no case, so nothing is clicked.
			switch (index)
			{
				case 0: uiButton = currentPanel.Find<UIButton>("BrushSmall"); break;
				case 1: uiButton = currentPanel.Find<UIButton>("BrushMedium"); break;
				case 2: uiButton = currentPanel.Find<UIButton>("BrushLarge"); break;
			}
			if (uiButton != null)
			{
				uiButton.SimulateClick();
			}
		}
	}

	protected void PressSnappingMenuButton()
	{
		UIComponent currentPanel = currentlyVisibleOptionPanel;
		if (currentPanel != null)
		{
			UIComponent snappingButton = currentPanel.Find<UIComponent>("SnappingToggle");
			if (snappingButton != null)
			{
				snappingButton.SimulateClick();
			}
		}
	}

	protected void PressElevationStepButton()
	{
		UIComponent currentPanel = currentlyVisibleOptionPanel;
		if (currentPanel != null)
		{
			// Panels without an ElevationStep control fall back to clicking BrushStrength, so this
			// shortcut cycles brush strength in panels that have one.
			UIComponent step = currentPanel.Find<UIComponent>("ElevationStep");
			if (step != null)
			{
				step.SimulateClick();
			}
			else
			{
				UIComponent btn = currentPanel.Find<UIComponent>("BrushStrength");
				if (btn != null)
				{
					btn.SimulateClick();
				}
			}
		}
	}

	private UIPanel optionsBar
	{
		get
		{
			if (m_optionsBar == null)
			{
				m_optionsBar = UIView.Find<UIPanel>("OptionsBar");
			}
			return m_optionsBar;
		}
	}

	private UIComponent currentlyVisibleOptionPanel
	{
		get
		{
			// The cache is rebuilt only when it is empty or hidden, and it picks the first visible
			// child of OptionsBar. If no child is visible, the previous value is returned
			// unchanged, which may be null.
			if (m_currentlyVisibleOptionPanel == null || !m_currentlyVisibleOptionPanel.isVisible)
			{
				foreach (UIComponent uiComponent in optionsBar.components)
				{
					if (uiComponent.isVisible)
					{
						m_currentlyVisibleOptionPanel = uiComponent;
						break;
					}
				}
			}
			return m_currentlyVisibleOptionPanel;
		}
	}
}
