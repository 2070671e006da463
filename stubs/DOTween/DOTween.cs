// Stand-in for DOTween's DG.Tweening.DOTween: creates tweens and sequences, keeps the running ones and plays them each frame on the virtual clock.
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
			return Register(new Sequence());
		}

		public static Tweener To(DOSetter<float> aSetter, float aStartValue, float aEndValue, float aDuration)
		{
			return Create(null, aDuration, () => aProgress => aSetter(Mathf.Lerp(aStartValue, aEndValue, aProgress)));
		}

		internal static Tweener Create(Component aTarget, float aDuration, Func<Action<float>> aSetup)
		{
			return Register(new Tweener(aTarget, aDuration, aSetup));
		}

		private static T Register<T>(T aTween) where T : Tween
		{
			DOTweenComponent.Ensure();
			s_Tweens.Add(aTween);
			return aTween;
		}

		// A tween starts on the first update after its creation, so no callback runs inside the call that made it.
		internal static void Update(float aDeltaTime)
		{
			foreach (Tween tween in s_Tweens.ToArray())
			{
				if (!tween.m_Active || !tween.m_Playing)
				{
					continue;
				}
				if (tween.IsTargetDestroyed)
				{
					Remove(tween);
					continue;
				}
				tween.m_Elapsed += aDeltaTime;
				tween.Goto(tween.m_Elapsed, true);
				if (tween.m_Complete)
				{
					Remove(tween);
				}
			}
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
			List<Tween> killed = s_Tweens.FindAll(aTween => aTween.m_Active && aMatch(aTween));
			foreach (Tween tween in killed)
			{
				if (aComplete && !tween.m_Complete && tween.m_Active)
				{
					tween.Goto(tween.m_Duration, false);
				}
				Remove(tween);
			}
			return killed.Count;
		}

		private static void Remove(Tween aTween)
		{
			aTween.m_Active = false;
			s_Tweens.Remove(aTween);
		}
	}
}
