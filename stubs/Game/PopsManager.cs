// Stand-in for the account (sign-in) service and its usage telemetry: nobody is signed in and no account is linked;
// a link or unlink request fails unless a test's own call (SetActionsSucceed) lets such requests succeed.
using System;
using ColossalFramework;

public class PopsManager : Singleton<PopsManager>
{
	public struct AccountActionResult
	{
		public bool Success;

		public AccountActionResult(bool success)
		{
			Success = success;
		}
	}

	private bool m_LinkedToOther;

	private bool m_SteamLinked;

	private bool m_ActionsSucceed;

	public bool isSteamAccountLinked
	{
		get { return m_SteamLinked; }
	}

	public void SetLinkedToOther(bool linked)
	{
		m_LinkedToOther = linked;
	}

	public void SetActionsSucceed(bool succeed)
	{
		m_ActionsSucceed = succeed;
	}

	public bool IsParadoxAccountLinkedToOther()
	{
		return m_LinkedToOther;
	}

	public void ConnectSteamAccount(Action<AccountActionResult> callback)
	{
		bool success = m_ActionsSucceed;
		if (success)
		{
			m_SteamLinked = true;
		}
		callback?.Invoke(new AccountActionResult(success));
	}

	public void DisconnectSteamAccount(Action<AccountActionResult> callback)
	{
		bool success = m_ActionsSucceed;
		if (success)
		{
			m_SteamLinked = false;
		}
		callback?.Invoke(new AccountActionResult(success));
	}

	public void ShortcutPressed(string shortcut)
	{
	}

	public void DayNightCycleManaged()
	{
	}

	public void DisasterProbabilityManaged(bool enabledToggled)
	{
	}
}
