// Stand-in for the game's chirper (citizens' messages): it keeps the messages asked for; nobody is there to send them.
using System.Collections.Generic;
using ColossalFramework;

public class MessageManager : Singleton<MessageManager>
{
	public List<string> m_messages = new List<string>();

	public uint GetRandomResidentID()
	{
		return 0u;
	}

	public void TryCreateMessage(string messageID, string keyID, uint senderID)
	{
		this.m_messages.Add(keyID == null ? messageID : messageID + ":" + keyID);
	}

	public void TryCreateParkMessage(string messageID, string keyID, byte parkID)
	{
		this.TryCreateMessage(messageID, keyID, 0u);
	}
}
