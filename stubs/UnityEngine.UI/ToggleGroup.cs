// Stand-in for Unity's UnityEngine.UI.ToggleGroup (engine not rebuilt): of its toggles at most one is on; unless switching off
// is allowed, the one that is on stays on when clicked.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] private bool m_AllowSwitchOff;
		private readonly List<Toggle> m_Toggles = new List<Toggle>();

		public bool allowSwitchOff
		{
			get { return m_AllowSwitchOff; }
			set { m_AllowSwitchOff = value; }
		}

		public void RegisterToggle(Toggle aToggle)
		{
			if (!m_Toggles.Contains(aToggle))
			{
				m_Toggles.Add(aToggle);
			}
		}

		public void UnregisterToggle(Toggle aToggle)
		{
			m_Toggles.Remove(aToggle);
		}

		// Turns the group's other toggles off (each raising its onValueChanged), as Unity does before aToggle raises its own.
		public void NotifyToggleOn(Toggle aToggle)
		{
			foreach (Toggle toggle in m_Toggles.ToArray())
			{
				if (toggle != aToggle)
				{
					toggle.isOn = false;
				}
			}
		}

		public bool AnyTogglesOn()
		{
			return m_Toggles.Exists(aToggle => aToggle.isOn);
		}
	}
}
