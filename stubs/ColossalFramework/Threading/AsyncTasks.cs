// Stand-in for the framework's queued simulation work: AsyncAction (an Action), AsyncTask (an IEnumerator) and AsyncTask<T> (an IEnumerator<T> whose last value is the result).
using System;
using System.Collections;
using System.Collections.Generic;

namespace ColossalFramework.Threading
{
	// The queue owner (the simulation) calls Execute once for each task; Execute runs the work to its end and
	// does nothing on a task already executed. An exception fails the task and is logged, as a worker thread would.
	public abstract class AsyncTaskBase
	{
		public bool isExecuted { get; private set; }

		public bool completed { get; private set; }

		public bool failed { get; private set; }

		public void Execute()
		{
			if (isExecuted)
			{
				return;
			}
			isExecuted = true;
			try
			{
				Run();
				completed = true;
			}
			catch (Exception e)
			{
				failed = true;
				UnityEngine.Debug.LogError("Simulation task failed: " + e);
			}
		}

		protected abstract void Run();

		// For a coroutine: `yield return task.WaitTaskCompleted(this)`. Nothing else runs beside the caller in this
		// single-threaded stand-in, so a task that is still pending is executed here, ahead of its queue.
		public IEnumerator WaitTaskCompleted(object owner)
		{
			Execute();
			yield break;
		}
	}

	public class AsyncAction : AsyncTaskBase
	{
		private readonly Action m_action;

		public AsyncAction(Action action)
		{
			m_action = action;
		}

		protected override void Run()
		{
			m_action();
		}
	}

	public class AsyncTask : AsyncTaskBase
	{
		private readonly IEnumerator m_task;

		public AsyncTask(IEnumerator task)
		{
			m_task = task;
		}

		protected override void Run()
		{
			while (m_task.MoveNext())
			{
			}
		}
	}

	public class AsyncTask<T> : AsyncTaskBase
	{
		private readonly IEnumerator<T> m_task;

		public T result { get; private set; }

		public AsyncTask(IEnumerator<T> task)
		{
			m_task = task;
		}

		protected override void Run()
		{
			while (m_task.MoveNext())
			{
				result = m_task.Current;
			}
		}
	}
}
