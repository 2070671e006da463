// Stand-in for Unity's UnityEngine.Animation (engine not rebuilt): a set of clips and the one playing; the frame loop advances it with a later issue.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animation : Behaviour
	{
		private readonly List<AnimationState> m_States = new List<AnimationState>();
		private AnimationClip m_Clip;

		internal AnimationState m_Playing;

		public AnimationClip clip
		{
			get { return m_Clip; }
			set
			{
				m_Clip = value;
				if (value != null && this[value.name] == null)
				{
					m_States.Add(new AnimationState(value));
				}
			}
		}

		public AnimationState this[string aName]
		{
			get { return m_States.Find(aState => aState.name == aName); }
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
			return true;
		}
	}
}
