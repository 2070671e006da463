// Stand-in for DOTween's DG.Tweening.Tween: base of tweens and sequences; keeps its settings, callbacks and state, and moves to a time of its timeline.
using UnityEngine;

namespace DG.Tweening
{
	public abstract class Tween
	{
		internal float m_Duration;
		internal Component m_Target;
		internal TweenCallback m_OnStart;
		internal TweenCallback m_OnPlay;
		internal TweenCallback m_OnComplete;
		internal Sequence m_ParentSequence;
		internal bool m_Active = true;
		internal bool m_Playing = true;
		internal bool m_Complete;
		internal bool m_Started;
		internal float m_Elapsed;
		internal float m_Position;

		internal bool IsTargetDestroyed
		{
			get { return !ReferenceEquals(m_Target, null) && !m_Target; }
		}

		// As in DOTween, a sequence's own callbacks (AppendCallback, InsertCallback) fire only when it is played,
		// not when it is completed by a Kill; OnStart, OnPlay and OnComplete fire both ways.
		internal void Goto(float aTime, bool aPlaying)
		{
			if (!m_Started)
			{
				m_Started = true;
				Startup();
				m_OnStart?.Invoke();
				m_OnPlay?.Invoke();
			}
			float to = Mathf.Min(aTime, m_Duration);
			Apply(m_Position, to, aPlaying);
			m_Position = to;
			if (aTime >= m_Duration && !m_Complete)
			{
				m_Complete = true;
				m_OnComplete?.Invoke();
			}
		}

		internal abstract void Startup();

		internal abstract void Apply(float aFrom, float aTo, bool aPlaying);
	}
}
