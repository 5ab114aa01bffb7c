/*
 * Holds the good and bad coverage colors. While the game runs, it registers itself with
 * CoverageManager through a queued loading step and unregisters when destroyed.
 */
using System.Collections;
using UnityEngine;
using ColossalFramework;

public class CoverageProperties : MonoBehaviour
{
	public Color m_goodCoverage;
	public Color m_badCoverage;

	private void Awake()
	{
		if (Application.isPlaying)
		{
			Singleton<LoadingManager>.instance.QueueLoadingAction(InitializeProperties());
		}
	}

	private IEnumerator InitializeProperties()
	{
		Singleton<LoadingManager>.instance.m_loadingProfilerMain.BeginLoading("CoverageProperties");
		Singleton<CoverageManager>.instance.InitializeProperties(this);
		Singleton<LoadingManager>.instance.m_loadingProfilerMain.EndLoading();
		// Yields once so the loading queue can run it as a coroutine step.
		yield return 0;
	}

	private void OnDestroy()
	{
		if (Application.isPlaying)
		{
			Singleton<LoadingManager>.instance.m_loadingProfilerMain.BeginLoading("CoverageProperties");
			Singleton<CoverageManager>.instance.DestroyProperties(this);
			Singleton<LoadingManager>.instance.m_loadingProfilerMain.EndLoading();
		}
	}
}
