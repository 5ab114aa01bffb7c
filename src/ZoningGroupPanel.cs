/*
 * Group panel that only sets its service name to "Zoning".
 */
using ColossalFramework;
using ColossalFramework.Plugins;

public class ZoningGroupPanel : GeneratedGroupPanel
{
	public override string serviceName => "Zoning";
}
