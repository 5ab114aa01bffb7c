using UnityEngine;

/// <summary>
/// The game camera's controller: keeps the instance it follows. Nothing is rendered, so the
/// camera is not moved.
/// </summary>
public class CameraController : MonoBehaviour
{
	public static CameraController current;

	public InstanceID m_targetInstance;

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
	}

	public void ClearTarget()
	{
		m_targetInstance = InstanceID.Empty;
	}
}
