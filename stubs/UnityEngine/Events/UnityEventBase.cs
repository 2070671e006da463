// Stand-in for Unity's UnityEngine.Events.UnityEventBase (engine not rebuilt): runtime listeners plus the persistent ones an asset names
// (target object or component, method, optional constant argument), called by reflection.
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

		// A method of that name (any visibility, declared in the class or a base) taking aParameterCount parameters.
		internal static MethodInfo FindListenerMethod(Type aType, string aMethodName, int aParameterCount)
		{
			for (Type type = aType; type != null; type = type.BaseType)
			{
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (method.Name == aMethodName && method.GetParameters().Length == aParameterCount)
					{
						return method;
					}
				}
			}
			return null;
		}

		protected void InvokePersistent(object[] aDynamicArguments)
		{
			foreach (PersistentCall call in m_PersistentCalls.ToArray())
			{
				if (!call.m_Target)
				{
					continue;
				}
				Type type = call.m_Target.GetType();
				MethodInfo method = call.m_Argument == null ? FindListenerMethod(type, call.m_MethodName, 0) : null;
				if (method != null)
				{
					method.Invoke(call.m_Target, BindingFlags.DoNotWrapExceptions, null, null, null);
					continue;
				}
				method = FindListenerMethod(type, call.m_MethodName, 1);
				if (method == null)
				{
					Debug.LogError("UnityEvent: no method " + call.m_MethodName + " on " + call.m_Target);
					continue;
				}
				Type parameterType = method.GetParameters()[0].ParameterType;
				object argument = call.m_Argument;
				if (argument == null && aDynamicArguments != null && aDynamicArguments.Length == 1)
				{
					argument = aDynamicArguments[0];
				}
				if (argument == null && parameterType.IsValueType)
				{
					argument = Activator.CreateInstance(parameterType);
				}
				method.Invoke(call.m_Target, BindingFlags.DoNotWrapExceptions, null, new[] { argument }, null);
			}
		}
	}
}
