// Stand-in for Unity's UnityEngine.UI.Toggle (engine not rebuilt): an on/off control; a change of isOn invokes onValueChanged.
// In a ToggleGroup, turning one on first turns the others off; a click does not turn off the group's last one unless the group allows it.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		[SerializeField] private bool m_IsOn;
		[SerializeField] private ToggleGroup m_Group;
		[SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();

		public ToggleEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null)
				{
					m_Group.UnregisterToggle(this);
				}
				m_Group = value;
				if (m_Group != null && IsActive())
				{
					m_Group.RegisterToggle(this);
				}
			}
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value)
				{
					return;
				}
				m_IsOn = value;
				if (m_IsOn && m_Group != null && m_Group.isActiveAndEnabled && IsActive())
				{
					m_Group.NotifyToggleOn(this);
				}
				m_OnValueChanged.Invoke(m_IsOn);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_Group != null)
			{
				m_Group.RegisterToggle(this);
			}
		}

		protected override void OnDisable()
		{
			if (m_Group != null)
			{
				m_Group.UnregisterToggle(this);
			}
			base.OnDisable();
		}

		public virtual void OnPointerClick(PointerEventData aEventData)
		{
			InternalToggle();
		}

		public virtual void OnSubmit(BaseEventData aEventData)
		{
			InternalToggle();
		}

		private void InternalToggle()
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			if (m_IsOn && m_Group != null && m_Group.isActiveAndEnabled && !m_Group.allowSwitchOff)
			{
				m_OnValueChanged.Invoke(true);
				return;
			}
			isOn = !isOn;
		}
	}
}
