/*
 * Drag begin and end events, a moving flag with its change event, and an on/off switch.
 */
using System;
using UnityEngine.EventSystems;

namespace BelmeZa
{
    public interface IDragBehaviour
    {
        event Action<PointerEventData> DragBegin;
        event Action<PointerEventData> DragEnd;
        event Action<bool> IsMovingChanged;

        bool Enabled { get; set; }

        bool IsMoving { get; }
    }
}
