// Stand-in for the UI toolkit's panel library (UIView.library): panels by name, made on first use, shown, hidden and shown modally.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ColossalFramework.UI
{
	public class UIDynamicPanels
	{
		private readonly UIView m_View;

		private readonly Dictionary<string, UIComponent> m_Panels = new Dictionary<string, UIComponent>();

		private readonly Dictionary<string, Action<UIComponent, int>> m_ModalCallbacks = new Dictionary<string, Action<UIComponent, int>>();

		internal UIDynamicPanels(UIView view)
		{
			m_View = view;
		}

		// The control T of the panel registered under that name (made with T on first use).
		public T Get<T>(string name) where T : MonoBehaviour
		{
			return GetPanel(name, typeof(T)).GetComponent<T>();
		}

		public UIComponent Show(string name)
		{
			UIComponent panel = GetPanel(name, null);
			panel.Show();
			panel.BringToFront();
			return panel;
		}

		public T Show<T>(string name) where T : MonoBehaviour
		{
			T control = Get<T>(name);
			Show(name);
			return control;
		}

		// Shows the panel on top of the modal stack; the callback gets the result that the panel is hidden with.
		public UIComponent ShowModal(string name, Action<UIComponent, int> callback)
		{
			UIComponent panel = GetPanel(name, null);
			m_ModalCallbacks[name] = callback;
			UIView.PushModal(panel);
			Show(name);
			panel.Focus();
			return panel;
		}

		public T ShowModal<T>(string name, Action<UIComponent, int> callback) where T : MonoBehaviour
		{
			T control = Get<T>(name);
			ShowModal(name, callback);
			return control;
		}

		// Hiding without a result is a cancel: a modal panel reports -1.
		public void Hide(string name)
		{
			Hide(name, -1);
		}

		// Hides the panel; a panel shown modally leaves the modal stack and its callback gets the result.
		public void Hide(string name, int result)
		{
			UIComponent panel = Lookup(name);
			if (panel == null)
			{
				return;
			}
			panel.Hide();
			Action<UIComponent, int> callback;
			if (m_ModalCallbacks.TryGetValue(name, out callback))
			{
				m_ModalCallbacks.Remove(name);
				UIView.RemoveModal(panel);
				callback?.Invoke(panel, result);
			}
		}

		private UIComponent Lookup(string name)
		{
			UIComponent panel;
			if (!m_Panels.TryGetValue(name, out panel) || panel == null)
			{
				panel = UIComponent.FindInTree<UIComponent>(m_View.m_Components, name);
				if (panel != null)
				{
					m_Panels[name] = panel;
				}
			}
			return panel;
		}

		// A panel not in the view yet is made hidden at the top of the view, with its control: the asked type, or else
		// the game's control named like the panel (the callers name panels after their control's type).
		private UIComponent GetPanel(string name, Type controlType)
		{
			UIComponent panel = Lookup(name);
			if (panel == null)
			{
				GameObject go = new GameObject(name);
				go.transform.SetParent(m_View.transform, false);
				panel = go.AddComponent<UIPanel>();
				m_View.AttachUIComponent(go);
				panel.m_LayoutMissing = true;
				panel.Hide();
				m_Panels[name] = panel;
				if (controlType == null)
				{
					controlType = ControlNamed(name);
				}
			}
			if (controlType != null && panel.GetComponent(controlType) == null)
			{
				panel.gameObject.AddComponent(controlType);
			}
			return panel;
		}

		private static Type ControlNamed(string name)
		{
			Type type = typeof(UIView).Assembly.GetType(name);
			return type != null && !type.IsAbstract && typeof(MonoBehaviour).IsAssignableFrom(type) && !typeof(UIComponent).IsAssignableFrom(type) ? type : null;
		}
	}
}
