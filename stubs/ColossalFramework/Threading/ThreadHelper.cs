// Stand-in for the framework's ThreadHelper and Dispatcher: work handed to the main thread, run at once in this single-threaded stand-in.
using System;

namespace ColossalFramework.Threading
{
	public class Dispatcher
	{
		public void Dispatch(Action action)
		{
			action();
		}
	}

	public static class ThreadHelper
	{
		public static readonly Dispatcher dispatcher = new Dispatcher();
	}
}
