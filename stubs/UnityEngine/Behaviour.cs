// Stand-in for the engine's Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		private bool m_enabled = true;

		internal bool m_awoken;

		internal bool m_live;

		internal bool m_started;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled != value)
				{
					m_enabled = value;
					EngineLoop.Refresh(this);
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_live; }
		}
	}
}
