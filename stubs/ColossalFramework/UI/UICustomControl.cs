// Stand-in for the UI toolkit's UICustomControl: a script on a component's GameObject that finds the children it drives by name.
using UnityEngine;

namespace ColossalFramework.UI
{
	public class UICustomControl : MonoBehaviour
	{
		public UIComponent component
		{
			get { return GetComponent<UIComponent>(); }
		}

		// The scenes that hold the panels' children are not written: a name not found in the component's subtree is
		// created there as a child of the asked type, and kept, so the next lookup finds the same one.
		public T Find<T>(string searchName) where T : UIComponent
		{
			UIComponent root = component;
			T found = root.Find<T>(searchName);
			return found != null ? found : (T)root.CreateChild(typeof(T), searchName);
		}

		public UIComponent Find(string searchName)
		{
			return Find<UIComponent>(searchName);
		}
	}
}
