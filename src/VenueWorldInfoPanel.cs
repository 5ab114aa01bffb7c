using ColossalFramework;
using ColossalFramework.UI;
using UnityEngine;

/// <summary>
/// The info panel of an event venue (a stadium): the shared venue panel with its buttons bound,
/// an on/off button and a button for each match policy, a city policy.
/// </summary>
public class VenueWorldInfoPanel : EventBuildingWorldInfoPanel
{
	private static readonly DistrictPolicies.Policies[] m_matchPolicies = new DistrictPolicies.Policies[]
	{
		DistrictPolicies.Policies.SubsidizedYouth,
		DistrictPolicies.Policies.ComeOneComeAll,
		DistrictPolicies.Policies.MatchSecurity
	};

	private UIButton m_onOff;

	private UIButton[] m_policyButtons;

	protected override void Start()
	{
		base.Start();
		Find<UIButton>("RelocateAction").eventClick += (c, p) => OnRelocateBuilding();
		Find<UIButton>("RebuildButton").eventClick += (c, p) => OnRebuildClicked();
		m_onOff = Find<UIButton>("OnOff");
		m_onOff.eventClick += (c, p) => isCityServiceEnabled = !isCityServiceEnabled;
		m_policyButtons = new UIButton[m_matchPolicies.Length];
		for (int i = 0; i < m_matchPolicies.Length; i++)
		{
			DistrictPolicies.Policies policy = m_matchPolicies[i];
			m_policyButtons[i] = Find<UIButton>(policy.ToString());
			m_policyButtons[i].eventClick += (c, p) => TogglePolicy(policy);
		}
	}

	protected override void UpdateBindings()
	{
		base.UpdateBindings();
		ColorButton(m_onOff, isCityServiceEnabled ? m_policyActiveColor : m_policyInactiveColor);
		for (int i = 0; i < m_matchPolicies.Length; i++)
		{
			ColorButton(m_policyButtons[i], Singleton<DistrictManager>.instance.IsCityPolicySet(m_matchPolicies[i]) ? m_policyActiveColor : m_policyInactiveColor);
		}
	}

	/// <summary>
	/// Shows the panel again on the moved building, fading it back in, and hides the moving panel.
	/// </summary>
	public override void TempShow(Vector3 worldPosition, InstanceID instanceID)
	{
		movingPanel.Hide();
		Show<VenueWorldInfoPanel>(worldPosition, instanceID);
		ValueAnimator.Animate("Relocating", (val) => component.opacity = val, new AnimatedFloat(0f, 1f, 0.33f));
	}
}
