// Stand-in for the framework's ThreadProfiler: measures the time spent in the steps of a thread (here: the simulation steps of a manager).
using System.Diagnostics;

// Global namespace: ISimulationManager.cs reaches it with no framework using.
public class ThreadProfiler
{
	private readonly Stopwatch m_watch = new Stopwatch();

	public int m_stepCount;

	public void BeginStep()
	{
		m_watch.Start();
	}

	public void EndStep()
	{
		m_watch.Stop();
		m_stepCount++;
	}
}
