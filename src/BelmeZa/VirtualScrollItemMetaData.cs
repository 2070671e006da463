/*
 * Holds the layout state of one scroll entry: a Rect whose position is the item's centre and whose
 * size is its extent, plus an index, a state and the view currently bound to it. Setting a
 * position pushes it to the bound view, and binding a view calls UnPool with this metadata.
 * SizeChanged, StateChanged and OnTargetSet let the owning list react to size, state and binding
 * changes.
 */
using System;
using BelmeZa.Extension.Dotnet;
using UnityEngine;

namespace BelmeZa
{
	public class VirtualScrollItemMetaData : IVirtualScrollItemMetaData, IDestroyable
	{
		private Rect m_Bounds;

		public event Action<int> SizeChanged;
		public event Action<IVirtualScrollItemMetaData> StateChanged;
		public event Action<IVirtualScrollItemMetaData> OnTargetSet;

		public virtual IVirtualScrollItem Target { get; private set; }
		public virtual IVirtualScrollEntry Entry { get; set; }

		public void ChangeState(VirtualScrollListEnum.EScrollItemInfoState aState)
		{
			// A repeated call with the current state returns early, so StateChanged fires only on
			// an actual change.
			if (State == aState) return;
        
			State = aState;
			StateChanged.SafeInvokeExt(this);
		}

		public virtual Rect Bounds
		{
			get { return m_Bounds; }
		}

		public virtual int Index { get; set; }

		public virtual VirtualScrollListEnum.EScrollItemInfoState State { get; private set; }

		/// <summary>
		/// Unlike the two-argument Init, this overload also sets the size and raises SizeChanged
		/// with the new index. Both overloads reset the position to the origin.
		/// </summary>
		public virtual void Init(Vector2 aSize, IVirtualScrollEntry aEntry, int aIndex)
		{
			Entry = aEntry;
			m_Bounds = new Rect();
			Index = aIndex;
			UpdateSize(aSize);
		}

		/// <summary>
		/// Also destroys the bound view; with Entry cleared, reading Data afterwards throws
		/// NullReferenceException.
		/// </summary>
		public void Destroy()
		{
			OnTargetSet = null;
			SizeChanged = null;
        
			if (Target.IsNotNullExt()) Target.Destroy();
			Target = null;
			Entry = null;
		}

		public virtual void Init(IVirtualScrollEntry aEntry, int aIndex)
		{
			Entry = aEntry;
			m_Bounds = new Rect();
			Index = aIndex;
		}

		public virtual void SetTarget(IVirtualScrollItem aTarget)
		{
			// Target is assigned before the null check, so passing null unbinds the current view
			// without raising OnTargetSet.
			Target = aTarget;

			if (Target.IsNullExt()) return;

			// The position is not pushed here; the view only moves on the next SetPosition, SetX
			// or SetY.
			Target.UnPool(this);
			OnTargetSet.SafeInvokeExt(this);
		}

		public virtual void SetX(float aX)
		{
			SetPosition(aX, Bounds.position.y);
		}

		public virtual void SetY(float aY)
		{
			SetPosition(Bounds.position.x, aY);
		}

		public virtual void SetPosition(float aX, float aY)
		{
			m_Bounds.position = new Vector2(aX, aY);

			// While no view is bound, only the stored bounds change.
			if (Target.IsNotNullExt())
				Target.UpdatePosition(Bounds.position);
		}

		public virtual void UpdateSize(Vector2 aSize)
		{
			m_Bounds.size = aSize;

			SizeChanged.SafeInvokeExt(Index);
		}

		public virtual Vector2 Size
		{
			get { return Bounds.size; }
		}

		public virtual Vector2 Position
		{
			get { return Bounds.position; }
		}

		public virtual float Width
		{
			get { return Size.x; }
		}

		public virtual float HalfWidth
		{
			get { return Width * 0.5f; }
		}

		public virtual float Height
		{
			get { return Size.y; }
		}

		public virtual float HalfHeight
		{
			get { return Height * 0.5f; }
		}

		/// <summary>
		/// Edges treat the position as the centre: with x 100 and width 40, Left is 80 and Right
		/// 120.
		/// </summary>
		public virtual float Left
		{
			get { return Bounds.position.x - HalfWidth; }
		}

		public virtual float Right
		{
			get { return Bounds.position.x + HalfWidth; }
		}

		/// <summary>
		/// Top adds half the height, so y grows upward: y 50 and height 20 give Top 60 and Bottom
		/// 40.
		/// </summary>
		public virtual float Top
		{
			get { return Bounds.position.y + HalfHeight; }
		}

		public virtual float Bottom
		{
			get { return Bounds.position.y - HalfHeight; }
		}

		public virtual object Data
		{
			get { return Entry.Data; }
		}
	}
}
