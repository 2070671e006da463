/*
 * Turns pointer and drag input from VirtualScrollDragInput components into this behaviour's own
 * events. Init gets its collaborators from the config and hooks every input under the mask, and
 * RendererInstanciated hooks cells as they are created. Each input callback goes through a virtual
 * On* handler, which subclasses override, and then a Dispatch* helper that raises the matching
 * public event. OnDestroy undoes the subscriptions and clears the events and references. IsMoving
 * changes only through SetIsMoving_Internal.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

using BelmeZa.Extension.Dotnet;


namespace BelmeZa
{
	public abstract class AbstractDragBehaviour : AbstractScrolllistBehaviour, IDragBehaviour
	{
		#region Fields

		/// <summary>
		/// These collaborators are resolved by Init from the config, so they are null before Init
		/// runs.
		/// </summary>
		protected IVirtualScrollListController	m_ScrollList;
		protected IScrollBehaviour				m_ScrollBehaviour;
		protected IVirtualScrollListItemContainer	m_ItemContainer;
		protected IVirtualScrollerController	m_Scroller;
		protected IPositioningBehaviour			m_PositioningBehaviour;

		#endregion

		#region Events

		public event Action<PointerEventData>	DragBegin;
		public event Action<PointerEventData>	Drag;
		public event Action<PointerEventData>	DragEnd;

		public event Action<PointerEventData>	PointerDown;
		public event Action<PointerEventData>	PointerUp;

		public event Action<PointerEventData>	PointerEnter;
		public event Action<PointerEventData>	PointerExit;

		/// <summary>
		/// Raised by SetIsMoving_Internal only when IsMoving actually changes value.
		/// </summary>
		public event Action<bool>				IsMovingChanged;

		#endregion

		#region Properties

		public bool IsMoving { get; private set; }

		/// <summary>
		/// Set to true at the end of Init. The handlers in this class never read it, so each
		/// subclass decides what being disabled blocks.
		/// </summary>
		public virtual bool Enabled { get; set; }

		protected virtual bool IsDragging { get; set; }

		#endregion

		#region AbstractScrolllistBehaviour overrides

		public override void Init(IVirtualScrollListConfig aConfig)
		{
			base.Init (aConfig);

			m_ScrollList 			= m_Config.ScrollList<IVirtualScrollListController>();
			m_ScrollBehaviour		= m_Config.GetBehaviour<IScrollBehaviour>();
			m_ItemContainer 		= m_Config.ItemContainer<IVirtualScrollListItemContainer>();
			m_Scroller 				= m_Config.Scroller<IVirtualScrollerController>();
			m_PositioningBehaviour 	= m_Config.GetBehaviour<IPositioningBehaviour>();
		
			// Cells created after Init are hooked through this callback, while the loop below
			// covers inputs already under the mask.
			m_ScrollList.RendererInstanciated += RendererInstanciated;

			// Hook up all the additional VirtualScrollDragInputs we might have that aren't in the rendered cells.
			VirtualScrollDragInput[] inputs = m_Config.Mask.GetComponentsInChildren<VirtualScrollDragInput>();
			foreach(var input in inputs)
			{
				input.BeginDrag				+= OnDragBegin;
				input.Drag         			+= OnDrag;
				input.EndDrag				+= OnEndDrag;

				input.PointerDown			+= OnPointerDown;
				input.PointerUp				+= OnPointerUp;

				input.PointerEnter			+= OnPointerEnter;
				input.PointerExit			+= OnPointerExit;
			}

			// This runs last, so an overriding setter in a subclass can already use every
			// collaborator assigned above.
			Enabled = true;
		}

		protected void OnDestroy()
		{
			// m_ScrollList is null if Init never ran, so the unsubscribe is skipped in that case.
			if(m_ScrollList.IsNotNullExt())
			{
				m_ScrollList.RendererInstanciated -= RendererInstanciated;
			}

			DragBegin 			= null;
			Drag 				= null;
			DragEnd 			= null;

			PointerDown			= null;
			PointerUp			= null;

			PointerEnter		= null;
			PointerExit			= null;

			m_ScrollList 		= null;
			m_ScrollBehaviour	= null;
			m_ItemContainer 	= null;
			m_Scroller 			= null;
			IsMovingChanged		= null;

			// The mask's inputs are looked up again and unhooked; this is skipped when the config
			// or its mask is absent.
			if(m_Config.IsNotNullExt() && m_Config.Mask.IsNotNullExt())
			{
				VirtualScrollDragInput[] inputs = m_Config.Mask.GetComponentsInChildren<VirtualScrollDragInput>();
				foreach(var input in inputs)
				{
					input.BeginDrag			-= OnDragBegin;
					input.Drag         		-= OnDrag;
					input.EndDrag			-= OnEndDrag;

					input.PointerDown		-= OnPointerDown;
					input.PointerUp			-= OnPointerUp;

					input.PointerEnter		-= OnPointerEnter;
					input.PointerExit		-= OnPointerExit;
				}
			}

			base.OnDestroy();
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Draggable items get a VirtualScrollDragInput, which is added if missing, and it is
		/// subscribed to the handlers. A non-draggable item that already has an input is
		/// unsubscribed, so an object that was draggable stops feeding drag events. The item must
		/// carry an IVirtualScrollItem component, because IsDraggable is read without a null check.
		/// </summary>
		protected virtual void RendererInstanciated(GameObject aGameObject)
		{
			VirtualScrollDragInput input = aGameObject.GetComponent<VirtualScrollDragInput>();
			IVirtualScrollItem item 	 = aGameObject.GetComponent(typeof(IVirtualScrollItem)) as IVirtualScrollItem;

			if(item.IsDraggable)
			{
				if(input.IsNullExt())
				{
					input = aGameObject.AddComponent<VirtualScrollDragInput>();
				}

				input.BeginDrag				+= OnDragBegin;
				input.Drag         			+= OnDrag;
				input.EndDrag				+= OnEndDrag;

				input.PointerDown			+= OnPointerDown;
				input.PointerUp				+= OnPointerUp;

				input.PointerEnter			+= OnPointerEnter;
				input.PointerExit			+= OnPointerExit;
			}
			else if(input.IsNotNullExt())
			{
				input.BeginDrag			-= OnDragBegin;
				input.Drag         		-= OnDrag;
				input.EndDrag			-= OnEndDrag;

				input.PointerDown		-= OnPointerDown;
				input.PointerUp			-= OnPointerUp;

				input.PointerEnter		-= OnPointerEnter;
				input.PointerExit		-= OnPointerExit;
			}
		}

		protected virtual void OnDragBegin(PointerEventData aEventData)
		{
			DispatchDragBegins(aEventData);
		}

		protected virtual void OnDrag(PointerEventData aEventData)
		{
			DispatchDragEvent(aEventData);
		}

		protected virtual void OnEndDrag(PointerEventData aEventData)
		{
			DispatchDragEnd(aEventData);
		}

		protected virtual void OnPointerDown(PointerEventData aEventData)
		{
			// Any movement of the container is stopped before PointerDown is dispatched, so
			// touching the list halts its scrolling.
			m_ItemContainer.StopMoving();
			DispatchPointerDown(aEventData);
		}

		protected virtual void OnPointerUp(PointerEventData aEventData)
		{
			DispatchPointerUp(aEventData);
		}

		protected virtual void OnPointerEnter(PointerEventData aEventData)
		{
			DispatchPointerEnter(aEventData);
		}

		protected virtual void OnPointerExit(PointerEventData aEventData)
		{
			DispatchPointerExit(aEventData);
		}

		/// <summary>
		/// Each Dispatch helper raises its event only when it has subscribers, so calling one with
		/// no listeners does nothing.
		/// </summary>
		protected void DispatchDragBegins(PointerEventData aEventData)
		{
			if(DragBegin.IsNotNullExt())
			{
				DragBegin(aEventData);
			}
		}

		protected void DispatchDragEvent(PointerEventData aEventData)
		{
			if(Drag.IsNotNullExt())
			{
				Drag(aEventData);
			}
		}

		protected void DispatchDragEnd(PointerEventData aEventData)
		{
			if(DragEnd.IsNotNullExt())
			{
				DragEnd(aEventData);
			}
		}

		protected void DispatchPointerUp(PointerEventData aEventData)
		{
			if(PointerUp.IsNotNullExt())
			{
				PointerUp(aEventData);
			}
		}

		protected void DispatchPointerDown(PointerEventData aEventData)
		{
			if(PointerDown.IsNotNullExt())
			{
				PointerDown(aEventData);
			}
		}

		protected void DispatchPointerEnter(PointerEventData aEventData)
		{
			if(PointerEnter.IsNotNullExt())
			{
				PointerEnter(aEventData);
			}
		}

		protected void DispatchPointerExit(PointerEventData aEventData)
		{
			if(PointerExit.IsNotNullExt())
			{
				PointerExit(aEventData);
			}
		}

		/// <summary>
		/// A call with the current value returns early. For example, true while IsMoving is already
		/// true raises nothing.
		/// </summary>
		protected void SetIsMoving_Internal(bool aValue)
		{
			if(IsMoving == aValue)
			{
				return;
			}

			IsMoving = aValue;

			if(IsMovingChanged.IsNotNullExt())
			{
				IsMovingChanged(IsMoving);
			}
		}

		#endregion
	}
}
