// Stand-in for Unity's UnityEngine.Keyframe (engine not rebuilt): one key of an AnimationCurve.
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

		public Keyframe(float aTime, float aValue, float aInTangent, float aOutTangent)
		{
			time = aTime;
			value = aValue;
			inTangent = aInTangent;
			outTangent = aOutTangent;
		}
	}
}
