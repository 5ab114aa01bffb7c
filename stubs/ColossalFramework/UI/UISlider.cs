// Stand-in for the UI toolkit's UISlider: a value kept within its minimum and maximum.
using UnityEngine;

namespace ColossalFramework.UI
{
	public class UISlider : UIComponent
	{
		private float m_RawValue;

		private float m_MinValue;

		private float m_MaxValue = 100f;

		public event PropertyChangedEventHandler<float> eventValueChanged;

		public float value
		{
			get { return m_RawValue; }
			set
			{
				float clamped = Mathf.Max(m_MinValue, Mathf.Min(value, m_MaxValue));
				if (clamped != m_RawValue)
				{
					m_RawValue = clamped;
					eventValueChanged?.Invoke(this, clamped);
				}
			}
		}

		// A new range clamps the current value into it.
		public float minValue
		{
			get { return m_MinValue; }
			set
			{
				m_MinValue = value;
				this.value = m_RawValue;
			}
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set
			{
				m_MaxValue = value;
				this.value = m_RawValue;
			}
		}
	}
}
