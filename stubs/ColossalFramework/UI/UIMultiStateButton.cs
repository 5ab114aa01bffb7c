// Stand-in for the UI toolkit's UIMultiStateButton: a button that steps through its states on each click.
namespace ColossalFramework.UI
{
	public class UIMultiStateButton : UIComponent
	{
		private int m_ActiveStateIndex;

		public event PropertyChangedEventHandler<int> eventActiveStateIndexChanged;

		// How many states the button has (its sprite sets in the layout).
		public int stateCount { get; set; } = 2;

		public int activeStateIndex
		{
			get { return m_ActiveStateIndex; }
			set
			{
				if (m_ActiveStateIndex != value)
				{
					m_ActiveStateIndex = value;
					eventActiveStateIndexChanged?.Invoke(this, value);
				}
			}
		}

		public override void OnClick(UIMouseEventParameter p)
		{
			if (stateCount > 0)
			{
				activeStateIndex = (m_ActiveStateIndex + 1) % stateCount;
			}
			base.OnClick(p);
		}
	}
}
