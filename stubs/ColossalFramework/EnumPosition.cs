// Stand-in for the framework's enum ordering: the EnumPosition attribute, PositionData<T> and Utils.GetOrderedEnumData.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ColossalFramework
{
	// Marks an enum member with its place in menus: an optional category, a name and a position.
	[AttributeUsage(AttributeTargets.Field)]
	public class EnumPositionAttribute : Attribute
	{
		public string category;

		public string name;

		public int position;

		public EnumPositionAttribute(string name, int position)
		{
			this.name = name;
			this.position = position;
		}

		public EnumPositionAttribute(string category, string name, int position)
		{
			this.category = category;
			this.name = name;
			this.position = position;
		}
	}

	public struct PositionData<T>
	{
		public T enumValue;

		public string enumName;

		public string enumCategory;

		public int index;
	}

	public static class Utils
	{
		// The members of T that carry an EnumPosition attribute, ordered by position (ties keep declaration order).
		public static PositionData<T>[] GetOrderedEnumData<T>()
		{
			return GetOrderedEnumData<T>(null);
		}

		// As above, only the members of the given category (all members when category is null).
		public static PositionData<T>[] GetOrderedEnumData<T>(string category)
		{
			List<PositionData<T>> list = new List<PositionData<T>>();
			foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				EnumPositionAttribute attribute = field.GetCustomAttribute<EnumPositionAttribute>();
				if (attribute != null && (category == null || attribute.category == category))
				{
					PositionData<T> data;
					data.enumValue = (T)field.GetValue(null);
					data.enumName = field.Name;
					data.enumCategory = attribute.category;
					data.index = attribute.position;
					list.Add(data);
				}
			}
			return list.OrderBy(data => data.index).ToArray();
		}
	}
}
