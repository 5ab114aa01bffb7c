// Stand-in for the game's audio manager: there is no audio device, so sounds are accepted and not played.
using ColossalFramework;
using UnityEngine;

public class AudioManager : Singleton<AudioManager>
{
	/// <summary>
	/// Where the listener is, handed to the managers that emit sound.
	/// </summary>
	public class ListenerInfo
	{
		public Vector3 m_position;
	}

	/// <summary>
	/// A mixing group that sounds are played in.
	/// </summary>
	public class AudioGroup
	{
	}

	private AudioGroup m_defaultGroup = new AudioGroup();

	public AudioGroup DefaultGroup
	{
		get
		{
			return m_defaultGroup;
		}
	}

	public void PlaySound(AudioClip clip, float volume)
	{
	}
}
