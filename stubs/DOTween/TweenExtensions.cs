// Stand-in for DOTween's DG.Tweening.TweenExtensions: controls on a created tween.
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenExtensions
	{
		public static T Play<T>(this T aTween) where T : Tween
		{
			aTween.m_Playing = true;
			return aTween;
		}

		public static YieldInstruction WaitForCompletion(this Tween aTween)
		{
			return DOTweenComponent.Instance.StartCoroutine(DOTweenComponent.Instance.WaitForCompletion(aTween));
		}
	}
}
