// Stand-in for DOTween's DG.Tweening.Tween: base of tweens and sequences; keeps its settings, callbacks and state (advancing it on the virtual clock comes with the tween runtime).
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
	}
}
