using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// What a list's behaviours are set up from: the list parts, each asked for as the interface
    /// the behaviour uses, the mask over the items, and the drag-to-scroll factor.
    /// </summary>
    public interface IVirtualScrollListConfig
    {
        RectTransform Mask { get; }

        Vector2 ScrollMultiplier { get; }

        T ScrollList<T>() where T : class;

        T ItemContainer<T>() where T : class;

        T Scroller<T>() where T : class;

        T GetBehaviour<T>() where T : class;
    }
}
