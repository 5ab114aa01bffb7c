// Stand-in for the game's props: the prop buffer and its 270x270 grid of 64-unit cells, the shader ids of the prop atlas, the placement effects and the prefabs' reference check; a new map has no props and nothing is drawn.
using System.Collections;
using ColossalFramework;
using UnityEngine;

public class PropManager : SimulationManagerBase<PropManager, PropProperties>
{
	public const int MAX_PROP_COUNT = 65536;

	public const int PROPGRID_RESOLUTION = 270;

	public Array16<PropInstance> m_props;

	/// <summary>
	/// The first prop in each grid cell; the rest of the cell's props are chained through
	/// PropInstance.m_nextGridProp.
	/// </summary>
	public ushort[] m_propGrid;

	public int ID_MainTex;

	public int ID_XYSMap;

	public int ID_ACIMap;

	public int ID_AtlasRect;

	protected override void Awake()
	{
		base.Awake();
		m_props = new Array16<PropInstance>(MAX_PROP_COUNT);
		m_propGrid = new ushort[PROPGRID_RESOLUTION * PROPGRID_RESOLUTION];
		m_props.CreateItem(out ushort _);
		ID_MainTex = Shader.PropertyToID("_MainTex");
		ID_XYSMap = Shader.PropertyToID("_XYSMap");
		ID_ACIMap = Shader.PropertyToID("_ACIMap");
		ID_AtlasRect = Shader.PropertyToID("_AtlasRect");
	}

	/// <summary>
	/// The prop prefabs find their variations, as a loading action.
	/// </summary>
	public override void CheckReferences()
	{
		Singleton<LoadingManager>.instance.QueueLoadingAction(CheckReferencesImpl());
	}

	private IEnumerator CheckReferencesImpl()
	{
		for (uint i = 0; i < PrefabCollection<PropInfo>.LoadedCount(); i++)
		{
			PropInfo info = PrefabCollection<PropInfo>.GetLoaded(i);
			try
			{
				if ((object)info != null)
				{
					info.CheckReferences();
				}
			}
			catch (PrefabException ex)
			{
				CODebugBase<LogChannel>.Error(LogChannel.Core, info.gameObject.name + ": " + ex.Message);
			}
		}
		yield return 0;
	}
}

/// <summary>
/// The prop settings from the scene: the effects played where something is placed or bulldozed.
/// </summary>
public class PropProperties : MonoBehaviour
{
	public EffectInfo m_placementEffect;

	public EffectInfo m_bulldozeEffect;

	/// <summary>
	/// Hands itself to the manager while the level loads.
	/// </summary>
	private void Awake()
	{
		Singleton<LoadingManager>.instance.QueueLoadingAction(InitializeProperties());
	}

	private IEnumerator InitializeProperties()
	{
		Singleton<PropManager>.instance.InitializeProperties(this);
		yield return 0;
	}

	private void OnDestroy()
	{
		if (Singleton<PropManager>.exists)
		{
			Singleton<PropManager>.instance.DestroyProperties(this);
		}
	}
}

public struct PropInstance
{
	[System.Flags]
	public enum Flags : ushort
	{
		None = 0,
		Created = 1,
		Blocked = 2
	}

	public Flags m_flags;

	public ushort m_infoIndex;

	public Vector3 m_position;

	public ushort m_nextGridProp;

	public bool Blocked
	{
		get
		{
			return (m_flags & Flags.Blocked) != Flags.None;
		}
	}

	public Vector3 Position
	{
		get
		{
			return m_position;
		}
	}

	/// <summary>
	/// Draws one prop; without a graphics device nothing is drawn.
	/// </summary>
	public static void RenderInstance(RenderManager.CameraInfo cameraInfo, PropInfo info, InstanceID id, Vector3 position, float scale, float angle, Color color, Vector4 objectIndex, bool active)
	{
	}

	public static void RenderInstance(RenderManager.CameraInfo cameraInfo, PropInfo info, InstanceID id, Vector3 position, float scale, float angle, Color color, Vector4 objectIndex, bool active, Texture heightMap, Vector4 heightMapping, Vector4 surfaceMapping)
	{
	}

	/// <summary>
	/// Refits a prop to changed terrain; the flat map never changes.
	/// </summary>
	public static void TerrainUpdated(PropInfo info, ushort propID, Vector3 position, float angle)
	{
	}
}

/// <summary>
/// Data worked out from a prop's mesh (PropInfo.CalculateGeneratedInfo), shared by the prefabs
/// that use the same mesh.
/// </summary>
public class PropInfoGen
{
	public Vector3 m_center;

	public Vector3 m_size;

	public float m_triangleArea;

	public float m_uvmapArea;

	[System.NonSerialized]
	public PropInfo m_propInfo;
}
