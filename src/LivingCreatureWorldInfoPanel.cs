using ColossalFramework;
using ColossalFramework.UI;
using UnityEngine;

/// <summary>
/// Base of the panels that show a citizen or an animal.
/// </summary>
public abstract class LivingCreatureWorldInfoPanel : WorldInfoPanel
{
	/// <summary>
	/// A link button carries the InstanceID it points at; a click moves the camera to it.
	/// </summary>
	protected void OnTargetClick(UIComponent component, UIMouseEventParameter p)
	{
		if (!(p.source.objectUserData is InstanceID))
		{
			return;
		}
		InstanceID id = (InstanceID)p.source.objectUserData;
		Vector3 position;
		Quaternion rotation;
		Vector3 size;
		if (!id.IsEmpty && InstanceManager.GetPosition(id, out position, out rotation, out size))
		{
			cameraController.SetTarget(id, position, true);
		}
	}

	/// <summary>
	/// Keeps a link button inside its parent; the full text goes to the tooltip when it is cut.
	/// </summary>
	protected void ShortenTextToFitParent(UIButton button)
	{
		if (button.parent != null && button.width > button.parent.width)
		{
			button.tooltip = button.text;
			button.width = button.parent.width;
		}
	}
}
