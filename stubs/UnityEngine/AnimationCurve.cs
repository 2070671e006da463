// Stand-in for Unity's UnityEngine.AnimationCurve (engine not rebuilt): keys evaluated with Hermite interpolation, clamped at the ends.
using System;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		/// <summary>
		/// A field here, so editing an element changes the curve; Unity's keys property returns a
		/// copy.
		/// </summary>
		public Keyframe[] keys;

		public float Evaluate(float aTime)
		{
			if (keys == null || keys.Length == 0)
			{
				return 0f;
			}
			if (aTime <= keys[0].time)
			{
				return keys[0].value;
			}
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe from = keys[i - 1];
				Keyframe to = keys[i];
				if (aTime > to.time)
				{
					continue;
				}
				float span = to.time - from.time;
				if (span <= 0f)
				{
					return to.value;
				}
				float t = (aTime - from.time) / span;
				float t2 = t * t;
				float t3 = t2 * t;
				return (2f * t3 - 3f * t2 + 1f) * from.value + (t3 - 2f * t2 + t) * span * from.outTangent
					+ (-2f * t3 + 3f * t2) * to.value + (t3 - t2) * span * to.inTangent;
			}
			return keys[keys.Length - 1].value;
		}
	}
}
