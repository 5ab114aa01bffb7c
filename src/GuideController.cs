/*
 * Holds the scene's hint references and registers itself with GuideManager as a queued loading
 * action instead of directly in Awake. The registration, and the withdrawal in OnDestroy, happen
 * only while the application is playing.
 */
using System.Collections;
using ColossalFramework;
using UnityEngine;

/// <summary>
/// Scene component holding the hints; it hands itself to GuideManager during loading.
/// </summary>
public class GuideController : MonoBehaviour
{
	public GuideInfo m_districtsNotUsed;

	public GuideInfo m_policiesNotUsed;

	public GuideInfo m_parkAreasNotUsed;

	public GuideInfo m_parkAreaCreated;

	public GuideInfo m_industryAreasNotUsed;

	public GuideInfo m_industryAreaCreated;

	public GuideInfo m_campusAreaNotUsed;

	public GuideInfo m_campusAreaCreated;

	public GuideInfo m_academicWorksTabOpened;

	public GuideInfo m_academicYearMidterm;

	public GuideInfo m_academicYearReportClosed;

	public GuideInfo m_varsityTabSelected;

	public GuideInfo m_vsTrophyEarned;

	public GuideInfo m_vsArenaBuilt;

	public GuideInfo m_buildingFlooded;

	public GuideInfo m_buildingFlooded2;

	public GuideInfo m_serviceNeeded;

	public GuideInfo m_serviceNeeded2;

	private void Awake()
	{
		if (Application.isPlaying)
		{
			Singleton<LoadingManager>.instance.QueueLoadingAction(this.InitializeProperties());
		}
	}

	private IEnumerator InitializeProperties()
	{
		Singleton<GuideManager>.instance.InitializeProperties(this);
		// Registration happens before the yield. The single yield then ends the queued coroutine.
		yield return 0;
	}

	private void OnDestroy()
	{
		if (Application.isPlaying)
		{
			Singleton<GuideManager>.instance.DestroyProperties(this);
		}
	}
}
