using ColossalFramework;
using UnityEngine;

/// <summary>
/// Keeps the short-lived notification events (level up bubbles, removals...): each one is updated
/// every frame until its time is over, and each render pass buffers the icons they show.
/// </summary>
public class NotificationManager : Singleton<NotificationManager>
{
	public struct BufferedItem
	{
		public Vector4 m_position;

		public Vector4 m_params;

		public float m_distanceSqr;

		public int m_regionIndex;
	}

	public FastList<BufferedItem> m_bufferedItems = new FastList<BufferedItem>();

	public FastList<NotificationEvent> m_events = new FastList<NotificationEvent>();

	private bool m_fadeAwayNotifications;

	public bool FadeAwayNotifications
	{
		get
		{
			return this.m_fadeAwayNotifications;
		}
		set
		{
			this.m_fadeAwayNotifications = value;
		}
	}

	public void AddEvent(NotificationEvent.Type type, Vector3 position, float scale)
	{
		lock (this.m_events)
		{
			this.m_events.Add(new NotificationEvent(type, position, scale));
		}
	}

	public void AddEvent(NotificationEvent.Type type, Notification.Problem problems, Vector3 position, float scale)
	{
		lock (this.m_events)
		{
			this.m_events.Add(new NotificationEvent(type, problems, position, scale));
		}
	}

	/// <summary>
	/// Advances every event by the frame's time and drops those whose time is over.
	/// </summary>
	public void UpdateEvents(float deltaTime)
	{
		lock (this.m_events)
		{
			int count = 0;
			for (int i = 0; i < this.m_events.m_size; i++)
			{
				if (this.m_events.m_buffer[i].UpdateEvent(deltaTime))
				{
					this.m_events.m_buffer[count++] = this.m_events.m_buffer[i];
				}
			}
			while (this.m_events.m_size > count)
			{
				this.m_events.m_buffer[--this.m_events.m_size] = default(NotificationEvent);
			}
		}
	}

	/// <summary>
	/// Fills the buffer with the icons of the live events as seen from the camera.
	/// </summary>
	public void BeginRendering(RenderManager.CameraInfo cameraInfo)
	{
		this.m_bufferedItems.Clear();
		lock (this.m_events)
		{
			for (int i = 0; i < this.m_events.m_size; i++)
			{
				this.m_events.m_buffer[i].RenderInstance(cameraInfo);
			}
		}
	}

	private void Update()
	{
		this.UpdateEvents(Time.deltaTime);
	}
}
