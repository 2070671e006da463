using UnityEngine;

namespace BelmeZa
{
    public interface IVirtualScrollerController
    {
        /// <summary>
        /// Per axis factor on pointer movement; 0 locks the axis.
        /// </summary>
        Vector2 ScrollSpeedScaler { get; }
    }
}
