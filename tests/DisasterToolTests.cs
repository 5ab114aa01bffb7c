/*
 * Drives the disaster tool the way a player would. The main camera is turned to look straight down
 * and the mouse is held at screen centre, so moving the camera moves the point the tool aims at. A
 * synthetic left-button GUI event stands in for the click. The disaster manager's item count shows
 * whether a disaster was placed. At the end the test puts back the previous tool and the camera's
 * pose, so the view is unchanged for whatever runs next.
 */
using ColossalFramework;
using UnityEngine;
using Xunit;

/// <summary>
/// The disaster tool, aimed with the main camera over the map and clicked as the engine's input does.
/// </summary>
public class DisasterToolTests
{
	/// <summary>
	/// Sets Event.current to a left mouse-down and calls OnGUI directly, so the tool sees a press
	/// without real input. It then resets Event.current to null so no later OnGUI call sees the
	/// same press.
	/// </summary>
	private static void Click(ToolBase tool)
	{
		Event.current = new Event();
		Event.current.type = EventType.MouseDown;
		Event.current.button = 0;
		tool.OnGUI();
		Event.current = null;
	}

	[Fact]
	public void DisasterIsPlacedOnceInItsCooldownAndOnlyInTheArea()
	{
		City.Load();
		ToolController controller = Singleton<ToolManager>.instance.m_properties;
		ToolBase previous = controller.CurrentTool;
		DisasterTool tool = controller.GetComponent<DisasterTool>();
		tool.m_prefab = PrefabCollection<DisasterInfo>.FindLoaded("Sinkhole");
		controller.CurrentTool = tool;
		Transform camera = Camera.main.transform;
		Vector3 cameraPosition = camera.position;
		Quaternion cameraRotation = camera.rotation;
		// A 90° turn about the x axis points the camera's forward straight down. The ray through
		// screen centre then lands on the ground under the camera's x and z.
		camera.rotation = Quaternion.AngleAxis(90f, Vector3.right);
		Input.mousePosition = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
		DisasterManager disasters = Singleton<DisasterManager>.instance;
		// Baseline count. Every later check is relative to it, so disasters already in the city
		// don't affect the result.
		uint count = disasters.m_disasters.ItemCount();

		// Out of the city's tile: refused.
		camera.position = new Vector3(1500f, 400f, -500f);
		// Two frames let the tool aim from the new camera position and refresh its errors and info
		// text before they are read.
		City.Run(2);
		Assert.Equal(ToolBase.ToolErrors.OutOfArea, tool.GetErrors());
		Assert.Equal("Out of area", tool.m_toolInfoText);
		Click(tool);
		City.Run(1);
		Assert.Equal(count, disasters.m_disasters.ItemCount());

		camera.position = new Vector3(500f, 400f, -500f);
		City.Run(2);
		Assert.Equal(ToolBase.ToolErrors.None, tool.GetErrors());
		Click(tool);
		City.Run(1);
		// The lookup uses ground level under the camera, since (500, -500) is where the centre ray
		// lands.
		ushort disaster = disasters.FindDisaster<DisasterAI>(new Vector3(500f, 0f, -500f));
		Assert.NotEqual(0, disaster);
		Assert.Equal(count + 1, disasters.m_disasters.ItemCount());
		Assert.True(Vector3.Distance(new Vector3(500f, 0f, -500f), disasters.m_disasters.m_buffer[disaster].m_targetPosition) < 1f);
		Assert.Equal(DisasterData.Flags.Created | DisasterData.Flags.SelfTrigger | DisasterData.Flags.Emerging, disasters.m_disasters.m_buffer[disaster].m_flags);

		// The accept pulse, then the cooldown keeps the second click from placing another.
		City.Run(64);
		Assert.Equal(ToolBase.ToolErrors.Cooldown, tool.GetErrors());
		Assert.Equal("Cooldown (1/100)", tool.m_toolInfoText);
		Click(tool);
		City.Run(1);
		Assert.Equal(count + 1, disasters.m_disasters.ItemCount());

		// Puts back the tool and the camera pose captured at the start.
		controller.CurrentTool = previous;
		camera.position = cameraPosition;
		camera.rotation = cameraRotation;
	}
}
