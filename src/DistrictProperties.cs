/*
 * Shares one scene object's district display and area settings with DistrictManager. Awake queues
 * InitializeProperties on the loading queue, which hands this object to
 * DistrictManager.InitializeProperties inside a profiler section. OnDestroy hands it to
 * DestroyProperties in the same way. Both steps run only while the application is playing.
 */
using System.Collections;
using ColossalFramework;
using ColossalFramework.UI;
using UnityEngine;

/// <summary>
/// Scene component holding the district overlay art and colours, the level-up effects and the
/// park, industry and campus settings. It hands itself to DistrictManager during loading and
/// withdraws when destroyed.
/// </summary>
public class DistrictProperties : MonoBehaviour
{
	public UIFont m_areaNameFont;
	public UITextureAtlas m_areaIconAtlas;
	public Shader m_areaNameShader;
	public Shader m_areaIconShader;
	public Material m_areaMaterial;

	public Color m_districtEdgeColor;
	public Color m_districtAreaColor;
	public Color m_districtEdgeColorInfo;
	public Color m_districtAreaColorInfo;
	public Color m_parkEdgeColor;
	public Color m_parkAreaColor;
	public Color m_parkEdgeColorInfo;
	public Color m_parkAreaColorInfo;

	public Color m_districtNameColor;
	public Color m_parkNameColor;
	public Color m_industryNameColor;
	public Color m_campusNameColor;
	public Color m_nameShadowColor;
	public Color m_districtNameColorInfo;
	public Color m_parkNameColorInfo;
	public Color m_industryNameColorInfo;
	public Color m_campusNameColorInfo;
	public Color m_nameShadowColorInfo;

	public EffectInfo m_parkLevelupEffect;
	public EffectInfo m_industryLevelupEffect;
	public EffectInfo m_campusLevelupEffect;

	public AudioInfo m_graduationClip;
	public AudioInfo m_togaPartyClip;

	/// <summary>
	/// Built with tables of the sizes DistrictParkProperties sets and zero settings, so a new
	/// component starts with tables in place before the scene's values are filled in.
	/// </summary>
	public DistrictParkProperties m_parkProperties = new DistrictParkProperties();

	private void Awake()
	{
		if (Application.isPlaying)
		{
			Singleton<LoadingManager>.instance.QueueLoadingAction(InitializeProperties());
		}
	}

	/// <summary>
	/// Run by the loading queue rather than inside Awake. The yield return 0 makes this an iterator
	/// whose single step does the whole registration.
	/// </summary>
	private IEnumerator InitializeProperties()
	{
		Singleton<LoadingManager>.instance.m_loadingProfilerMain.BeginLoading("DistrictProperties");
		Singleton<DistrictManager>.instance.InitializeProperties(this);
		Singleton<LoadingManager>.instance.m_loadingProfilerMain.EndLoading();
		yield return 0;
	}

	private void OnDestroy()
	{
		if (Application.isPlaying)
		{
			Singleton<LoadingManager>.instance.m_loadingProfilerMain.BeginLoading("DistrictProperties");
			Singleton<DistrictManager>.instance.DestroyProperties(this);
			Singleton<LoadingManager>.instance.m_loadingProfilerMain.EndLoading();
		}
	}
}
