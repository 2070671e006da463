/*
 * A reusable UI view for one scroll entry, sized and placed by the metadata it is bound to. UnPool
 * binds metadata and copies its size onto the RectTransform, while Pool and Destroy clear that
 * binding.
 */
using UnityEngine;

namespace BelmeZa
{
	public class VirtualScrollItem : UnityBehaviour, IVirtualScrollItem, IDestroyable
	{
		public bool m_IsDraggable;

		protected virtual RectTransform RectTransform
		{
			// The explicit cast throws InvalidCastException if this object's transform is not a
			// RectTransform.
			get { return (RectTransform) transform; }
		}

		/// <summary>
		/// Destroy runs before the base teardown, so MetaData is cleared first.
		/// </summary>
		protected void OnDestroy()
		{
			Destroy();
			base.OnDestroy();
		}

		public void Destroy()
		{
			MetaData = null;
		}

		public IVirtualScrollItemMetaData MetaData { get; private set; }

		public virtual Vector2 Size
		{
			get
			{
				var rect = RectTransform.rect;
				return new Vector2(rect.width, RectTransform.rect.height);
			}
		}

		public virtual void UpdatePosition(Vector2 aPosition)
		{
			// Position is local to the parent set through SetParent, and the Vector2 converts with
			// z set to 0.
			transform.localPosition = aPosition;
		}

		public virtual bool IsDraggable
		{
			get { return m_IsDraggable; }
		}

		public virtual void Pool()
		{
			MetaData = null;
		}

		public virtual void UnPool(IVirtualScrollItemMetaData aMetaData)
		{
			MetaData = aMetaData;
			RectTransform.sizeDelta = aMetaData.Size;
		}

		public virtual void SetParent(Transform aParent)
		{
			// Passing false keeps the local values, so the item lands in the parent's space
			// instead of keeping its world position.
			transform.SetParent(aParent, false);
		}
	}
}
