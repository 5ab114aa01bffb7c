using System;
using ColossalFramework;
using ColossalFramework.Globalization;
using UnityEngine;

/// <summary>
/// Base of the tools. The tools are components of the tool controller's object and only the
/// current one is enabled: the engine's frame messages run its input (OnToolUpdate,
/// OnToolLateUpdate, OnToolGUI) and ToolManager runs its SimulationStep on the simulation thread.
/// </summary>
public class ToolBase : MonoBehaviour
{
	[Flags]
	public enum ToolErrors
	{
		None = 0,
		Pending = 0x1,
		RaycastFailed = 0x2,
		OutOfArea = 0x4,
		TooManyObjects = 0x8,
		Cooldown = 0x10,
		CampusAreaRequired = 0x20,
		AdministrationBuildingRequired = 0x40,
		WrongCampusAreaType = 0x80,
		NotEnoughMoney = 0x100
	}

	/// <summary>
	/// A ray from the camera into the world, up to a length.
	/// </summary>
	public struct RaycastInput
	{
		public Ray m_ray;

		public float m_length;

		public RaycastInput(Ray ray, float rayLength)
		{
			m_ray = ray;
			m_length = rayLength;
		}
	}

	public struct RaycastOutput
	{
		public Vector3 m_hitPos;
	}

	/// <summary>
	/// The half size of the map square (5x5 tiles of 1920 units, as GameAreaManager).
	/// </summary>
	public const float MAP_HALF_SIZE = 4800f;

	[NonSerialized]
	public ToolController m_toolController;

	/// <summary>
	/// Set by an info view panel that keeps its info mode while a tool is on; the tools clear it
	/// each frame.
	/// </summary>
	public static bool OverrideInfoMode { get; set; }

	/// <summary>
	/// The text shown next to the cursor and where, while ShowToolInfo shows it; null when hidden.
	/// </summary>
	[NonSerialized]
	public string m_toolInfoText;

	[NonSerialized]
	public Vector3 m_toolInfoPosition;

	private CursorInfo m_cursor;

	public CursorInfo ToolCursor
	{
		get
		{
			return m_cursor;
		}
		protected set
		{
			m_cursor = value;
		}
	}

	/// <summary>
	/// A tool starts switched off; the controller switches on the current one.
	/// </summary>
	protected virtual void Awake()
	{
		m_toolController = GetComponent<ToolController>();
		enabled = false;
	}

	protected virtual void OnDestroy()
	{
	}

	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
		m_toolInfoText = null;
	}

	private void Update()
	{
		OnToolUpdate();
	}

	private void LateUpdate()
	{
		OnToolLateUpdate();
	}

	/// <summary>
	/// The engine's input event message: hands the current event to the tool.
	/// </summary>
	public void OnGUI()
	{
		if (enabled && Event.current != null)
		{
			OnToolGUI(Event.current);
		}
	}

	protected virtual void OnToolGUI(Event e)
	{
	}

	protected virtual void OnToolUpdate()
	{
	}

	protected virtual void OnToolLateUpdate()
	{
	}

	public virtual void RenderGeometry(RenderManager.CameraInfo cameraInfo)
	{
	}

	public virtual void RenderOverlay(RenderManager.CameraInfo cameraInfo)
	{
	}

	public virtual void SimulationStep()
	{
	}

	public virtual ToolErrors GetErrors()
	{
		return ToolErrors.None;
	}

	protected virtual string GetErrorString(ToolErrors e)
	{
		return Locale.Get("TOOL_ERROR", e.ToString());
	}

	/// <summary>
	/// The tool's colour: the error colour when there are errors, the warning colour for a warning.
	/// </summary>
	protected Color GetToolColor(bool warning, bool error)
	{
		if (error)
		{
			return m_toolController.m_errorColor;
		}
		return warning ? m_toolController.m_warningColor : m_toolController.m_validColor;
	}

	/// <summary>
	/// Shows text next to the cursor at a world position, or hides it. Without a text, the errors
	/// of the tool are shown, one line each (Pending and RaycastFailed are not shown).
	/// </summary>
	protected void ShowToolInfo(bool show, string text, Vector3 worldPos)
	{
		if (show && text == null)
		{
			ToolErrors errors = GetErrors() & ~(ToolErrors.Pending | ToolErrors.RaycastFailed);
			for (int bit = 1; errors != ToolErrors.None; bit <<= 1)
			{
				if ((errors & (ToolErrors)bit) != ToolErrors.None)
				{
					errors &= ~(ToolErrors)bit;
					text = (text == null) ? GetErrorString((ToolErrors)bit) : text + Environment.NewLine + GetErrorString((ToolErrors)bit);
				}
			}
		}
		m_toolInfoText = show ? text : null;
		m_toolInfoPosition = worldPos;
	}

	/// <summary>
	/// Hits the ray against the flat map: the ground plane at height 0 within the map square, no
	/// farther than the ray's length.
	/// </summary>
	public static bool RayCast(RaycastInput input, out RaycastOutput output)
	{
		output = default(RaycastOutput);
		Vector3 origin = input.m_ray.origin;
		Vector3 direction = input.m_ray.direction;
		if (direction.y == 0f || origin.y * direction.y > 0f)
		{
			return false;
		}
		float distance = -origin.y / direction.y;
		Vector3 hit = origin + direction * distance;
		if (distance > input.m_length || Mathf.Abs(hit.x) > MAP_HALF_SIZE || Mathf.Abs(hit.z) > MAP_HALF_SIZE)
		{
			return false;
		}
		hit.y = 0f;
		output.m_hitPos = hit;
		return true;
	}
}
