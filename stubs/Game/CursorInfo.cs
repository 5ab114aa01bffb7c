// Stand-in for the game's mouse cursor asset, which a tool shows while it is active; nothing is drawn.
public class CursorInfo
{
}
