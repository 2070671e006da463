/*
 * Low and high bound vectors, and a Clamp mapping a given position.
 */
using UnityEngine;

namespace BelmeZa
{
    public interface IClampBehaviour
    {
        Vector2 LowClampBounds { get; }

        Vector2 HighClampBounds { get; }

        Vector3 Clamp(Vector3 aPosition);
    }
}
