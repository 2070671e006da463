// Stand-in for Unity's UnityEngine.Events.UnityEvent<T0> (engine not rebuilt): a one-argument event with runtime and persistent listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		private readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> aCall)
		{
			m_Listeners.Add(aCall);
		}

		public void RemoveListener(UnityAction<T0> aCall)
		{
			m_Listeners.Remove(aCall);
		}

		public void RemoveAllListeners()
		{
			m_Listeners.Clear();
		}

		public void Invoke(T0 aArg0)
		{
			InvokePersistent(new object[] { aArg0 });
			foreach (UnityAction<T0> listener in m_Listeners.ToArray())
			{
				listener(aArg0);
			}
		}
	}
}
