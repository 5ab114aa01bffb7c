// Stand-in for the game's chirper message prefab: a message id only.
public class MessageInfo
{
	public string m_messageID;
}
