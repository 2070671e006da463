using System;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// A position that glides from a start to a target and slows down evenly on the way, as a
    /// throw decelerating to rest. The target is where the velocity would carry the start under the
    /// deceleration, then passed through the clamp.
    /// </summary>
    public class DampVector2
    {
        private const float MIN_DURATION = 0.25f;
        private const float EPSILON = 0.01f;

        private readonly Vector2 m_Start;
        private readonly Vector2 m_Target;
        private readonly float m_StartTime;
        private readonly float m_Duration;

        private DampVector2(Vector2 aStart, Vector2 aTarget, float aStartTime, float aDuration)
        {
            m_Start = aStart;
            m_Target = aTarget;
            m_StartTime = aStartTime;
            m_Duration = aDuration;
        }

        /// <summary>
        /// Null when the start is already at its target, so nothing needs to move. For example a
        /// velocity of 100 with deceleration 500 travels 10 in 0.2 seconds.
        /// </summary>
        public static DampVector2 Start(Vector2 aVelocity, Vector2 aDeceleration, float aTime, Vector3 aStartPosition, Func<Vector2, Vector2> aClamp)
        {
            Vector2 xStart = aStartPosition;
            Vector2 xTarget = xStart;
            float xDuration = 0f;
            for (int i = 0; i < 2; i++)
            {
                if (aDeceleration[i] > 0f)
                {
                    xTarget[i] += aVelocity[i] * Mathf.Abs(aVelocity[i]) / (2f * aDeceleration[i]);
                    xDuration = Mathf.Max(xDuration, Mathf.Abs(aVelocity[i]) / aDeceleration[i]);
                }
            }
            if (aClamp != null)
            {
                xTarget = aClamp(xTarget);
            }
            if ((xTarget - xStart).magnitude < EPSILON)
            {
                return null;
            }
            return new DampVector2(xStart, xTarget, aTime, Mathf.Max(xDuration, MIN_DURATION));
        }

        /// <summary>
        /// Gives the position at aTime; returns true once the target is reached.
        /// </summary>
        public bool Update(float aTime, out Vector2 aValue)
        {
            float xProgress = Mathf.Clamp01((aTime - m_StartTime) / m_Duration);
            float xEased = 1f - (1f - xProgress) * (1f - xProgress);
            aValue = m_Start + (m_Target - m_Start) * xEased;
            return xProgress >= 1f;
        }
    }
}
