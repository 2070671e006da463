// Stand-in for DOTween's UI module (DG.Tweening.DOTweenModuleUI): tweens of a RectTransform.
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTweenModuleUI
	{
		public static Tweener DOAnchorPosY(this RectTransform aTarget, float aEndValue, float aDuration, bool aSnapping = false)
		{
			return DOTween.Create(aTarget, aDuration, () =>
			{
				Vector2 start = aTarget.anchoredPosition;
				return aProgress => aTarget.anchoredPosition = new Vector2(aTarget.anchoredPosition.x, Snap(Mathf.Lerp(start.y, aEndValue, aProgress), aSnapping));
			});
		}

		public static Tweener DOSizeDelta(this RectTransform aTarget, Vector2 aEndValue, float aDuration, bool aSnapping = false)
		{
			return DOTween.Create(aTarget, aDuration, () =>
			{
				Vector2 start = aTarget.sizeDelta;
				return aProgress =>
				{
					Vector2 size = Vector2.LerpUnclamped(start, aEndValue, aProgress);
					aTarget.sizeDelta = new Vector2(Snap(size.x, aSnapping), Snap(size.y, aSnapping));
				};
			});
		}

		private static float Snap(float aValue, bool aSnapping)
		{
			return aSnapping ? Mathf.Round(aValue) : aValue;
		}
	}
}
