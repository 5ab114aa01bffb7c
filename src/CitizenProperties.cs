using System.Collections;
using ColossalFramework;
using UnityEngine;

/// <summary>
/// Scene component of the citizens' settings; it hands itself to CitizenManager during loading
/// and withdraws when destroyed.
/// </summary>
public class CitizenProperties : MonoBehaviour
{
	private void Awake()
	{
		if (Application.isPlaying)
		{
			Singleton<LoadingManager>.instance.QueueLoadingAction(this.InitializeProperties());
		}
	}

	private IEnumerator InitializeProperties()
	{
		Singleton<LoadingManager>.instance.m_loadingProfilerMain.BeginLoading("CitizenProperties");
		Singleton<CitizenManager>.instance.InitializeProperties(this);
		Singleton<LoadingManager>.instance.m_loadingProfilerMain.EndLoading();
		yield return 0;
	}

	private void OnDestroy()
	{
		if (Application.isPlaying)
		{
			Singleton<CitizenManager>.instance.DestroyProperties(this);
		}
	}
}
