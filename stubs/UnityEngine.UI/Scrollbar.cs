// Stand-in for Unity's UnityEngine.UI.Scrollbar (engine not rebuilt): a value between 0 and 1; a change invokes onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Scrollbar : Selectable
	{
		public enum Direction
		{
			LeftToRight,
			RightToLeft,
			BottomToTop,
			TopToBottom
		}

		[Serializable]
		public class ScrollEvent : UnityEvent<float>
		{
		}

		[SerializeField] private Direction m_Direction;
		[SerializeField] private float m_Value;
		[SerializeField] private ScrollEvent m_OnValueChanged = new ScrollEvent();

		public Direction direction
		{
			get { return m_Direction; }
			set { m_Direction = value; }
		}

		public ScrollEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		/// <summary>
		/// Unlike Unity, setting the value moves no handle; the clamp to 0..1 and the change-only
		/// callback match Unity.
		/// </summary>
		public float value
		{
			get { return m_Value; }
			set
			{
				float newValue = Mathf.Clamp01(value);
				if (m_Value == newValue)
				{
					return;
				}
				m_Value = newValue;
				m_OnValueChanged.Invoke(m_Value);
			}
		}
	}
}
