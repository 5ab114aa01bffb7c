// Stand-in for the framework's PlatformService: the store and sign-in client. Nobody is signed in and its overlay is off
// unless a test's own code turns it on; overlay requests are only logged; achievements are recorded in memory.
using System;
using System.Collections.Generic;

namespace ColossalFramework.PlatformServices
{
	public enum APIBackend
	{
		None
	}

	[Flags]
	public enum OverlayToStoreFlag
	{
		None = 0
	}

	public class Achievement
	{
		public readonly string name;

		public bool achieved { get; private set; }

		public Achievement(string name)
		{
			this.name = name;
		}

		public void Unlock()
		{
			achieved = true;
		}
	}

	public class Achievements
	{
		private readonly Dictionary<string, Achievement> m_achievements = new Dictionary<string, Achievement>();

		public Achievement this[string name]
		{
			get
			{
				lock (m_achievements)
				{
					Achievement achievement;
					if (!m_achievements.TryGetValue(name, out achievement))
					{
						achievement = new Achievement(name);
						m_achievements[name] = achievement;
					}
					return achievement;
				}
			}
		}
	}

	public static class PlatformService
	{
		public static readonly Achievements achievements = new Achievements();

		// Off: no client runs here. Only a test may switch it on.
		public static bool overlayEnabled;

		public static APIBackend apiBackend
		{
			get { return APIBackend.None; }
		}

		public static bool IsOverlayEnabled()
		{
			return overlayEnabled;
		}

		public static void ActivateGameOverlayToWebPage(string url)
		{
			Console.WriteLine("[PlatformService] overlay to web page " + url);
		}

		public static void ActivateGameOverlayToStore(uint appID, OverlayToStoreFlag flag)
		{
			Console.WriteLine("[PlatformService] overlay to store " + appID + " (" + flag + ")");
		}
	}
}
