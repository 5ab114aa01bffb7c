/*
 * Sends key-down events straight to the GameKeyShortcuts component. It checks the simulation's
 * pause state and speed, and the district tool's brush size while the district option panel is
 * shown. Pause toggles take effect only after a frame runs. The speed is restored before the brush
 * keys are pressed.
 */
using ColossalFramework;
using ColossalFramework.UI;
using UnityEngine;
using Xunit;

/// <summary>
/// The city's key shortcuts, pressed as the UI toolkit hands a key to them.
/// </summary>
public class KeyShortcutsTests
{
	private static void Press(KeyCode key, bool control)
	{
		UIComponent shortcuts = UIView.library.Get<GameKeyShortcuts>("GameKeyShortcuts").component;
		// Only the control flag varies; the two other modifier flags are always false.
		shortcuts.OnKeyDown(new UIKeyEventParameter(shortcuts, key, control, false, false));
	}

	[Fact]
	public void ShortcutsPauseSetSpeedAndPressTheOptionBarsButtons()
	{
		City.Load();
		SimulationManager simulation = Singleton<SimulationManager>.instance;
		bool paused = simulation.SimulationPaused;
		int speed = simulation.SelectedSimulationSpeed;
		Press(KeyCode.Space, false);
		// The pause request is not applied until a frame runs.
		Assert.Equal(paused, simulation.SimulationPaused);
		City.Run(1);
		Assert.Equal(!paused, simulation.SimulationPaused);
		Press(KeyCode.Space, false);
		City.Run(1);
		Assert.Equal(paused, simulation.SimulationPaused);
		Press(KeyCode.Alpha3, false);
		City.Run(1);
		Assert.Equal(3, simulation.SelectedSimulationSpeed);
		Press(KeyCode.Alpha2, false);
		City.Run(1);
		Assert.Equal(2, simulation.SelectedSimulationSpeed);
		simulation.SelectedSimulationSpeed = speed;

		DistrictOptionPanel options = UIView.library.Show<DistrictOptionPanel>("DistrictOptionPanel");
		DistrictTool tool = ToolsModifierControl.GetTool<DistrictTool>();
		// With control held, digit keys pick the option panel's brush sizes instead of the speed.
		Press(KeyCode.Alpha3, true);
		Assert.Equal(options.m_LargeBrushSize, tool.m_brushSize);
		Press(KeyCode.Alpha1, true);
		Assert.Equal(options.m_SmallBrushSize, tool.m_brushSize);
		Press(KeyCode.Alpha2, true);
		// Control+2 leaves the simulation speed untouched.
		Assert.Equal(simulation.SelectedSimulationSpeed, speed);
		options.HidePanel();
	}
}
