using System.Collections;
using ColossalFramework;
using UnityEngine;

/// <summary>
/// Scene component of the events' settings; it hands itself to EventManager during loading
/// and withdraws when destroyed.
/// </summary>
public class EventProperties : MonoBehaviour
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
		Singleton<LoadingManager>.instance.m_loadingProfilerMain.BeginLoading("EventProperties");
		Singleton<EventManager>.instance.InitializeProperties(this);
		Singleton<LoadingManager>.instance.m_loadingProfilerMain.EndLoading();
		yield return 0;
	}

	private void OnDestroy()
	{
		if (Application.isPlaying)
		{
			Singleton<EventManager>.instance.DestroyProperties(this);
		}
	}
}
