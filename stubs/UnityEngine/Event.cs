// Stand-in for the engine's immediate-mode GUI Event: the input event that tools and panels read.
namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0,
		MouseUp = 1,
		MouseMove = 2,
		MouseDrag = 3,
		KeyDown = 4,
		KeyUp = 5,
		ScrollWheel = 6,
		Repaint = 7,
		Layout = 8
	}

	public class Event
	{
		public static Event current { get; set; }

		public EventType type { get; set; }

		public int button { get; set; }

	}
}
