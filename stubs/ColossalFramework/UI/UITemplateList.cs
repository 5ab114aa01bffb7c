// Stand-in for the UI toolkit's UITemplateList: rows made from a template inside a container, as many as asked for.
using System.Collections.Generic;
using UnityEngine;

namespace ColossalFramework.UI
{
	public class UITemplateList<T> where T : UIComponent
	{
		private readonly UIComponent m_Container;

		private readonly string m_TemplateName;

		public UITemplateList(UIComponent container, string templateName)
		{
			m_Container = container;
			m_TemplateName = templateName;
		}

		public List<T> items { get; } = new List<T>();

		// Adds rows from the template or removes the last ones; the rows kept keep their contents.
		public List<T> SetItemCount(int count)
		{
			while (items.Count < count)
			{
				T item = UITemplateManager.Get<T>(m_TemplateName);
				m_Container.AttachUIComponent(item.gameObject);
				items.Add(item);
			}
			while (items.Count > count)
			{
				T item = items[items.Count - 1];
				items.RemoveAt(items.Count - 1);
				item.Detach();
				Object.Destroy(item.gameObject);
			}
			return items;
		}
	}
}
