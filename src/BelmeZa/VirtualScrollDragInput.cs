/*
 * Relays Unity EventSystem drag and pointer callbacks as C# events, so other code can react to
 * input on this object without implementing the handler interfaces itself. Each handler passes its
 * PointerEventData unchanged to the matching event through SafeInvokeExt.
 */
using System;
using BelmeZa.Extension.Dotnet;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BelmeZa
{
	public class VirtualScrollDragInput : UnityBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public event Action<PointerEventData> BeginDrag;
		public event Action<PointerEventData> Drag;
		public event Action<PointerEventData> EndDrag;
		
		public event Action<PointerEventData> PointerDown;
		public event Action<PointerEventData> PointerUp;
		public event Action<PointerEventData> PointerEnter;
		public event Action<PointerEventData> PointerExit;

		/// <summary>
		/// Drops every subscriber before the base teardown, so this destroyed component no longer
		/// holds references to handlers owned by other objects.
		/// </summary>
		protected void OnDestroy()
		{
			BeginDrag = null;
			Drag = null;
			EndDrag = null;
			
			PointerDown = null;
			PointerUp = null;
			PointerEnter = null;
			PointerExit = null;
			
			base.OnDestroy();
		}

		/// <summary>
		/// The three drag handlers are virtual, so a subclass can change drag behaviour; the four
		/// pointer handlers are not.
		/// </summary>
		public virtual void OnBeginDrag(PointerEventData aEventData)
		{
			BeginDrag.SafeInvokeExt(aEventData);
		}

		public virtual void OnDrag(PointerEventData aEventData)
		{
			Drag.SafeInvokeExt(aEventData);
		}

		public virtual void OnEndDrag(PointerEventData aEventData)
		{
			EndDrag.SafeInvokeExt(aEventData);
		}

		public void OnPointerDown(PointerEventData aEventData)
		{
			PointerDown.SafeInvokeExt(aEventData);
		}

		public void OnPointerUp(PointerEventData aEventData)
		{
			PointerUp.SafeInvokeExt(aEventData);
		}

		public void OnPointerEnter(PointerEventData aEventData)
		{
			PointerEnter.SafeInvokeExt(aEventData);
		}

		public void OnPointerExit(PointerEventData aEventData)
		{
			PointerExit.SafeInvokeExt(aEventData);
		}
	}
}
