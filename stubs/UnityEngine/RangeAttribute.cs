// Stand-in for Unity's UnityEngine.RangeAttribute (engine not rebuilt): inspector slider limits of a number field.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class RangeAttribute : PropertyAttribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float aMin, float aMax)
		{
			min = aMin;
			max = aMax;
		}
	}
}
