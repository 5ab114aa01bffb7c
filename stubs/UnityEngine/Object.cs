// Stand-in for the engine's UnityEngine.Object: base of every engine object, with destroyed-equals-null comparison.
using System;

namespace UnityEngine
{
	public class Object
	{
		private static int s_nextInstanceID;

		private string m_objectName;

		private readonly int m_instanceID = ++s_nextInstanceID;

		internal bool m_isDestroyed;

		public string name
		{
			get
			{
				Component component = this as Component;
				if (component != null && (object)component.gameObject != null)
				{
					return component.gameObject.name;
				}
				return m_objectName;
			}
			set
			{
				Component component = this as Component;
				if (component != null && (object)component.gameObject != null)
				{
					component.gameObject.name = value;
				}
				else
				{
					m_objectName = value;
				}
			}
		}

		// Destroys at once (the engine waits for the end of the frame): OnDisable/OnDestroy run now.
		public static void Destroy(Object obj)
		{
			if (IsNull(obj))
			{
				return;
			}
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				go.DestroyHierarchy();
				return;
			}
			Component component = obj as Component;
			if (component != null && (object)component.gameObject != null)
			{
				// Destroying a Transform does nothing and reports nothing here, while Unity logs
				// an error and also leaves it in place.
				if (!(component is Transform))
				{
					component.gameObject.RemoveComponent(component);
				}
				return;
			}
			obj.m_isDestroyed = true;
		}

		internal static bool IsNull(Object obj)
		{
			return (object)obj == null || obj.m_isDestroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x);
			bool yNull = IsNull(y);
			if (xNull || yNull)
			{
				return xNull && yNull;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object obj)
		{
			return !IsNull(obj);
		}

		public override bool Equals(object other)
		{
			Object obj = other as Object;
			return (other == null || obj != null) && this == obj;
		}

		public override int GetHashCode()
		{
			return m_instanceID;
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}
	}
}
