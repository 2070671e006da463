using UnityEngine;

namespace BelmeZa
{
    public interface IScrollBehaviour
    {
        void ScrollTo(Vector3 aPosition);

        /// <summary>
        /// While dragging, the position may go a little out of bounds.
        /// </summary>
        void ScrollTo(bool aIsDragging, Vector3 aPosition);
    }
}
