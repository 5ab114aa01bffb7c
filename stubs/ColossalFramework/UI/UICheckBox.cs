// Stand-in for the UI toolkit's UICheckBox: a checked state that a click toggles.
namespace ColossalFramework.UI
{
	public class UICheckBox : UIComponent
	{
		private bool m_IsChecked;

		public event PropertyChangedEventHandler<bool> eventCheckChanged;

		public bool isChecked
		{
			get { return m_IsChecked; }
			set
			{
				if (m_IsChecked != value)
				{
					m_IsChecked = value;
					eventCheckChanged?.Invoke(this, value);
				}
			}
		}

		public override void OnClick(UIMouseEventParameter p)
		{
			isChecked = !m_IsChecked;
			base.OnClick(p);
		}
	}
}
