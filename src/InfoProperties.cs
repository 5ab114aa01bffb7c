using System;
using System.Collections;
using ColossalFramework;
using UnityEngine;

/// <summary>
/// Scene component holding the info views' colours, one entry per info mode; it hands itself to
/// InfoManager during loading.
/// </summary>
public class InfoProperties : MonoBehaviour
{
	[Serializable]
	public class ModeProperties
	{
		public Color m_activeColor;

		public Color m_activeColorB;

		public Color m_inactiveColor;

		public Color m_targetColor;

		public Color m_negativeColor;
	}

	public ModeProperties[] m_modeProperties;

	public Color m_neutralColor;

	private void Awake()
	{
		if (Application.isPlaying)
		{
			Singleton<LoadingManager>.instance.QueueLoadingAction(this.InitializeProperties());
		}
	}

	private IEnumerator InitializeProperties()
	{
		Singleton<InfoManager>.instance.InitializeProperties(this);
		yield return 0;
	}

	private void OnDestroy()
	{
		if (Application.isPlaying)
		{
			Singleton<InfoManager>.instance.DestroyProperties(this);
		}
	}
}
