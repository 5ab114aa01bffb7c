// Stand-in for the framework's inspector attributes: BitMask (a flags field edited as a mask) and CustomizableProperty (a field shown in the asset editor).
using System;

namespace ColossalFramework
{
	[AttributeUsage(AttributeTargets.Field)]
	public class BitMaskAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class CustomizablePropertyAttribute : Attribute
	{
		public string name;

		public string group;

		public CustomizablePropertyAttribute(string name, string group)
		{
			this.name = name;
			this.group = group;
		}
	}
}
