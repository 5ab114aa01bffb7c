// Stand-in for the framework's Singleton<T> (one manager component per type) and SingletonLite<T> (one plain object per type).
using UnityEngine;

namespace ColossalFramework
{
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T sInstance;

		// The first component of T that is constructed becomes the instance, wherever it is added, so a call
		// to instance from T's own Awake finds it rather than creating a second one.
		protected Singleton()
		{
			if (sInstance == null)
			{
				sInstance = this as T;
			}
		}

		// Created on first use as the scene would: a GameObject named after T with T added (which runs Awake).
		public static T instance
		{
			get
			{
				if (sInstance == null)
				{
					new GameObject(typeof(T).Name).AddComponent<T>();
				}
				return sInstance;
			}
		}

		public static bool exists
		{
			get { return sInstance != null; }
		}
	}

	public class SingletonLite<T> where T : class, new()
	{
		private static T sInstance;

		public static T instance
		{
			get
			{
				if (sInstance == null)
				{
					sInstance = new T();
				}
				return sInstance;
			}
		}

		public static bool exists
		{
			get { return sInstance != null; }
		}
	}
}
