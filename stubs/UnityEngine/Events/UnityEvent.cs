// Stand-in for Unity's UnityEngine.Events.UnityEvent (engine not rebuilt): a zero-argument event with runtime and persistent listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		private readonly List<UnityAction> m_Listeners = new List<UnityAction>();

		public void AddListener(UnityAction aCall)
		{
			m_Listeners.Add(aCall);
		}

		public void RemoveListener(UnityAction aCall)
		{
			m_Listeners.Remove(aCall);
		}

		public void RemoveAllListeners()
		{
			m_Listeners.Clear();
		}

		public void Invoke()
		{
			InvokePersistent(null);
			foreach (UnityAction listener in m_Listeners.ToArray())
			{
				listener();
			}
		}
	}
}
