// Stand-in for the engine's Debug log: errors go to stderr.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void LogError(object message)
		{
			Console.Error.WriteLine("Error: " + message);
		}
	}
}
