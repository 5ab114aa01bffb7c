// Stand-in for the UI toolkit's UIView: the root of the UI tree, global lookup by name, focus, modal stack and the panel library.
using System.Collections.Generic;
using UnityEngine;

namespace ColossalFramework.UI
{
	public class UIView : MonoBehaviour
	{
		private static UIView s_View;

		private static readonly List<UIComponent> s_ModalStack = new List<UIComponent>();

		internal readonly List<UIComponent> m_Components = new List<UIComponent>();

		private UIDynamicPanels m_Panels;

		private UITextureAtlas m_DefaultAtlas;

		// The component that has the input focus.
		public static UIComponent activeComponent { get; internal set; }

		public static UIDynamicPanels library
		{
			get
			{
				UIView view = GetAView();
				if (view.m_Panels == null)
				{
					view.m_Panels = new UIDynamicPanels(view);
				}
				return view.m_Panels;
			}
		}

		public int fixedWidth { get; set; } = 1920;

		public int fixedHeight { get; set; } = 1080;

		internal Vector2 fixedSize
		{
			get { return new Vector2(fixedWidth, fixedHeight); }
		}

		// The atlas of components that have none of their own.
		public UITextureAtlas defaultAtlas
		{
			get
			{
				if (m_DefaultAtlas == null)
				{
					m_DefaultAtlas = new UITextureAtlas();
					m_DefaultAtlas.name = "Default";
				}
				return m_DefaultAtlas;
			}
			set { m_DefaultAtlas = value; }
		}

		private void Awake()
		{
			if (s_View == null)
			{
				s_View = this;
			}
		}

		// The scene's view; made when there is none yet.
		public static UIView GetAView()
		{
			if (s_View == null)
			{
				s_View = new GameObject("UIView").AddComponent<UIView>();
			}
			return s_View;
		}

		public UIComponent AttachUIComponent(GameObject go)
		{
			UIComponent component = go.GetComponent<UIComponent>();
			if (component != null)
			{
				component.Detach();
				m_Components.Add(component);
				go.transform.SetParent(transform, false);
			}
			return component;
		}

		// Looks the name up across the view's tree; a name not found is created at the top of the view and kept.
		public static T Find<T>(string name) where T : UIComponent
		{
			UIView view = GetAView();
			T found = UIComponent.FindInTree<T>(view.m_Components, name);
			if (found == null)
			{
				found = (T)view.AttachUIComponent(new GameObject(name, UIComponent.ConcreteType(typeof(T))));
				found.m_LayoutMissing = true;
			}
			return found;
		}

		public static UIComponent Find(string name)
		{
			return Find<UIComponent>(name);
		}

		internal static UITextureAtlas AtlasOrDefault(UITextureAtlas atlas)
		{
			return atlas != null ? atlas : GetAView().defaultAtlas;
		}

		public static void PushModal(UIComponent component)
		{
			s_ModalStack.Remove(component);
			s_ModalStack.Add(component);
		}

		internal static void RemoveModal(UIComponent component)
		{
			s_ModalStack.Remove(component);
		}

		public static UIComponent GetModalComponent()
		{
			s_ModalStack.RemoveAll(c => c == null);
			return s_ModalStack.Count != 0 ? s_ModalStack[s_ModalStack.Count - 1] : null;
		}
	}
}
