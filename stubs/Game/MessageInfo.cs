// Stand-in for the game's chirper message prefab: the chirper stand-in sends no prefab messages.
public class MessageInfo
{
}
