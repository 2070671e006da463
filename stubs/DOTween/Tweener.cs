// Stand-in for DOTween's DG.Tweening.Tweener: a tween of one value; m_Setup reads the start value when the tween starts and returns how to apply a progress from 0 to 1 (linear ease).
using System;
using UnityEngine;

namespace DG.Tweening
{
	public class Tweener : Tween
	{
		internal readonly Func<Action<float>> m_Setup;
		private Action<float> m_Apply;

		internal Tweener(Component aTarget, float aDuration, Func<Action<float>> aSetup)
		{
			m_Target = aTarget;
			m_Duration = aDuration;
			m_Setup = aSetup;
		}

		internal override void Startup()
		{
			if (!IsTargetDestroyed)
			{
				m_Apply = m_Setup();
			}
		}

		internal override void Apply(float aFrom, float aTo, bool aPlaying)
		{
			if (m_Apply != null && !IsTargetDestroyed)
			{
				m_Apply(m_Duration > 0f ? aTo / m_Duration : 1f);
			}
		}
	}
}
