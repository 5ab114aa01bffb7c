// Stand-in for the game's public transport lines: a new map has no lines, so no line has a name.
using ColossalFramework;

public class TransportManager : Singleton<TransportManager>
{
	public string GetLineName(ushort lineID)
	{
		return string.Empty;
	}
}
