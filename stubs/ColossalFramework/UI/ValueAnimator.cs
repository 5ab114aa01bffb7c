// Stand-in for the UI toolkit's ValueAnimator and AnimatedFloat: an animation runs to its end value at once.
using System;

namespace ColossalFramework.UI
{
	public class AnimatedFloat
	{
		public AnimatedFloat(float startValue, float endValue, float time)
		{
			this.startValue = startValue;
			this.endValue = endValue;
			this.time = time;
		}

		public float startValue { get; private set; }

		public float endValue { get; private set; }

		public float time { get; private set; }
	}

	public static class ValueAnimator
	{
		// Nothing is drawn, so no frame would show the steps: the setter gets the end value, then the animation completes.
		public static void Animate(string key, Action<float> setter, AnimatedFloat value, Action completion = null)
		{
			setter(value.endValue);
			completion?.Invoke();
		}
	}
}
