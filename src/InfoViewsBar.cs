using System;
using ColossalFramework;

/// <summary>
/// The info views bar: a button per info mode; a click shows that mode, a click on the shown one
/// or closing the bar shows none.
/// </summary>
public class InfoViewsBar : InfoViewsPanel
{
	private static readonly InfoManager.InfoMode[] kModes = Array.FindAll((InfoManager.InfoMode[])Enum.GetValues(typeof(InfoManager.InfoMode)), m => m != InfoManager.InfoMode.None);

	public override void RefreshPanel()
	{
		base.RefreshPanel();
		for (int i = 0; i < kModes.Length; i++)
		{
			SpawnButtonEntry(kModes[i].ToString(), "InfoIcon", "INFOVIEWS", i, true);
		}
	}

	protected override void OnButtonClicked(int index)
	{
		Singleton<InfoManager>.instance.SetCurrentMode((index < 0) ? InfoManager.InfoMode.None : kModes[index], InfoManager.SubInfoMode.Default);
	}
}
