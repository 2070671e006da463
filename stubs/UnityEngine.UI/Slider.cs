// Stand-in for Unity's UnityEngine.UI.Slider (engine not rebuilt): a value between its min and max; a change invokes onValueChanged.
// A drag moves it by the pointer's horizontal travel over the slider's width; the arrow keys move the selected slider by a tenth.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Slider : Selectable, IDragHandler, IMoveHandler
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField] private float m_MinValue = 0f;
		[SerializeField] private float m_MaxValue = 1f;
		[SerializeField] private float m_Value;
		[SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

		public SliderEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public virtual float value
		{
			get { return m_Value; }
			set
			{
				float newValue = Mathf.Clamp(value, m_MinValue, m_MaxValue);
				if (m_Value == newValue)
				{
					return;
				}
				m_Value = newValue;
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		public virtual void OnDrag(PointerEventData aEventData)
		{
			RectTransform rectTransform = transform as RectTransform;
			float width = rectTransform != null ? rectTransform.rect.width : 0f;
			if (IsActive() && IsInteractable() && width > 0f)
			{
				value = m_Value + aEventData.delta.x / width * (m_MaxValue - m_MinValue);
			}
		}

		public virtual void OnMove(AxisEventData aEventData)
		{
			if (IsActive() && IsInteractable() && (aEventData.moveDir == MoveDirection.Left || aEventData.moveDir == MoveDirection.Right))
			{
				float step = (m_MaxValue - m_MinValue) * 0.1f;
				value = m_Value + (aEventData.moveDir == MoveDirection.Right ? step : -step);
			}
		}
	}
}
