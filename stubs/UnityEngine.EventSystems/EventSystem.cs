// Stand-in for Unity's UnityEngine.EventSystems.EventSystem (engine not rebuilt): the current event system (made on demand) and its selection;
// it also plays the input module's part: the host's touches, clicks and keys become pointer, drag, submit, cancel and move events on their target.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static EventSystem s_Current;

		/// <summary>
		/// Unity's EventSystem.current is null while no event system is enabled; this stub instead
		/// makes an "EventSystem" object on the first read.
		/// </summary>
		public static EventSystem current
		{
			get
			{
				if (s_Current == null)
				{
					EventSystem created = new GameObject("EventSystem").AddComponent<EventSystem>();
					if (s_Current == null)
					{
						s_Current = created;
					}
				}
				return s_Current;
			}
			set { s_Current = value; }
		}

		public GameObject currentSelectedGameObject { get; private set; }

		// The UI object under the pointer: the target of the newest touch, when it is a UI object that takes raycasts.
		public GameObject pointerHoveredGameObject
		{
			get
			{
				GameObject target = Input.PointerTarget;
				return target != null && target.transform is RectTransform && !IsRaycastBlocked(target) ? target : null;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (s_Current == null)
			{
				s_Current = this;
			}
		}

		protected override void OnDisable()
		{
			if (s_Current == this)
			{
				s_Current = null;
			}
			base.OnDisable();
		}

		/// <summary>
		/// Only the reference is stored: Unity's SetSelectedGameObject also sends OnDeselect to the
		/// old selection and OnSelect to the new one.
		/// </summary>
		public void SetSelectedGameObject(GameObject aSelected)
		{
			currentSelectedGameObject = aSelected;
		}

		public bool IsPointerOverGameObject()
		{
			return pointerHoveredGameObject != null;
		}

		/// <summary>
		/// At most one hit, the hovered object, found without using aEventData.position; Unity
		/// casts from that position through every raycaster and sorts all the hits.
		/// </summary>
		public void RaycastAll(PointerEventData aEventData, List<RaycastResult> aRaycastResults)
		{
			aRaycastResults.Clear();
			if (pointerHoveredGameObject != null)
			{
				aRaycastResults.Add(new RaycastResult { gameObject = pointerHoveredGameObject, screenPosition = aEventData.position });
			}
		}

		#region Stand-in only: the input module
		// An inactive object, or one under a CanvasGroup that does not block raycasts, cannot be hit by the pointer.
		public static bool IsRaycastBlocked(GameObject aTarget)
		{
			if (aTarget == null || !aTarget.activeInHierarchy)
			{
				return true;
			}
			for (Transform current = aTarget.transform; current != null; current = current.parent)
			{
				CanvasGroup group = current.GetComponent<CanvasGroup>();
				if (group != null && group.enabled && !group.blocksRaycasts)
				{
					return true;
				}
			}
			return false;
		}

		// A click without a touch: press and release on the object at once.
		public void Click(GameObject aTarget)
		{
			PointerEnded(PointerBegan(aTarget, -1, new Vector2(Screen.width / 2f, Screen.height / 2f)));
		}

		internal PointerEventData PointerBegan(GameObject aTarget, int aPointerId, Vector2 aPosition)
		{
			PointerEventData data = new PointerEventData(this) { pointerId = aPointerId, position = aPosition, pressPosition = aPosition };
			if (IsRaycastBlocked(aTarget))
			{
				return data;
			}
			data.pointerEnter = aTarget;
			for (Transform current = aTarget.transform; current != null; current = current.parent)
			{
				Execute<IPointerEnterHandler>(current.gameObject, aHandler => aHandler.OnPointerEnter(data));
			}
			GameObject pressed = GetHandler<IPointerDownHandler>(aTarget);
			Execute<IPointerDownHandler>(pressed, aHandler => aHandler.OnPointerDown(data));
			data.pointerPress = pressed ?? GetHandler<IPointerClickHandler>(aTarget);
			data.eligibleForClick = true;
			data.pointerDrag = GetHandler<IDragHandler>(aTarget);
			GameObject selectable = GetSelectable(aTarget);
			if (selectable != currentSelectedGameObject)
			{
				SetSelectedGameObject(selectable);
			}
			return data;
		}

		internal void PointerMoved(PointerEventData aData, Vector2 aPosition, Vector2 aDelta)
		{
			aData.position = aPosition;
			aData.delta = aDelta;
			if (aData.pointerDrag == null)
			{
				return;
			}
			// Dragging starts on the first move, with no drag threshold and no
			// OnInitializePotentialDrag call, unlike Unity.
			if (!aData.dragging)
			{
				aData.dragging = true;
				Execute<IBeginDragHandler>(aData.pointerDrag, aHandler => aHandler.OnBeginDrag(aData));
				if (aData.pointerPress != aData.pointerDrag)
				{
					Execute<IPointerUpHandler>(aData.pointerPress, aHandler => aHandler.OnPointerUp(aData));
					aData.eligibleForClick = false;
					aData.pointerPress = null;
				}
			}
			Execute<IDragHandler>(aData.pointerDrag, aHandler => aHandler.OnDrag(aData));
		}

		internal void PointerEnded(PointerEventData aData)
		{
			GameObject target = aData.pointerEnter;
			if (target == null)
			{
				return;
			}
			Execute<IPointerUpHandler>(aData.pointerPress, aHandler => aHandler.OnPointerUp(aData));
			if (aData.eligibleForClick && aData.pointerPress != null && aData.pointerPress == GetHandler<IPointerClickHandler>(target))
			{
				Execute<IPointerClickHandler>(aData.pointerPress, aHandler => aHandler.OnPointerClick(aData));
			}
			// No OnDrop is sent here, unlike Unity, which gives it to the object under the pointer
			// when a drag ends.
			if (aData.dragging)
			{
				Execute<IEndDragHandler>(aData.pointerDrag, aHandler => aHandler.OnEndDrag(aData));
			}
			for (Transform current = target.transform; current != null; current = current.parent)
			{
				Execute<IPointerExitHandler>(current.gameObject, aHandler => aHandler.OnPointerExit(aData));
			}
			aData.pointerEnter = null;
		}

		internal void KeyPressed(KeyCode aKey)
		{
			GameObject selected = currentSelectedGameObject;
			switch (aKey)
			{
				case KeyCode.Return:
				case KeyCode.KeypadEnter:
					Execute<ISubmitHandler>(selected, aHandler => aHandler.OnSubmit(new BaseEventData(this)));
					break;
				case KeyCode.Escape:
					Execute<ICancelHandler>(selected, aHandler => aHandler.OnCancel(new BaseEventData(this)));
					break;
				case KeyCode.LeftArrow:
					Move(selected, new Vector2(-1f, 0f), MoveDirection.Left);
					break;
				case KeyCode.RightArrow:
					Move(selected, new Vector2(1f, 0f), MoveDirection.Right);
					break;
				case KeyCode.UpArrow:
					Move(selected, new Vector2(0f, 1f), MoveDirection.Up);
					break;
				case KeyCode.DownArrow:
					Move(selected, new Vector2(0f, -1f), MoveDirection.Down);
					break;
			}
		}

		private void Move(GameObject aSelected, Vector2 aVector, MoveDirection aDirection)
		{
			AxisEventData data = new AxisEventData(this) { moveVector = aVector, moveDir = aDirection };
			Execute<IMoveHandler>(aSelected, aHandler => aHandler.OnMove(data));
		}

		private static GameObject GetSelectable(GameObject aTarget)
		{
			for (Transform current = aTarget.transform; current != null; current = current.parent)
			{
				if (current.GetComponent<UI.Selectable>() != null)
				{
					return current.gameObject;
				}
			}
			return null;
		}

		private static GameObject GetHandler<T>(GameObject aTarget) where T : IEventSystemHandler
		{
			for (Transform current = aTarget != null ? aTarget.transform : null; current != null; current = current.parent)
			{
				if (Array.Exists(current.GetComponents<T>(), IsLive))
				{
					return current.gameObject;
				}
			}
			return null;
		}

		private static void Execute<T>(GameObject aTarget, Action<T> aAction) where T : IEventSystemHandler
		{
			if (aTarget == null || !aTarget.activeInHierarchy)
			{
				return;
			}
			foreach (T handler in aTarget.GetComponents<T>())
			{
				if (IsLive(handler))
				{
					// As Unity's ExecuteEvents: a handler's exception is logged and the event goes on.
					try
					{
						aAction(handler);
					}
					catch (Exception exception)
					{
						Debug.LogException(exception);
					}
				}
			}
		}

		private static bool IsLive<T>(T aHandler)
		{
			return !(aHandler is Behaviour behaviour) || behaviour.isActiveAndEnabled;
		}
		#endregion
	}
}
