// Stand-in for the engine's GameObject: a named, activatable holder of components with a transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		private readonly List<Component> m_components = new List<Component>();

		private readonly Transform m_transform;

		private bool m_activeSelf = true;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.gameObject = this;
			m_components.Add(m_transform);
			foreach (Type type in components)
			{
				AddComponent(type);
			}
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public bool activeInHierarchy
		{
			// A destroyed object reads as inactive here, whereas Unity throws on any use of a
			// destroyed object.
			get { return m_activeSelf && !m_isDestroyed && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf != value)
			{
				m_activeSelf = value;
				EngineLoop.RefreshHierarchy(this);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		// Constructs the component (non-public constructors too), attaches it and sends Awake/OnEnable as the engine does.
		public Component AddComponent(Type componentType)
		{
			// Unlike Unity, which throws when a component is added to a destroyed object, this
			// stub attaches it anyway; Awake is not sent, because a destroyed object never counts
			// as active.
			Component component = (Component)Activator.CreateInstance(componentType, true);
			component.gameObject = this;
			m_components.Add(component);
			Behaviour behaviour = component as Behaviour;
			if (behaviour != null)
			{
				EngineLoop.Register(behaviour);
				EngineLoop.Refresh(behaviour);
			}
			return component;
		}

		internal void RemoveComponent(Component component)
		{
			if (component.m_isDestroyed)
			{
				return;
			}
			Behaviour behaviour = component as Behaviour;
			if (behaviour != null)
			{
				EngineLoop.Kill(behaviour);
			}
			component.m_isDestroyed = true;
			m_components.Remove(component);
		}

		internal void DestroyHierarchy()
		{
			if (m_isDestroyed)
			{
				return;
			}
			foreach (Transform child in m_transform.Children.ToArray())
			{
				child.gameObject.DestroyHierarchy();
			}
			foreach (Component component in m_components.ToArray())
			{
				if (!(component is Transform))
				{
					RemoveComponent(component);
				}
			}
			m_transform.SetParent(null, false);
			m_transform.m_isDestroyed = true;
			m_isDestroyed = true;
		}

		public T GetComponent<T>()
		{
			foreach (Component component in m_components)
			{
				if (component is T && !component.m_isDestroyed)
				{
					return (T)(object)component;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component component in m_components)
			{
				if (type.IsInstanceOfType(component) && !component.m_isDestroyed)
				{
					return component;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			Collect(list, false, true);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] found = GetComponentsInChildren<T>(includeInactive);
			return found.Length != 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(list, true, includeInactive);
			return list.ToArray();
		}

		private void Collect<T>(List<T> list, bool children, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			foreach (Component component in m_components)
			{
				if (component is T && !component.m_isDestroyed)
				{
					list.Add((T)(object)component);
				}
			}
			if (children)
			{
				foreach (Transform child in m_transform.Children)
				{
					child.gameObject.Collect(list, true, includeInactive);
				}
			}
		}
	}
}
