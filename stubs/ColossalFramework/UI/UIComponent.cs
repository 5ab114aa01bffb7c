// Stand-in for the UI toolkit's UIComponent: a node of the UI tree living on a GameObject (nothing is drawn).
using System;
using System.Collections.Generic;
using System.Reflection;
using ColossalFramework.Globalization;
using UnityEngine;

namespace ColossalFramework.UI
{
	public abstract class UIComponent : MonoBehaviour
	{
		private static readonly Dictionary<string, MethodInfo> s_Handlers = new Dictionary<string, MethodInfo>();

		private UIComponent m_Parent;

		private readonly List<UIComponent> m_ChildComponents = new List<UIComponent>();

		private bool m_IsVisible = true;

		private bool m_IsEnabled = true;

		private Vector3 m_RelativePosition;

		private Vector2 m_Size;

		private float m_Opacity = 1f;

		private string m_Tooltip;

		private string m_TooltipLocaleID;

		// Set on components whose layout is not written (made by a lookup that found nothing, a template or the
		// panel library): looking up a missing child in them creates it, as the unwritten layout would have held it.
		internal bool m_LayoutMissing;

		public event MouseEventHandler eventClick;

		public event MouseEventHandler eventMouseUp;

		public event KeyPressHandler eventKeyDown;

		public event PropertyChangedEventHandler<bool> eventVisibilityChanged;

		public UIComponent parent
		{
			get { return m_Parent; }
		}

		public IList<UIComponent> components
		{
			get { return m_ChildComponents.AsReadOnly(); }
		}

		public int childCount
		{
			get { return m_ChildComponents.Count; }
		}

		public bool isVisible
		{
			get { return m_IsVisible && (m_Parent == null || m_Parent.isVisible); }
			set
			{
				if (m_IsVisible != value)
				{
					bool was = isVisible;
					m_IsVisible = value;
					if (was != isVisible)
					{
						OnVisibilityChanged();
					}
				}
			}
		}

		public bool isEnabled
		{
			get { return m_IsEnabled && (m_Parent == null || m_Parent.isEnabled); }
			set
			{
				if (m_IsEnabled != value)
				{
					m_IsEnabled = value;
					OnIsEnabledChanged();
				}
			}
		}

		public bool isInteractive { get; set; } = true;

		public bool hasFocus
		{
			get { return UIView.activeComponent == this; }
		}

		public Vector3 relativePosition
		{
			get { return m_RelativePosition; }
			set { m_RelativePosition = value; }
		}

		public Vector2 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		public float width
		{
			get { return m_Size.x; }
			set { m_Size = new Vector2(value, m_Size.y); }
		}

		public float height
		{
			get { return m_Size.y; }
			set { m_Size = new Vector2(m_Size.x, value); }
		}

		public UIPivotPoint pivot { get; set; }

		public Vector2 arbitraryPivotOffset { get; set; }

		// Index among the siblings; setting it moves the component to that place.
		public int zOrder
		{
			get
			{
				List<UIComponent> siblings = Siblings();
				return siblings == null ? 0 : siblings.IndexOf(this);
			}
			set
			{
				List<UIComponent> siblings = Siblings();
				if (siblings != null)
				{
					siblings.Remove(this);
					siblings.Insert(Mathf.Clamp(value, 0, siblings.Count), this);
				}
			}
		}

		public float opacity
		{
			get { return m_Opacity; }
			set { m_Opacity = Mathf.Clamp01(value); }
		}

		public Color32 color { get; set; } = new Color32(255, 255, 255, 255);

		// A locale ID, when set, supplies the tooltip text.
		public string tooltip
		{
			get { return string.IsNullOrEmpty(m_TooltipLocaleID) ? m_Tooltip : Locale.Get(m_TooltipLocaleID); }
			set
			{
				m_Tooltip = value;
				m_TooltipLocaleID = null;
			}
		}

		public string tooltipLocaleID
		{
			get { return m_TooltipLocaleID; }
			set { m_TooltipLocaleID = value; }
		}

		public UIComponent tooltipBox { get; set; }

		public UITooltipAnchor tooltipAnchor { get; set; }

		public object objectUserData { get; set; }

		public T AddUIComponent<T>() where T : UIComponent
		{
			return (T)AddUIComponent(typeof(T));
		}

		public UIComponent AddUIComponent(Type type)
		{
			return AttachUIComponent(new GameObject(type.Name, type));
		}

		public UIComponent AttachUIComponent(GameObject go)
		{
			UIComponent child = go.GetComponent<UIComponent>();
			if (child != null)
			{
				child.Detach();
				child.m_Parent = this;
				m_ChildComponents.Add(child);
				go.transform.SetParent(transform, false);
			}
			return child;
		}

		internal void Detach()
		{
			List<UIComponent> siblings = Siblings();
			if (siblings != null)
			{
				siblings.Remove(this);
			}
			m_Parent = null;
		}

		private List<UIComponent> Siblings()
		{
			if (m_Parent != null)
			{
				return m_Parent.m_ChildComponents;
			}
			UIView view = transform.parent != null ? transform.parent.GetComponent<UIView>() : null;
			return view != null && view.m_Components.Contains(this) ? view.m_Components : null;
		}

		private void OnDestroy()
		{
			Detach();
			if (hasFocus)
			{
				UIView.activeComponent = null;
			}
		}

		// Searches the subtree by name: children first, then their descendants.
		public T Find<T>(string searchName) where T : UIComponent
		{
			T found = FindInTree<T>(m_ChildComponents, searchName);
			if (found == null && m_LayoutMissing)
			{
				found = (T)CreateChild(typeof(T), searchName);
			}
			return found;
		}

		internal static T FindInTree<T>(List<UIComponent> roots, string searchName) where T : UIComponent
		{
			foreach (UIComponent child in roots)
			{
				if (child.name == searchName && child is T)
				{
					return (T)child;
				}
			}
			foreach (UIComponent child in roots)
			{
				T found = FindInTree<T>(child.m_ChildComponents, searchName);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		// Makes the named child that the unwritten layout would hold; it is kept, so it is found the next time.
		internal UIComponent CreateChild(Type type, string childName)
		{
			UIComponent child = AttachUIComponent(new GameObject(childName, ConcreteType(type)));
			child.m_LayoutMissing = true;
			return child;
		}

		internal static Type ConcreteType(Type type)
		{
			return type.IsAbstract ? typeof(UIPanel) : type;
		}

		public void Show()
		{
			isVisible = true;
		}

		public void Hide()
		{
			isVisible = false;
		}

		public void Focus()
		{
			if (!hasFocus)
			{
				UIComponent previous = UIView.activeComponent;
				UIView.activeComponent = this;
				if (previous != null)
				{
					previous.OnLostFocus();
				}
				OnGotFocus();
			}
		}

		public void Unfocus()
		{
			if (hasFocus)
			{
				UIView.activeComponent = null;
				OnLostFocus();
			}
		}

		protected virtual void OnGotFocus()
		{
		}

		protected virtual void OnLostFocus()
		{
		}

		protected virtual void OnIsEnabledChanged()
		{
		}

		public void CenterToParent()
		{
			Vector2 area = m_Parent != null ? m_Parent.size : UIView.GetAView().fixedSize;
			relativePosition = new Vector3(Mathf.Floor((area.x - width) * 0.5f), Mathf.Floor((area.y - height) * 0.5f), m_RelativePosition.z);
		}

		public void BringToFront()
		{
			zOrder = int.MaxValue;
		}

		// A click made by code, as the engine's input would make one.
		public void SimulateClick()
		{
			if (isEnabled)
			{
				OnClick(new UIMouseEventParameter(this));
			}
		}

		// Input entry points (the engine's input calls these): the event is raised here and, unless used, at each parent.
		public virtual void OnClick(UIMouseEventParameter p)
		{
			eventClick?.Invoke(this, p);
			Signal("OnClick", p);
			if (!p.used && m_Parent != null)
			{
				m_Parent.OnClick(p);
			}
		}

		public virtual void OnMouseUp(UIMouseEventParameter p)
		{
			eventMouseUp?.Invoke(this, p);
			Signal("OnMouseUp", p);
			if (!p.used && m_Parent != null)
			{
				m_Parent.OnMouseUp(p);
			}
		}

		public virtual void OnKeyDown(UIKeyEventParameter p)
		{
			eventKeyDown?.Invoke(this, p);
			Signal("OnKeyDown", p);
			if (!p.used && m_Parent != null)
			{
				m_Parent.OnKeyDown(p);
			}
		}

		// Raised for this component and for the shown descendants whose visibility follows it.
		private void OnVisibilityChanged()
		{
			bool visible = isVisible;
			if (!visible && hasFocus)
			{
				Unfocus();
			}
			eventVisibilityChanged?.Invoke(this, visible);
			Signal("OnVisibilityChanged", visible);
			foreach (UIComponent child in m_ChildComponents.ToArray())
			{
				if (child.m_IsVisible)
				{
					child.OnVisibilityChanged();
				}
			}
		}

		// The custom controls on this GameObject get the event through their handler of the same name, e.g.
		// OnClick(UIComponent, UIMouseEventParameter) or OnVisibilityChanged(UIComponent, bool): one of their own
		// type, or an inherited one that is not private.
		private void Signal(string handlerName, object arg)
		{
			object[] args = { this, arg };
			foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
			{
				if (behaviour is UIComponent || !behaviour.enabled)
				{
					continue;
				}
				MethodInfo method = FindHandler(behaviour.GetType(), handlerName, arg.GetType());
				if (method != null)
				{
					try
					{
						method.Invoke(behaviour, args);
					}
					catch (TargetInvocationException e)
					{
						System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
					}
				}
			}
		}

		private static MethodInfo FindHandler(Type type, string handlerName, Type argType)
		{
			string key = type.FullName + "." + handlerName;
			MethodInfo method;
			if (!s_Handlers.TryGetValue(key, out method))
			{
				method = type.GetMethod(handlerName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(UIComponent), argType }, null);
				s_Handlers[key] = method;
			}
			return method;
		}
	}
}
