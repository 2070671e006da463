using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// Layout of one entry in the list (its size and position), kept whether or not an item
    /// currently shows it.
    /// </summary>
    public interface IVirtualScrollItemMetaData
    {
        IVirtualScrollEntry Entry { get; }

        IVirtualScrollItem Target { get; }

        int Index { get; }

        VirtualScrollListEnum.EScrollItemInfoState State { get; }

        Vector2 Size { get; }

        Vector2 Position { get; }

        object Data { get; }
    }
}
