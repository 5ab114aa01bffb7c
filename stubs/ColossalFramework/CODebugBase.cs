// Stand-in for the framework's CODebugBase<T>: channel-tagged log messages, written to the console.
using System;

namespace ColossalFramework
{
	public class CODebugBase<T>
	{
		public static void Log(T channel, string message)
		{
			Write("Log", channel, message, null);
		}

		public static void Warn(T channel, string message)
		{
			Write("Warning", channel, message, null);
		}

		public static void Warn(T channel, string message, UnityEngine.Object context)
		{
			Write("Warning", channel, message, context);
		}

		public static void Error(T channel, string message)
		{
			Write("Error", channel, message, null);
		}

		public static void Error(T channel, string message, UnityEngine.Object context)
		{
			Write("Error", channel, message, context);
		}

		private static void Write(string level, T channel, string message, UnityEngine.Object context)
		{
			Console.Error.WriteLine("[" + level + "][" + channel + "] " + message + ((object)context != null ? " (" + context + ")" : string.Empty));
		}
	}
}
