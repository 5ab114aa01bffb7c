/*
 * Base of every prefab type: it supplies do-nothing or neutral defaults for the lifecycle hooks,
 * costs, class and texts that subclasses override, plus the two runtime fields that
 * PrefabCollection manages. Titles and tooltips fall back to the game object's name.
 */
using ColossalFramework.UI;
using UnityEngine;

/// <summary>
/// A prefab: the template that buildings, props, events and citizens are made from. Its
/// collection indexes it and initializes it when it is loaded.
/// </summary>
public class PrefabInfo : MonoBehaviour
{
	public string m_Thumbnail;

	public UITextureAtlas m_Atlas;

	public string m_InfoTooltipThumbnail;

	public UITextureAtlas m_InfoTooltipAtlas;

	public int m_UIPriority;

	/// <summary>
	/// -1 means not registered; PrefabCollection sets the list index on load and puts -1 back on
	/// destroy. It is not serialized, so it starts at -1 rather than at a saved value.
	/// </summary>
	[System.NonSerialized]
	public int m_prefabDataIndex = -1;

	/// <summary>
	/// Set only after InitializePrefab returns without a PrefabException; DestroyPrefab is called
	/// only while it is true.
	/// </summary>
	[System.NonSerialized]
	public bool m_prefabInitialized;

	public virtual string category
	{
		get
		{
			return string.Empty;
		}
	}

	public virtual void InitializePrefab()
	{
	}

	public virtual void DestroyPrefab()
	{
	}

	public virtual void CheckReferences()
	{
	}

	public virtual void RefreshLevelOfDetail()
	{
	}

	public virtual void RenderMesh(RenderManager.CameraInfo cameraInfo)
	{
	}

	public virtual void TerrainUpdated(TerrainArea heightArea, TerrainArea surfaceArea, TerrainArea zoneArea)
	{
	}

	public virtual PrefabAI GetAI()
	{
		return null;
	}

	public virtual MilestoneInfo GetUnlockMilestone()
	{
		return null;
	}

	public virtual ItemClass.Service GetService()
	{
		return ItemClass.Service.None;
	}

	public virtual ItemClass.SubService GetSubService()
	{
		return ItemClass.SubService.None;
	}

	public virtual ItemClass.Level GetClassLevel()
	{
		return ItemClass.Level.None;
	}

	public virtual int GetConstructionCost()
	{
		return 0;
	}

	public virtual int GetMaintenanceCost()
	{
		return 0;
	}

	public virtual string GetLocalizedTitle()
	{
		return base.gameObject.name;
	}

	public virtual GeneratedString GetGeneratedTitle()
	{
		return null;
	}

	public virtual string GetUncheckedLocalizedTitle()
	{
		return this.GetLocalizedTitle();
	}

	public virtual string GetLocalizedDescription()
	{
		return string.Empty;
	}

	public virtual string GetLocalizedDescriptionShort()
	{
		return string.Empty;
	}

	public virtual string GetLocalizedTooltip()
	{
		// By default the tooltip is just the title.
		return this.GetLocalizedTitle();
	}
}
