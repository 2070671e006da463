// Stand-in for Unity's UnityEngine.Animation (engine not rebuilt): a list of clips; the one playing runs for its length on the virtual
// clock (times its state's speed) and calls its events' functions on the object's scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animation : Behaviour
	{
		[SerializeField]
		private AnimationClip m_Clip;
		[SerializeField]
		private List<AnimationClip> m_Animations = new List<AnimationClip>();
		[NonSerialized]
		private readonly Dictionary<AnimationClip, AnimationState> m_States = new Dictionary<AnimationClip, AnimationState>();
		[NonSerialized]
		private AnimationState m_Playing;
		[NonSerialized]
		private bool m_FirstStep;
		[NonSerialized]
		private int m_PlayCount;

		public AnimationClip clip
		{
			get { return m_Clip; }
			set
			{
				m_Clip = value;
				if (value != null && !m_Animations.Contains(value))
				{
					m_Animations.Add(value);
				}
			}
		}

		public AnimationState this[string aName]
		{
			get
			{
				AnimationClip found = m_Animations.Find(aClip => aClip != null && aClip.name == aName);
				if (found == null)
				{
					return null;
				}
				AnimationState state;
				if (!m_States.TryGetValue(found, out state))
				{
					state = new AnimationState(found);
					m_States[found] = state;
				}
				return state;
			}
		}

		public bool isPlaying
		{
			get { return m_Playing != null; }
		}

		public bool IsPlaying(string aName)
		{
			return m_Playing != null && m_Playing.name == aName;
		}

		public bool Play()
		{
			return m_Clip != null && Play(m_Clip.name);
		}

		public bool Play(string aAnimation)
		{
			AnimationState state = this[aAnimation];
			if (state == null)
			{
				return false;
			}
			state.time = 0f;
			m_Playing = state;
			m_FirstStep = true;
			m_PlayCount++;
			if (!EngineLoop.s_Animated.Contains(this))
			{
				EngineLoop.s_Animated.Add(this);
			}
			return true;
		}

		/// <summary>
		/// Unity fades the named clip in over time; this stub starts it at once, as Play does.
		/// </summary>
		public bool CrossFade(string aAnimation)
		{
			return Play(aAnimation);
		}

		public void Stop()
		{
			m_Playing = null;
		}

		internal override void Animate(float aDelta)
		{
			AnimationState state = m_Playing;
			if (state == null)
			{
				return;
			}
			float from = m_FirstStep ? -1f : state.time;
			m_FirstStep = false;
			state.time += aDelta * state.speed;
			bool ended = state.time >= state.length;
			int playCount = m_PlayCount;
			AnimationClip.FireBetween(state.clip.EventList, from, Math.Min(state.time, state.length), gameObject);
			// The clip stops at its length whatever its wrap mode, unlike Unity, where a looping
			// clip keeps playing.
			if (ended && playCount == m_PlayCount)
			{
				m_Playing = null;
			}
		}
	}
}
