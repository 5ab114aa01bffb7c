// Stand-in for the engine's Transform: a GameObject's place in the hierarchy and in space.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		private Transform m_parent;

		internal readonly List<Transform> Children = new List<Transform>();

		public Vector3 localPosition;

		public Quaternion localRotation = Quaternion.identity;

		public Vector3 localScale = Vector3.one;

		internal Transform()
		{
		}

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if ((object)parent == (object)m_parent)
			{
				return;
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			if ((object)m_parent != null)
			{
				m_parent.Children.Remove(this);
			}
			m_parent = parent;
			if ((object)parent != null)
			{
				parent.Children.Add(this);
			}
			// Only position and rotation are kept here, while Unity also adjusts localScale so the
			// world scale stays as before.
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
			}
			if ((object)gameObject != null)
			{
				EngineLoop.RefreshHierarchy(gameObject);
			}
		}

		public Vector3 lossyScale
		{
			get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
			set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			return position + rotation * Vector3.Scale(lossyScale, point);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 scale = lossyScale;
			Vector3 local = Quaternion.Inverse(rotation) * (point - position);
			return new Vector3(scale.x != 0f ? local.x / scale.x : 0f, scale.y != 0f ? local.y / scale.y : 0f, scale.z != 0f ? local.z / scale.z : 0f);
		}
	}
}
