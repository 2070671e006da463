// Stand-in for DOTween's DG.Tweening.ShortcutExtensions: tweens of a Transform (moves, jumps, rotations, scale) and DOKill.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform aTarget, Vector3 aEndValue, float aDuration, bool aSnapping = false)
		{
			return DOTween.Create(aTarget, aDuration, () =>
			{
				Vector3 start = aTarget.position;
				return aProgress => aTarget.position = Snap(Vector3.LerpUnclamped(start, aEndValue, aProgress), aSnapping);
			});
		}

		public static Tweener DOMoveX(this Transform aTarget, float aEndValue, float aDuration, bool aSnapping = false)
		{
			return DOTween.Create(aTarget, aDuration, () =>
			{
				Vector3 start = aTarget.position;
				// With snapping on, this stub rounds all three axes, not only x, whereas DOTween
				// rounds only the tweened axis.
				return aProgress => aTarget.position = Snap(new Vector3(Mathf.Lerp(start.x, aEndValue, aProgress), aTarget.position.y, aTarget.position.z), aSnapping);
			});
		}

		public static Tweener DOLocalMove(this Transform aTarget, Vector3 aEndValue, float aDuration, bool aSnapping = false)
		{
			return DOTween.Create(aTarget, aDuration, () =>
			{
				Vector3 start = aTarget.localPosition;
				return aProgress => aTarget.localPosition = Snap(Vector3.LerpUnclamped(start, aEndValue, aProgress), aSnapping);
			});
		}

		public static Tweener DOLocalMoveZ(this Transform aTarget, float aEndValue, float aDuration, bool aSnapping = false)
		{
			return DOTween.Create(aTarget, aDuration, () =>
			{
				Vector3 start = aTarget.localPosition;
				// As in DOMoveX, snapping here also rounds x and y, while DOTween rounds only z.
				return aProgress => aTarget.localPosition = Snap(new Vector3(aTarget.localPosition.x, aTarget.localPosition.y, Mathf.Lerp(start.z, aEndValue, aProgress)), aSnapping);
			});
		}

		public static Sequence DOJump(this Transform aTarget, Vector3 aEndValue, float aJumpPower, int aNumJumps, float aDuration, bool aSnapping = false)
		{
			return Jump(aTarget, aDuration, () => aTarget.position, aValue => aTarget.position = aValue, aEndValue, aJumpPower, aNumJumps, aSnapping);
		}

		public static Sequence DOLocalJump(this Transform aTarget, Vector3 aEndValue, float aJumpPower, int aNumJumps, float aDuration, bool aSnapping = false)
		{
			return Jump(aTarget, aDuration, () => aTarget.localPosition, aValue => aTarget.localPosition = aValue, aEndValue, aJumpPower, aNumJumps, aSnapping);
		}

		public static Tweener DORotate(this Transform aTarget, Vector3 aEndValue, float aDuration, RotateMode aMode = RotateMode.Fast)
		{
			return DOTween.Create(aTarget, aDuration, () =>
			{
				Quaternion start = aTarget.rotation;
				return aProgress => aTarget.rotation = Rotate(start, aEndValue, aMode, aProgress, false);
			});
		}

		public static Tweener DOLocalRotate(this Transform aTarget, Vector3 aEndValue, float aDuration, RotateMode aMode = RotateMode.Fast)
		{
			return DOTween.Create(aTarget, aDuration, () =>
			{
				Quaternion start = aTarget.localRotation;
				return aProgress => aTarget.localRotation = Rotate(start, aEndValue, aMode, aProgress, true);
			});
		}

		public static Tweener DORotateQuaternion(this Transform aTarget, Quaternion aEndValue, float aDuration)
		{
			return DOTween.Create(aTarget, aDuration, () =>
			{
				Quaternion start = aTarget.rotation;
				// This stub turns the end rotation into Euler angles and runs it through the Fast
				// mode path, whereas DOTween tweens the quaternion itself.
				return aProgress => aTarget.rotation = Rotate(start, aEndValue.eulerAngles, RotateMode.Fast, aProgress, false);
			});
		}

		// The rotation swings vibrato half-waves around its start, fading out, and ends where it began.
		public static Tweener DOPunchRotation(this Transform aTarget, Vector3 aPunch, float aDuration, int aVibrato = 10, float aElasticity = 1f)
		{
			return DOTween.Create(aTarget, aDuration, () =>
			{
				Vector3 start = aTarget.localEulerAngles;
				// aElasticity is ignored in this stub; in DOTween it scales how far each swing
				// goes back past the start.
				return aProgress => aTarget.localRotation = Quaternion.Euler(start + aPunch * ((float)Math.Sin(aProgress * Math.Max(1, aVibrato) * Math.PI) * (1f - aProgress)));
			});
		}

		public static Tweener DOScale(this Transform aTarget, Vector3 aEndValue, float aDuration)
		{
			return DOTween.Create(aTarget, aDuration, () =>
			{
				Vector3 start = aTarget.localScale;
				return aProgress => aTarget.localScale = Vector3.LerpUnclamped(start, aEndValue, aProgress);
			});
		}

		public static int DOKill(this Component aTarget, bool aComplete = false)
		{
			return DOTween.Kill(aTween => aTween.m_Target == aTarget, aComplete);
		}

		private static Sequence Jump(Transform aTarget, float aDuration, Func<Vector3> aGetter, Action<Vector3> aSetter, Vector3 aEndValue, float aJumpPower, int aNumJumps, bool aSnapping)
		{
			int jumps = Math.Max(1, aNumJumps);
			Tweener jump = DOTween.Create(aTarget, aDuration, () =>
			{
				Vector3 start = aGetter();
				return aProgress =>
				{
					float hop = aProgress >= 1f ? 0f : aProgress * jumps % 1f;
					aSetter(Snap(Vector3.LerpUnclamped(start, aEndValue, aProgress) + Vector3.up * (aJumpPower * 4f * hop * (1f - hop)), aSnapping));
				};
			});
			Sequence sequence = DOTween.Sequence().Append(jump);
			sequence.m_Target = aTarget;
			return sequence;
		}

		private static Quaternion Rotate(Quaternion aStart, Vector3 aEndValue, RotateMode aMode, float aProgress, bool aLocal)
		{
			switch (aMode)
			{
				case RotateMode.WorldAxisAdd:
					return aLocal ? aStart * Quaternion.Euler(aEndValue * aProgress) : Quaternion.Euler(aEndValue * aProgress) * aStart;
				case RotateMode.LocalAxisAdd:
					return aStart * Quaternion.Euler(aEndValue * aProgress);
			}
			Vector3 from = aStart.eulerAngles;
			Vector3 delta = aEndValue - from;
			if (aMode == RotateMode.Fast)
			{
				delta = new Vector3(ShortestAngle(delta.x), ShortestAngle(delta.y), ShortestAngle(delta.z));
			}
			return Quaternion.Euler(from + delta * aProgress);
		}

		private static float ShortestAngle(float aAngle)
		{
			aAngle %= 360f;
			return aAngle > 180f ? aAngle - 360f : aAngle < -180f ? aAngle + 360f : aAngle;
		}

		internal static Vector3 Snap(Vector3 aValue, bool aSnapping)
		{
			return aSnapping ? new Vector3(Mathf.Round(aValue.x), Mathf.Round(aValue.y), Mathf.Round(aValue.z)) : aValue;
		}
	}
}
