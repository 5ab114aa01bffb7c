// Stand-in for the engine's AnimationCurve and Keyframe: a curve through keys, evaluated with Hermite tangents and clamped at the ends.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time;

		public float value;

		public float inTangent;

		public float outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f)
		{
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public sealed class AnimationCurve
	{
		private Keyframe[] m_keys;

		public AnimationCurve() : this(new Keyframe[0])
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get { return (Keyframe[])m_keys.Clone(); }
			set
			{
				m_keys = (Keyframe[])value.Clone();
				Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public float Evaluate(float time)
		{
			if (m_keys.Length == 0)
			{
				return 0f;
			}
			if (time <= m_keys[0].time)
			{
				return m_keys[0].value;
			}
			for (int i = 1; i < m_keys.Length; i++)
			{
				Keyframe k0 = m_keys[i - 1];
				Keyframe k1 = m_keys[i];
				if (time <= k1.time)
				{
					float dt = k1.time - k0.time;
					float s = dt > 0f ? (time - k0.time) / dt : 1f;
					float s2 = s * s;
					float s3 = s2 * s;
					// The stub has no wrap modes, so both ends always clamp, and an infinite
					// tangent is not treated as a step as Unity treats it.
					return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * k0.outTangent * dt + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * k1.inTangent * dt;
				}
			}
			return m_keys[m_keys.Length - 1].value;
		}
	}
}
