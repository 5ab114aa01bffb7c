// Stand-in for the loader's autosave timer: it is started (with the saved interval) and stopped, and the loader stand-in saves nothing.
using ColossalFramework;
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

	/// <summary>
	/// The minutes between two autosaves: the saved interval when the timer was last started.
	/// </summary>
	public int interval { get; private set; }

	public void Start()
	{
		this.interval = new SavedInt(Settings.autoSaveInterval, Settings.gameSettingsFile, DefaultSettings.autoSaveInterval);
		this.m_stopwatch.Restart();
	}

	public void Stop()
	{
		this.m_stopwatch.Stop();
	}
}
