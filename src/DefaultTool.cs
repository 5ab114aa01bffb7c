/// <summary>
/// The tool that is on when no other is picked: the mouse only points at things.
/// </summary>
public class DefaultTool : ToolBase
{
}
