using ColossalFramework.Globalization;
using ColossalFramework.UI;

/// <summary>
/// The modal "please wait" dialog shown during a long operation.
/// </summary>
public class WaitPanel : UICustomControl
{
	public static void ShowModal(string localeID)
	{
		WaitPanel panel = UIView.library.ShowModal<WaitPanel>("WaitPanel", null);
		panel.Find<UILabel>("Message").text = Locale.Get(localeID);
	}

	public static void Hide()
	{
		UIView.library.Hide("WaitPanel");
	}
}
