// Stand-in for Unity's UnityEngine.AnimationEvent (engine not rebuilt): a function call at a time of a clip.
using System;

namespace UnityEngine
{
	[Serializable]
	public sealed class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
		public int intParameter { get; set; }
		public float floatParameter { get; set; }
		public string stringParameter { get; set; }
		public Object objectReferenceParameter { get; set; }

		// Calls the event's function on the object's scripts, with the parameter its signature asks for, as Unity does.
		internal void Fire(GameObject aTarget)
		{
			foreach (Component component in aTarget.m_Components.ToArray())
			{
				if (!(component is MonoBehaviour) || component.m_Destroyed)
				{
					continue;
				}
				System.Reflection.MethodInfo method = Events.UnityEventBase.FindListenerMethod(component.GetType(), functionName, 0) ?? Events.UnityEventBase.FindListenerMethod(component.GetType(), functionName, 1);
				if (method == null)
				{
					continue;
				}
				object[] arguments = null;
				if (method.GetParameters().Length == 1)
				{
					Type type = method.GetParameters()[0].ParameterType;
					arguments = new[] { type == typeof(AnimationEvent) ? this : type == typeof(string) ? stringParameter : type == typeof(int) ? intParameter : type == typeof(float) ? floatParameter : type.IsEnum ? Enum.ToObject(type, intParameter) : (object)objectReferenceParameter };
				}
				EngineLoop.Invoke(method, component, arguments);
			}
		}
	}
}
