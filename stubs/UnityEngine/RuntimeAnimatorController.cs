// Stand-in for Unity's UnityEngine.RuntimeAnimatorController (engine not rebuilt): an Animator's states as described in its asset:
// a name, a length, events; stand-in extras: "trigger" (SetTrigger of that name enters the state) and "next" (entered when it ends).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		[Serializable]
		public class State
		{
			public string name;
			public float length;
			public List<AnimationEvent> events = new List<AnimationEvent>();
			public string trigger;
			public string next;
		}

		[SerializeField]
		internal List<State> m_States = new List<State>();
	}
}
