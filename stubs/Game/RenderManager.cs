// Stand-in for the game's renderer: camera data and each frame's overlay pass, whose draw calls draw nothing (no graphics device).
using ColossalFramework;
using ColossalFramework.Math;
using UnityEngine;

public class RenderManager : Singleton<RenderManager>
{
	/// <summary>
	/// The camera that a render pass is made for.
	/// </summary>
	public class CameraInfo
	{
		public Vector3 m_position;

		public Vector3 m_right;
	}

	/// <summary>
	/// Scales every render distance; the stand-in keeps the normal level of detail.
	/// </summary>
	public static float LevelOfDetailFactor = 1f;

	private OverlayEffect m_overlayEffect = new OverlayEffect();

	public OverlayEffect OverlayEffect
	{
		get
		{
			return m_overlayEffect;
		}
	}

	/// <summary>
	/// The render and overlay passes of each frame, seen from the main camera: the notification
	/// icons are buffered and each drawing manager updates its render data and makes its draw
	/// calls (which draw nothing).
	/// </summary>
	private void LateUpdate()
	{
		CameraInfo cameraInfo = new CameraInfo();
		Camera camera = Camera.main;
		if (camera != null)
		{
			cameraInfo.m_position = camera.transform.position;
			cameraInfo.m_right = camera.transform.rotation * Vector3.right;
		}
		if (Singleton<NotificationManager>.exists)
		{
			Singleton<NotificationManager>.instance.BeginRendering(cameraInfo);
		}
		foreach (ISimulationManager manager in SimulationManager.GetManagers())
		{
			IRenderableManager renderable = manager as IRenderableManager;
			if (renderable != null)
			{
				renderable.BeginRendering(cameraInfo);
				renderable.EndRendering(cameraInfo);
				renderable.BeginOverlay(cameraInfo);
				renderable.EndOverlay(cameraInfo);
			}
		}
	}

	/// <summary>
	/// The texel of an instance's colour in a colour table 256 texels wide.
	/// </summary>
	public static Vector4 GetColorLocation(uint index)
	{
		return new Vector4(((index & 255u) + 0.5f) / 256f, ((index >> 8) + 0.5f) / 256f, 0f, 0f);
	}
}

/// <summary>
/// Overlay shapes drawn over the world; without a graphics device nothing is drawn.
/// </summary>
public class OverlayEffect
{
	public void DrawCircle(RenderManager.CameraInfo cameraInfo, Color color, Vector3 center, float size, float minY, float maxY, bool renderLimits, bool alphaBlend)
	{
	}

	public void DrawQuad(RenderManager.CameraInfo cameraInfo, Color color, Quad3 quad, float minY, float maxY, bool renderLimits, bool alphaBlend)
	{
	}

	public void DrawQuad(RenderManager.CameraInfo cameraInfo, Texture texture, Color color, Quad3 quad, float minY, float maxY, bool renderLimits, bool alphaBlend)
	{
	}

	public void DrawEffect(RenderManager.CameraInfo cameraInfo, Material material, int pass, Bounds bounds)
	{
	}
}
