using UnityEngine;

namespace BelmeZa
{
    public static class NumberExtension
    {
        /// <summary>
        /// True when the two values differ by aTolerance at most; a tolerance of 0 asks for equality.
        /// </summary>
        public static bool ApproximatesTo(this float aValue, float aOther, float aTolerance)
        {
            return Mathf.Abs(aValue - aOther) <= aTolerance;
        }

        /// <summary>
        /// True when aMin &lt;= aValue &lt;= aMax, both bounds included.
        /// </summary>
        public static bool IsBetweenInclusive(this int aValue, int aMin, int aMax)
        {
            return aMin <= aValue && aValue <= aMax;
        }
    }
}
