// Stand-in for Unity's UnityEngine.Events.UnityEventBase (engine not rebuilt): runtime listeners plus the persistent ones an asset names (target and method).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	[Serializable]
	public abstract class UnityEventBase
	{
		[Serializable]
		public class PersistentCall
		{
			public Object m_Target;
			public string m_MethodName;
			public object m_Argument;
		}

		[SerializeField]
		internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

		protected void InvokePersistent(object[] aDynamicArguments)
		{
			foreach (PersistentCall call in m_PersistentCalls.ToArray())
			{
				if (!call.m_Target)
				{
					continue;
				}
				foreach (MethodInfo method in call.m_Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (method.Name != call.m_MethodName)
					{
						continue;
					}
					int count = method.GetParameters().Length;
					if (count == 0)
					{
						method.Invoke(call.m_Target, null);
						break;
					}
					if (count == 1)
					{
						method.Invoke(call.m_Target, call.m_Argument != null ? new[] { call.m_Argument } : aDynamicArguments);
						break;
					}
				}
			}
		}
	}
}
