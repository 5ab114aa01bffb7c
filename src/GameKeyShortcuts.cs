using ColossalFramework.UI;
using UnityEngine;

/// <summary>
/// The shortcuts of a city: Space pauses, 1 to 3 set the simulation speed, and Ctrl with 1 to 4
/// presses the tool mode buttons of the visible option panel.
/// </summary>
public class GameKeyShortcuts : KeyShortcuts
{
	private void OnKeyDown(UIComponent comp, UIKeyEventParameter p)
	{
		if (p.used)
		{
			return;
		}
		if (p.control && p.keycode >= KeyCode.Alpha1 && p.keycode <= KeyCode.Alpha4)
		{
			PressToolModeButton(p.keycode - KeyCode.Alpha1);
		}
		else if (p.keycode == KeyCode.Space)
		{
			SimulationPause();
		}
		else if (p.keycode == KeyCode.Alpha1)
		{
			SimulationSpeed1();
		}
		else if (p.keycode == KeyCode.Alpha2)
		{
			SimulationSpeed2();
		}
		else if (p.keycode == KeyCode.Alpha3)
		{
			SimulationSpeed3();
		}
		else
		{
			return;
		}
		p.Use();
	}
}
