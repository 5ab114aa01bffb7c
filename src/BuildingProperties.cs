using System.Collections;
using ColossalFramework;
using UnityEngine;

/// <summary>
/// Scene component holding the building manager's art. It hands itself to BuildingManager during
/// loading and withdraws when destroyed.
/// </summary>
public class BuildingProperties : MonoBehaviour
{
	public Shader m_highlightShader;

	private void Awake()
	{
		if (Application.isPlaying)
		{
			Singleton<LoadingManager>.instance.QueueLoadingAction(this.InitializeProperties());
		}
	}

	private IEnumerator InitializeProperties()
	{
		Singleton<LoadingManager>.instance.m_loadingProfilerMain.BeginLoading("BuildingProperties");
		Singleton<BuildingManager>.instance.InitializeProperties(this);
		Singleton<LoadingManager>.instance.m_loadingProfilerMain.EndLoading();
		yield return 0;
	}

	private void OnDestroy()
	{
		if (Application.isPlaying)
		{
			Singleton<LoadingManager>.instance.m_loadingProfilerMain.BeginLoading("BuildingProperties");
			Singleton<BuildingManager>.instance.DestroyProperties(this);
			Singleton<LoadingManager>.instance.m_loadingProfilerMain.EndLoading();
		}
	}
}
