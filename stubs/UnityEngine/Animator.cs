// Stand-in for Unity's UnityEngine.Animator (engine not rebuilt): keeps its parameters and its current state (from its controller's
// description) and runs that state for its length on the virtual clock, calling its events' functions on the object's scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		[SerializeField]
		private RuntimeAnimatorController m_Controller;
		[NonSerialized]
		private readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
		[NonSerialized]
		private readonly List<string> m_Triggers = new List<string>();
		[NonSerialized]
		private RuntimeAnimatorController.State m_State;
		[NonSerialized]
		private string m_StateName = string.Empty;
		[NonSerialized]
		private float m_Time = -1f;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set
			{
				m_Controller = value;
				Run();
			}
		}

		#region Parameters
		/// <summary>
		/// Any name is stored and read back here, with no check against the controller; Unity keeps
		/// only the parameters its controller defines and logs a warning for others.
		/// </summary>
		public void SetBool(string aName, bool aValue)
		{
			m_Parameters[aName] = aValue;
		}

		public bool GetBool(string aName)
		{
			object value;
			return m_Parameters.TryGetValue(aName, out value) && value is bool && (bool)value;
		}

		public void SetFloat(string aName, float aValue)
		{
			m_Parameters[aName] = aValue;
		}

		public float GetFloat(string aName)
		{
			object value;
			return m_Parameters.TryGetValue(aName, out value) && value is float ? (float)value : 0f;
		}

		public void SetInteger(string aName, int aValue)
		{
			m_Parameters[aName] = aValue;
		}

		public int GetInteger(string aName)
		{
			object value;
			return m_Parameters.TryGetValue(aName, out value) && value is int ? (int)value : 0;
		}

		public void SetTrigger(string aName)
		{
			if (!m_Triggers.Contains(aName))
			{
				m_Triggers.Add(aName);
			}
			Run();
		}

		public void ResetTrigger(string aName)
		{
			m_Triggers.Remove(aName);
		}
		#endregion

		#region States
		/// <summary>
		/// The new state is entered at once here, so GetCurrentAnimatorStateInfo reports it in the
		/// same frame; in Unity, Play takes effect at the animator's next update.
		/// </summary>
		public void Play(string aStateName)
		{
			Enter(aStateName);
			Run();
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int aLayerIndex)
		{
			Run();
			EnterDefault();
			return new AnimatorStateInfo(m_StateName, Math.Max(m_Time, 0f), m_State != null ? m_State.length : 0f);
		}

		private void Run()
		{
			if (!EngineLoop.s_Animated.Contains(this))
			{
				EngineLoop.s_Animated.Add(this);
			}
		}

		private RuntimeAnimatorController.State FindState(Predicate<RuntimeAnimatorController.State> aMatch)
		{
			return m_Controller != null ? m_Controller.m_States.Find(aMatch) : null;
		}

		private void Enter(string aStateName)
		{
			m_StateName = aStateName ?? string.Empty;
			m_State = FindState(aState => aState.name == aStateName);
			m_Time = -1f;
		}

		// The first state of the controller, until one is played or triggered.
		private void EnterDefault()
		{
			if (m_State == null && m_StateName.Length == 0 && m_Controller != null && m_Controller.m_States.Count > 0)
			{
				Enter(m_Controller.m_States[0].name);
			}
		}

		internal override void Animate(float aDelta)
		{
			EnterDefault();
			foreach (string trigger in m_Triggers.ToArray())
			{
				RuntimeAnimatorController.State target = FindState(aState => aState.trigger == trigger);
				if (target != null)
				{
					m_Triggers.Remove(trigger);
					Enter(target.name);
				}
			}
			if (m_State == null)
			{
				return;
			}
			RuntimeAnimatorController.State state = m_State;
			float from = m_Time;
			m_Time = Math.Max(m_Time, 0f) + aDelta * speed;
			AnimationClip.FireBetween(state.events, from, Math.Min(m_Time, state.length), gameObject);
			if (m_State == state && m_Time >= state.length && !string.IsNullOrEmpty(state.next))
			{
				Enter(state.next);
			}
		}
		#endregion

		public float speed { get; set; } = 1f;
	}
}
