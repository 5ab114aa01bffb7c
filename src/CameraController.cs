using UnityEngine;

/// <summary>
/// The game camera's controller: keeps the instance it follows and the point it looks at. Nothing
/// is rendered, so moving the camera is keeping that point.
/// </summary>
public class CameraController : MonoBehaviour
{
	public static CameraController current;

	public InstanceID m_targetInstance;

	public Vector3 m_targetPosition;

	public bool m_zoomedIn;

	private void Awake()
	{
		current = this;
	}

	private void OnDestroy()
	{
		if (current == this)
		{
			current = null;
		}
	}

	public void SetTarget(InstanceID id, Vector3 position, bool zoomIn)
	{
		m_targetInstance = id;
		m_targetPosition = position;
		m_zoomedIn = zoomIn;
	}

	public void ClearTarget()
	{
		m_targetInstance = InstanceID.Empty;
		m_zoomedIn = false;
	}
}
