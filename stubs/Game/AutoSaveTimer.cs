// Stand-in for the loader's autosave timer: it is started and stopped, and the loader stand-in saves nothing.
using System.Diagnostics;

public class AutoSaveTimer
{
	private readonly Stopwatch m_stopwatch = new Stopwatch();

	public bool isRunning
	{
		get
		{
			return this.m_stopwatch.IsRunning;
		}
	}

	public void Start()
	{
		this.m_stopwatch.Restart();
	}

	public void Stop()
	{
		this.m_stopwatch.Stop();
	}
}
