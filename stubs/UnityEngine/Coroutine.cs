// Stand-in for the engine's coroutine types: Coroutine, YieldInstruction and WaitForSeconds.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	// Waits one frame, as every other yielded value does in this stand-in.
	public sealed class WaitForSeconds : YieldInstruction
	{
		public WaitForSeconds(float seconds)
		{
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		private readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();

		private Coroutine m_waitingFor;

		internal readonly MonoBehaviour owner;

		internal bool isDone;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			m_stack.Push(routine);
		}

		internal void Stop()
		{
			isDone = true;
			m_stack.Clear();
		}

		// Runs to the next yield: a nested IEnumerator runs through in place, a yielded Coroutine is waited for, anything else waits a frame.
		internal void Step()
		{
			if (!isDone && (owner.m_isDestroyed || !owner.gameObject.activeInHierarchy))
			{
				Stop();
			}
			while (!isDone)
			{
				if (m_waitingFor != null)
				{
					if (!m_waitingFor.isDone)
					{
						return;
					}
					m_waitingFor = null;
				}
				if (m_stack.Count == 0)
				{
					isDone = true;
					return;
				}
				IEnumerator top = m_stack.Peek();
				if (!top.MoveNext())
				{
					m_stack.Pop();
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null)
				{
					m_stack.Push(nested);
					continue;
				}
				m_waitingFor = current as Coroutine;
				if (m_waitingFor == null || !m_waitingFor.isDone)
				{
					return;
				}
			}
		}
	}
}
