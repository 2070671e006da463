// Stand-in for Unity's UnityEngine.AnimationClip (engine not rebuilt): a length and its events; no curves.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		[SerializeField]
		private float m_Length;
		[SerializeField]
		private List<AnimationEvent> m_Events = new List<AnimationEvent>();

		public float length
		{
			get { return m_Length; }
			set { m_Length = value; }
		}

		public AnimationEvent[] events
		{
			get { return m_Events.ToArray(); }
			set
			{
				m_Events.Clear();
				m_Events.AddRange(value);
			}
		}

		public void AddEvent(AnimationEvent aEvent)
		{
			m_Events.Add(aEvent);
		}

		// Fires, in time order, the events of aEvents with aFrom < time <= aTo (aFrom < 0 on the first step, so events at 0 fire).
		internal static void FireBetween(List<AnimationEvent> aEvents, float aFrom, float aTo, GameObject aTarget)
		{
			List<AnimationEvent> due = aEvents.FindAll(aEvent => aEvent.time > aFrom && aEvent.time <= aTo + 1e-5f);
			due.Sort((aLeft, aRight) => aLeft.time.CompareTo(aRight.time));
			foreach (AnimationEvent animationEvent in due)
			{
				animationEvent.Fire(aTarget);
			}
		}

		internal List<AnimationEvent> EventList
		{
			get { return m_Events; }
		}
	}
}
