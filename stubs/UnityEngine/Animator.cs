// Stand-in for Unity's UnityEngine.Animator (engine not rebuilt): keeps its parameters and current state; state machines run with a later issue.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		private readonly HashSet<string> m_Triggers = new HashSet<string>();
		private string m_CurrentState = string.Empty;

		public void SetBool(string aName, bool aValue)
		{
			m_Bools[aName] = aValue;
		}

		public void SetTrigger(string aName)
		{
			m_Triggers.Add(aName);
		}

		public void Play(string aStateName)
		{
			m_CurrentState = aStateName;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int aLayerIndex)
		{
			return new AnimatorStateInfo(m_CurrentState);
		}
	}
}
