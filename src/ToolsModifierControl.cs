using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.UI;
using UnityEngine;

/// <summary>
/// Base of the game's panels: reaches the tool controller, the camera and the shared panels, and
/// answers whether features, milestones and policies are unlocked.
/// </summary>
public class ToolsModifierControl : UICustomControl
{
	private static ToolController m_ToolController;

	/// <summary>
	/// Set by a panel that opens a tool itself; the next SetTool then leaves the world info panels
	/// open, and clears the flag.
	/// </summary>
	public static bool keepThisWorldInfoPanel;

	public static ToolController toolController
	{
		get
		{
			if (m_ToolController == null)
			{
				// The scene's controller is the tool manager's properties object; without one it is
				// created here, once.
				if (Singleton<ToolManager>.exists)
				{
					m_ToolController = Singleton<ToolManager>.instance.m_properties;
				}
				if (m_ToolController == null)
				{
					m_ToolController = new GameObject("Tool Controller").AddComponent<ToolController>();
				}
			}
			return m_ToolController;
		}
	}

	public static CameraController cameraController
	{
		get
		{
			if (CameraController.current == null)
			{
				new GameObject("Main Camera").AddComponent<CameraController>();
			}
			return CameraController.current;
		}
	}

	public static GameMainToolbar mainToolbar
	{
		get { return GameMainToolbar.instance; }
	}

	public static TutorialAdvisorPanel advisorPanel
	{
		get { return UIView.library.Get<TutorialAdvisorPanel>("AdvisorPanel"); }
	}

	public static PoliciesPanel policiesPanel
	{
		get { return UIView.library.Get<PoliciesPanel>("PoliciesPanel"); }
	}

	/// <summary>
	/// The tools are components of the tool controller's object, as the scene holds them; one not
	/// yet there is added on first use.
	/// </summary>
	public static T GetTool<T>() where T : ToolBase
	{
		T tool = toolController.GetComponent<T>();
		if (tool == null)
		{
			tool = toolController.gameObject.AddComponent<T>();
		}
		return tool;
	}

	public static T GetCurrentTool<T>() where T : ToolBase
	{
		return toolController.CurrentTool as T;
	}

	/// <summary>
	/// Makes the tool current. Unless keepThisWorldInfoPanel was set, a change of tool closes the
	/// open world info panels.
	/// </summary>
	public static T SetTool<T>() where T : ToolBase
	{
		T tool = GetTool<T>();
		if (tool != null && toolController.CurrentTool != tool)
		{
			if (!keepThisWorldInfoPanel)
			{
				WorldInfoPanel.HideAllWorldInfoPanels();
			}
			toolController.CurrentTool = tool;
		}
		keepThisWorldInfoPanel = false;
		return tool;
	}

	public static bool IsUnlocked(UnlockManager.Feature feature)
	{
		return !Singleton<UnlockManager>.exists || Singleton<UnlockManager>.instance.Unlocked(feature);
	}

	public static bool IsUnlocked(ItemClass.Service service)
	{
		return !Singleton<UnlockManager>.exists || Singleton<UnlockManager>.instance.Unlocked(service);
	}

	public static bool IsUnlocked(MilestoneInfo milestone)
	{
		return !Singleton<UnlockManager>.exists || Singleton<UnlockManager>.instance.Unlocked(milestone);
	}

	public static bool IsUnlocked(DistrictPolicies.Policies policy)
	{
		return !Singleton<UnlockManager>.exists || Singleton<UnlockManager>.instance.Unlocked(policy);
	}

	/// <summary>
	/// Describes how far the milestone is from being passed; all empty when there is none.
	/// </summary>
	public static void GetUnlockingInfo(MilestoneInfo info, out string unlockDesc, out string currentValue, out string targetValue, out string progress, out string lockedInfo)
	{
		if (info == null)
		{
			unlockDesc = currentValue = targetValue = progress = lockedInfo = string.Empty;
			return;
		}
		MilestoneInfo.ProgressInfo progressInfo = info.GetLocalizedProgress();
		unlockDesc = progressInfo.m_description;
		currentValue = progressInfo.m_current.ToString();
		targetValue = progressInfo.m_target.ToString();
		progress = LocaleFormatter.FormatPercentage(Mathf.RoundToInt(progressInfo.m_progress * 100f));
		lockedInfo = progressInfo.m_passed ? string.Empty : Locale.Get("UNLOCK_LOCKED");
	}

	public static string GetHappinessString(Citizen.Happiness happinessLevel)
	{
		return "NotificationIcon" + happinessLevel;
	}
}
