// Stand-in for the UI toolkit's UITemplateManager: makes a new component tree for a template name (no template files exist).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ColossalFramework.UI
{
	public static class UITemplateManager
	{
		private static readonly Dictionary<string, Type> s_TemplateTypes = new Dictionary<string, Type>();

		// What a template's root is, as its template file would say; a template never named here is a panel
		// (or the type that Get asks for).
		public static void AddTemplate(string templateName, Type componentType)
		{
			s_TemplateTypes[templateName] = componentType;
		}

		public static T Get<T>(string templateName) where T : UIComponent
		{
			Type type;
			if (!s_TemplateTypes.TryGetValue(templateName, out type) || !typeof(T).IsAssignableFrom(type))
			{
				type = typeof(T);
			}
			return (T)Create(templateName, type);
		}

		public static GameObject GetAsGameObject(string templateName)
		{
			Type type;
			if (!s_TemplateTypes.TryGetValue(templateName, out type))
			{
				type = typeof(UIPanel);
			}
			return Create(templateName, type).gameObject;
		}

		// The instance's children are not written either: looking one up in it creates it.
		private static UIComponent Create(string templateName, Type type)
		{
			UIComponent component = (UIComponent)new GameObject(templateName, UIComponent.ConcreteType(type)).GetComponent(typeof(UIComponent));
			component.m_LayoutMissing = true;
			return component;
		}
	}
}
