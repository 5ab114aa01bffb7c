/*
 * Fire department group panel for buildings that also accepts Disaster-service prefabs, with the
 * fire tab ranked before the disaster tab.
 */
using ColossalFramework;
using ColossalFramework.UI;

public class FireDepartmentGroupPanel : GeneratedGroupPanel
{
	public override ItemClass.Service service => ItemClass.Service.FireDepartment;

	protected override bool IsServiceValid(PrefabInfo info)
	{
		// A prefab passes when its service is FireDepartment or Disaster; every other service is
		// rejected.
		ItemClass.Service service = info.GetService();
		if (service != this.service)
		{
			return service == ItemClass.Service.Disaster;
		}
		return true;
	}

	public override GroupFilter groupFilter => GroupFilter.Building;

	protected override int GetCategoryOrder(string name)
	{
		if (name == "FireDepartmentFire")
		{
			return 0;
		}
		if (name == "FireDepartmentDisaster")
		{
			return 1;
		}
		return int.MaxValue;
	}
}
