// Stand-in for Unity's UnityEngine.AnimationClip (engine not rebuilt): a length and its events; no curves.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		private readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

		public float length { get; set; }

		public AnimationEvent[] events
		{
			get { return m_Events.ToArray(); }
			set
			{
				m_Events.Clear();
				m_Events.AddRange(value);
				m_Events.Sort((aLeft, aRight) => aLeft.time.CompareTo(aRight.time));
			}
		}

		public void AddEvent(AnimationEvent aEvent)
		{
			m_Events.Add(aEvent);
			m_Events.Sort((aLeft, aRight) => aLeft.time.CompareTo(aRight.time));
		}
	}
}
