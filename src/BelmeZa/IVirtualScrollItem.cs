using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// A rendered item of a virtual scroll list. Items are pooled and given the metadata of the
    /// entry they show when reused.
    /// </summary>
    public interface IVirtualScrollItem : IDestroyable
    {
        IVirtualScrollItemMetaData MetaData { get; }

        Vector2 Size { get; }

        bool IsDraggable { get; }

        void UpdatePosition(Vector2 aPosition);

        void Pool();

        void UnPool(IVirtualScrollItemMetaData aMetaData);

        void SetParent(Transform aParent);
    }
}
