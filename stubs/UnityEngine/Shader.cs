// Stand-in for the engine's Shader: a named program (none is compiled); property names map to stable ids.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();

		private static readonly List<string> s_names = new List<string>();

		public int renderQueue { get; set; } = 2000;

		public static int PropertyToID(string name)
		{
			int id;
			if (!s_ids.TryGetValue(name, out id))
			{
				id = s_names.Count + 1;
				s_ids.Add(name, id);
				s_names.Add(name);
			}
			return id;
		}
	}
}
