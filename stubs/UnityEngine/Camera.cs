// Stand-in for the engine's Camera: a perspective view whose rays the tools pick with (nothing is rendered).
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;

		public float nearClipPlane { get; set; } = 0.3f;

		public float farClipPlane { get; set; } = 1000f;

		// The first enabled camera on an active object, in creation order.
		public static Camera main
		{
			get
			{
				foreach (Behaviour behaviour in EngineLoop.Behaviours)
				{
					Camera camera = behaviour as Camera;
					if (camera != null && camera.isActiveAndEnabled)
					{
						return camera;
					}
				}
				return null;
			}
		}

		// The ray from the camera through a screen point (pixels, origin bottom-left), starting on the near plane.
		public Ray ScreenPointToRay(Vector3 position)
		{
			float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float aspect = (float)Screen.width / Screen.height;
			Vector3 local = new Vector3((position.x / Screen.width * 2f - 1f) * tan * aspect, (position.y / Screen.height * 2f - 1f) * tan, 1f);
			Vector3 direction = transform.rotation * local;
			return new Ray(transform.position + direction * nearClipPlane, direction);
		}
	}
}
