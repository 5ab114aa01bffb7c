// Stand-in for the game's loading profiler: a developer timing tool; it measures nothing.
using ColossalFramework.IO;

public class LoadingProfiler
{
	public void BeginLoading(string name)
	{
	}

	public void EndLoading()
	{
	}

	public void BeginSerialize(DataSerializer s, string name)
	{
	}

	public void EndSerialize(DataSerializer s, string name)
	{
	}

	public void BeginDeserialize(DataSerializer s, string name)
	{
	}

	public void EndDeserialize(DataSerializer s, string name)
	{
	}

	public void BeginAfterDeserialize(DataSerializer s, string name)
	{
	}

	public void EndAfterDeserialize(DataSerializer s, string name)
	{
	}
}
