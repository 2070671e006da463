using UnityEngine;

namespace BelmeZa
{
    public interface IPositioningBehaviour
    {
        /// <summary>
        /// The position of the item nearest to the given container position.
        /// </summary>
        Vector2 ItemPositionCloserTo(Vector2 aPosition);
    }
}
