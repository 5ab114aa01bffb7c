/*
 * Healthcare group panel for building prefabs, ranking the default tab 0, the modder pack tab 1
 * and other names last.
 */
using ColossalFramework;
using ColossalFramework.UI;

public class HealthcareGroupPanel : GeneratedGroupPanel
{
	public override ItemClass.Service service => ItemClass.Service.HealthCare;

	public override GroupFilter groupFilter => GroupFilter.Building;

	protected override int GetCategoryOrder(string name)
	{
		if (name == "HealthcareDefault")
		{
			return 0;
		}
		if (name == "MonumentModderPack")
		{
			return 1;
		}
		return int.MaxValue;
	}
}
