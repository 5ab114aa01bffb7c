using ColossalFramework;
using UnityEngine;

/// <summary>
/// Paints district or park areas. While the left mouse button is held over the map, each
/// simulation step applies one brush stroke of m_brushSize (the brush's diameter in world units)
/// at the point under the mouse: with the selected district or park in Paint mode, with the empty
/// area 0 in Erase mode.
/// </summary>
public class DistrictTool : ToolBase
{
	public enum Layer
	{
		Districts,
		Parks
	}

	public enum Mode
	{
		Paint,
		Erase
	}

	public float m_brushSize = 200f;

	public Layer m_layer;

	public Mode m_mode;

	public byte m_district;

	public byte m_park;

	private Vector3 m_mousePosition;
	private Ray m_mouseRay;
	private float m_mouseRayLength;
	private bool m_mouseRayValid;
	private bool m_painting;

	protected override void OnToolGUI(Event e)
	{
		if (m_toolController.IsInsideUI)
		{
			return;
		}
		// The stroke lasts from the left button's press to its release.
		if (e.button == 0)
		{
			if (e.type == EventType.MouseDown)
			{
				m_painting = true;
			}
			else if (e.type == EventType.MouseUp)
			{
				m_painting = false;
			}
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		m_painting = false;
		// The layer being painted is shown while the tool is on.
		Singleton<DistrictManager>.instance.DistrictsVisible = m_layer == Layer.Districts;
		Singleton<DistrictManager>.instance.ParksVisible = m_layer == Layer.Parks;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		m_painting = false;
		m_mouseRayValid = false;
		Singleton<DistrictManager>.instance.DistrictsVisible = false;
		Singleton<DistrictManager>.instance.ParksVisible = false;
	}

	protected override void OnToolLateUpdate()
	{
		m_mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
		m_mouseRayLength = Camera.main.farClipPlane;
		m_mouseRayValid = !m_toolController.IsInsideUI && Cursor.visible;
	}

	public override void SimulationStep()
	{
		RaycastInput input = new RaycastInput(m_mouseRay, m_mouseRayLength);
		RaycastOutput output;
		if (!m_mouseRayValid || !RayCast(input, out output))
		{
			return;
		}
		m_mousePosition = output.m_hitPos;
		if (m_painting)
		{
			bool parks = m_layer == Layer.Parks;
			byte area = (m_mode == Mode.Erase) ? (byte)0 : (parks ? m_park : m_district);
			Singleton<DistrictManager>.instance.ApplyBrush(parks, m_mousePosition, m_brushSize * 0.5f, area);
		}
	}
}
