// Stand-in for the engine's player loop: sends the script messages and steps coroutines, one frame per RunFrame call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		private static readonly List<Behaviour> s_behaviours = new List<Behaviour>();

		private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();

		private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		// One frame: Start (once, for behaviours that existed when the frame began), Update, LateUpdate, then one coroutine step, then time moves on.
		public static void RunFrame()
		{
			Behaviour[] behaviours = s_behaviours.ToArray();
			Coroutine[] coroutines = s_coroutines.ToArray();
			foreach (Behaviour behaviour in behaviours)
			{
				if (behaviour.m_live && !behaviour.m_started)
				{
					behaviour.m_started = true;
					IEnumerator routine = Send(behaviour, "Start") as IEnumerator;
					if (routine != null)
					{
						((MonoBehaviour)behaviour).StartCoroutine(routine);
					}
				}
			}
			foreach (Behaviour behaviour in behaviours)
			{
				if (behaviour.m_live && behaviour.m_started)
				{
					Send(behaviour, "Update");
				}
			}
			foreach (Behaviour behaviour in behaviours)
			{
				if (behaviour.m_live && behaviour.m_started)
				{
					Send(behaviour, "LateUpdate");
				}
			}
			// Coroutines step after LateUpdate here, unlike Unity, where a coroutine that yields
			// null resumes after Update and before LateUpdate; FixedUpdate is never sent.
			foreach (Coroutine coroutine in coroutines)
			{
				coroutine.Step();
			}
			s_coroutines.RemoveAll(c => c.isDone);
			s_behaviours.RemoveAll(b => b.m_isDestroyed);
			Time.Advance();
		}

		internal static IEnumerable<Behaviour> Behaviours
		{
			get { return s_behaviours; }
		}

		internal static void Register(Behaviour behaviour)
		{
			s_behaviours.Add(behaviour);
		}

		internal static void AddCoroutine(Coroutine coroutine)
		{
			s_coroutines.Add(coroutine);
		}

		internal static void StopCoroutines(Behaviour owner)
		{
			foreach (Coroutine coroutine in s_coroutines)
			{
				if ((object)coroutine.owner == owner)
				{
					coroutine.Stop();
				}
			}
		}

		// Awake the first time the object is active, then OnEnable/OnDisable whenever enabled-and-active changes.
		internal static void Refresh(Behaviour behaviour)
		{
			if (behaviour.m_isDestroyed)
			{
				return;
			}
			bool active = behaviour.gameObject.activeInHierarchy;
			if (active && !behaviour.m_awoken)
			{
				behaviour.m_awoken = true;
				Send(behaviour, "Awake");
				if (behaviour.m_isDestroyed)
				{
					return;
				}
			}
			if (!active)
			{
				StopCoroutines(behaviour);
			}
			bool live = active && behaviour.enabled;
			if (live != behaviour.m_live)
			{
				behaviour.m_live = live;
				Send(behaviour, live ? "OnEnable" : "OnDisable");
			}
		}

		internal static void RefreshHierarchy(GameObject gameObject)
		{
			foreach (Behaviour behaviour in gameObject.GetComponentsInChildren<Behaviour>(true))
			{
				Refresh(behaviour);
			}
		}

		internal static void Kill(Behaviour behaviour)
		{
			if (behaviour.m_live)
			{
				behaviour.m_live = false;
				Send(behaviour, "OnDisable");
			}
			if (behaviour.m_awoken)
			{
				Send(behaviour, "OnDestroy");
			}
			StopCoroutines(behaviour);
		}

		// Calls the most-derived parameterless method of that name, public or not; a virtual one dispatches once through the override.
		private static object Send(Behaviour behaviour, string message)
		{
			Type type = behaviour.GetType();
			Dictionary<string, MethodInfo> methods;
			if (!s_messages.TryGetValue(type, out methods))
			{
				methods = new Dictionary<string, MethodInfo>();
				s_messages[type] = methods;
			}
			MethodInfo method;
			if (!methods.TryGetValue(message, out method))
			{
				for (Type t = type; method == null && t != typeof(Behaviour); t = t.BaseType)
				{
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				methods[message] = method;
			}
			if (method == null)
			{
				return null;
			}
			try
			{
				return method.Invoke(behaviour, null);
			}
			catch (TargetInvocationException e)
			{
				// An exception from a message is rethrown with its own stack trace and ends the
				// frame, unlike Unity, which logs it and goes on with the other scripts.
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}
	}
}
