// Stand-in for Unity's UnityEngine.UI.ScrollRect (engine not rebuilt): a scroll view with its content, viewport and scrollbar.
// A drag moves the content by the pointer's travel, kept within the content's overflow of the viewport (no elasticity, no
// inertia), and invokes onValueChanged with the normalized position.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IDragHandler
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		[SerializeField] private RectTransform m_Content;
		[SerializeField] private bool m_Horizontal = true;
		[SerializeField] private bool m_Vertical = true;
		[SerializeField] private RectTransform m_Viewport;
		[SerializeField] private Scrollbar m_VerticalScrollbar;
		[SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		public ScrollRectEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		// 0 to 1 on each axis: x from the left end, y from the bottom end (1 is the top), as in Unity.
		public Vector2 normalizedPosition
		{
			get
			{
				Vector2 overflow = Overflow();
				Vector2 position = m_Content != null ? m_Content.anchoredPosition : new Vector2(0f, 0f);
				return new Vector2(overflow.x > 0f ? -position.x / overflow.x : 0f, overflow.y > 0f ? 1f - position.y / overflow.y : 1f);
			}
		}

		public virtual void OnDrag(PointerEventData aEventData)
		{
			if (m_Content == null || !IsActive())
			{
				return;
			}
			Vector2 overflow = Overflow();
			Vector2 position = m_Content.anchoredPosition;
			if (m_Horizontal)
			{
				position.x = Mathf.Clamp(position.x + aEventData.delta.x, -overflow.x, 0f);
			}
			if (m_Vertical)
			{
				position.y = Mathf.Clamp(position.y + aEventData.delta.y, 0f, overflow.y);
			}
			if (position.x != m_Content.anchoredPosition.x || position.y != m_Content.anchoredPosition.y)
			{
				m_Content.anchoredPosition = position;
				m_OnValueChanged.Invoke(normalizedPosition);
			}
		}

		// How far the content reaches past the viewport (or this rect) on each axis.
		private Vector2 Overflow()
		{
			RectTransform view = m_Viewport != null ? m_Viewport : transform as RectTransform;
			if (m_Content == null || view == null)
			{
				return new Vector2(0f, 0f);
			}
			return new Vector2(Mathf.Max(0f, m_Content.rect.width - view.rect.width), Mathf.Max(0f, m_Content.rect.height - view.rect.height));
		}

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}

		public bool horizontal
		{
			get { return m_Horizontal; }
			set { m_Horizontal = value; }
		}

		public bool vertical
		{
			get { return m_Vertical; }
			set { m_Vertical = value; }
		}

		public RectTransform viewport
		{
			get { return m_Viewport; }
			set { m_Viewport = value; }
		}

		public Scrollbar verticalScrollbar
		{
			get { return m_VerticalScrollbar; }
			set { m_VerticalScrollbar = value; }
		}
	}
}
