using System;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// The object that holds the items and moves to scroll them.
    /// </summary>
    public interface IVirtualScrollListItemContainer
    {
        event Action StopMovingRequested;

        Vector3 LocalPosition { get; }

        void StopMoving();
    }
}
