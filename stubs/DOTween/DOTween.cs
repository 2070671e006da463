// Stand-in for DOTween's DG.Tweening.DOTween: creates tweens and sequences and keeps the running ones.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		internal static readonly List<Tween> s_Tweens = new List<Tween>();

		public static Sequence Sequence()
		{
			Sequence sequence = new Sequence();
			s_Tweens.Add(sequence);
			return sequence;
		}

		public static Tweener To(DOSetter<float> aSetter, float aStartValue, float aEndValue, float aDuration)
		{
			return Create(null, aDuration, () => aProgress => aSetter(Mathf.Lerp(aStartValue, aEndValue, aProgress)));
		}

		internal static Tweener Create(Component aTarget, float aDuration, Func<Action<float>> aSetup)
		{
			Tweener tweener = new Tweener(aTarget, aDuration, aSetup);
			s_Tweens.Add(tweener);
			return tweener;
		}

		// Lists grow as needed here, so there is nothing to reserve.
		public static void SetTweensCapacity(int aTweenersCapacity, int aSequencesCapacity)
		{
		}

		public static void Clear(bool aDestroy = false)
		{
			KillAll();
		}

		public static int KillAll(bool aComplete = false)
		{
			return Kill(aTween => true, aComplete);
		}

		internal static int Kill(Predicate<Tween> aMatch, bool aComplete)
		{
			if (aComplete)
			{
				throw new NotImplementedException();
			}
			List<Tween> killed = s_Tweens.FindAll(aMatch);
			foreach (Tween tween in killed)
			{
				tween.m_Active = false;
				s_Tweens.Remove(tween);
			}
			return killed.Count;
		}
	}
}
