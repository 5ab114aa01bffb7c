using System.Collections;
using ColossalFramework;
using UnityEngine;

/// <summary>
/// The object that holds the tools as components, and the tool settings of the scene. It is the
/// tool manager's properties object; it switches the current tool on and the others off.
/// </summary>
public class ToolController : MonoBehaviour
{
	/// <summary>
	/// What is loaded: the game or one of the editors.
	/// </summary>
	public ItemClass.Availability m_mode = ItemClass.Availability.Game;

	public Color m_validColor = new Color(0f, 1f, 0f, 0.5f);

	public Color m_warningColor = new Color(1f, 1f, 0f, 0.5f);

	public Color m_errorColor = new Color(1f, 0f, 0f, 0.5f);

	private ToolBase m_currentTool;

	private bool m_isInsideUI;

	/// <summary>
	/// Whether the mouse is over the UI, where the tools take no clicks.
	/// </summary>
	public bool IsInsideUI
	{
		get
		{
			return m_isInsideUI;
		}
		set
		{
			m_isInsideUI = value;
		}
	}

	public ToolBase CurrentTool
	{
		get
		{
			return m_currentTool;
		}
		set
		{
			if (m_currentTool != value)
			{
				if (m_currentTool != null)
				{
					m_currentTool.enabled = false;
				}
				m_currentTool = value;
				if (m_currentTool != null)
				{
					m_currentTool.enabled = true;
				}
			}
		}
	}

	private void Awake()
	{
		if (Application.isPlaying)
		{
			Singleton<LoadingManager>.instance.QueueLoadingAction(InitializeProperties());
		}
	}

	private IEnumerator InitializeProperties()
	{
		Singleton<LoadingManager>.instance.m_loadingProfilerMain.BeginLoading("ToolController");
		Singleton<ToolManager>.instance.InitializeProperties(this);
		Singleton<LoadingManager>.instance.m_loadingProfilerMain.EndLoading();
		yield return 0;
	}

	/// <summary>
	/// The default tool is the current one until a panel picks another.
	/// </summary>
	private void Start()
	{
		if (m_currentTool == null)
		{
			CurrentTool = GetComponent<DefaultTool>();
		}
	}

	private void OnDestroy()
	{
		if (Application.isPlaying && Singleton<ToolManager>.exists)
		{
			Singleton<ToolManager>.instance.DestroyProperties(this);
		}
	}

	/// <summary>
	/// Forgets the objects that the tool's preview collided with; the flat map holds none.
	/// </summary>
	public void ClearColliding()
	{
	}

	/// <summary>
	/// Draws the outlines of colliding objects; nothing is drawn.
	/// </summary>
	public void RenderColliding(RenderManager.CameraInfo cameraInfo, Color buildingColor, Color propColor, Color treeColor, Color netColor, int buildingIndex, int segmentIndex)
	{
	}
}
