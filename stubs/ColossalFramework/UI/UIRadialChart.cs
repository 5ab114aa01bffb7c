// Stand-in for the UI toolkit's UIRadialChart: slices with colours, each spanning its share of the values.
using System.Collections.Generic;
using UnityEngine;

namespace ColossalFramework.UI
{
	public class UIRadialChart : UIComponent
	{
		public class SliceSettings
		{
			public Color32 innerColor = new Color32(255, 255, 255, 255);

			public Color32 outterColor = new Color32(255, 255, 255, 255);

			public float startValue;

			public float endValue;
		}

		private readonly List<SliceSettings> m_Slices = new List<SliceSettings>();

		// The layout's slices are not written: a slice asked for is made and kept.
		public SliceSettings GetSlice(int index)
		{
			while (m_Slices.Count <= index)
			{
				m_Slices.Add(new SliceSettings());
			}
			return m_Slices[index];
		}

		// Slice i spans from the sum of the values before it to that sum plus its own value.
		public void SetValues(params float[] values)
		{
			float sum = 0f;
			for (int i = 0; i < values.Length; i++)
			{
				SliceSettings slice = GetSlice(i);
				slice.startValue = sum;
				sum += values[i];
				slice.endValue = sum;
			}
		}
	}
}
