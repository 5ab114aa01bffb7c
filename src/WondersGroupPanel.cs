/*
 * Group panel that only sets its service name to "Wonders".
 */
using ColossalFramework;
using ColossalFramework.Plugins;
using ColossalFramework.UI;
using UnityEngine;

public class WondersGroupPanel : GeneratedGroupPanel
{
	public override string serviceName => "Wonders";
}
