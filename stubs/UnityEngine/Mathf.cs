// Stand-in for Unity's UnityEngine.Mathf (engine not rebuilt): float math helpers.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Float and int math helpers; Round and RoundToInt use Math.Round, so halves go to the even
	/// neighbour (2.5 gives 2, 3.5 gives 4), as in Unity.
	/// </summary>
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public static readonly float Epsilon = float.Epsilon;

		public static float Abs(float aValue) { return Math.Abs(aValue); }
		public static int Abs(int aValue) { return Math.Abs(aValue); }
		public static float Min(float aLeft, float aRight) { return aLeft < aRight ? aLeft : aRight; }
		public static int Min(int aLeft, int aRight) { return aLeft < aRight ? aLeft : aRight; }
		public static float Max(float aLeft, float aRight) { return aLeft > aRight ? aLeft : aRight; }
		public static int Max(int aLeft, int aRight) { return aLeft > aRight ? aLeft : aRight; }
		public static float Pow(float aValue, float aPower) { return (float)Math.Pow(aValue, aPower); }
		public static float Sign(float aValue) { return aValue >= 0f ? 1f : -1f; }
		public static float Round(float aValue) { return (float)Math.Round(aValue); }
		public static int FloorToInt(float aValue) { return (int)Math.Floor(aValue); }
		public static int RoundToInt(float aValue) { return (int)Math.Round(aValue); }

		public static float Clamp(float aValue, float aMin, float aMax)
		{
			return aValue < aMin ? aMin : (aValue > aMax ? aMax : aValue);
		}

		public static int Clamp(int aValue, int aMin, int aMax)
		{
			return aValue < aMin ? aMin : (aValue > aMax ? aMax : aValue);
		}

		public static float Clamp01(float aValue)
		{
			return Clamp(aValue, 0f, 1f);
		}

		public static float Lerp(float aFrom, float aTo, float aT)
		{
			return aFrom + (aTo - aFrom) * Clamp01(aT);
		}
	}
}
