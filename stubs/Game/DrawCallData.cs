// Stand-in for the game's draw call counters: each manager counts the draw calls it would make.
public class DrawCallData
{
	public int m_defaultCalls;

	public int m_overlayCalls;
}
