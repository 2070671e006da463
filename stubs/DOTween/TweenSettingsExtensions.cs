// Stand-in for DOTween's DG.Tweening.TweenSettingsExtensions: callbacks of a tween and the timeline of a sequence.
namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T OnStart<T>(this T aTween, TweenCallback aAction) where T : Tween
		{
			aTween.m_OnStart = aAction;
			return aTween;
		}

		public static T OnPlay<T>(this T aTween, TweenCallback aAction) where T : Tween
		{
			aTween.m_OnPlay = aAction;
			return aTween;
		}

		public static T OnComplete<T>(this T aTween, TweenCallback aAction) where T : Tween
		{
			aTween.m_OnComplete = aAction;
			return aTween;
		}

		/// <summary>
		/// This stub adds without checks, unlike DOTween, which refuses to add to a sequence that
		/// has started or is nested, or to add a tween that is already in a sequence.
		/// </summary>
		public static Sequence Append(this Sequence aSequence, Tween aTween)
		{
			return aSequence.Add(aSequence.m_Duration, aTween, null);
		}

		public static Sequence Join(this Sequence aSequence, Tween aTween)
		{
			return aSequence.Add(aSequence.m_LastPosition, aTween, null);
		}

		public static Sequence Insert(this Sequence aSequence, float aAtPosition, Tween aTween)
		{
			return aSequence.Add(aAtPosition, aTween, null);
		}

		public static Sequence AppendInterval(this Sequence aSequence, float aInterval)
		{
			aSequence.m_LastPosition = aSequence.m_Duration;
			aSequence.m_Duration += aInterval;
			return aSequence;
		}

		public static Sequence PrependInterval(this Sequence aSequence, float aInterval)
		{
			foreach (Sequence.Item item in aSequence.m_Items)
			{
				item.m_Position += aInterval;
			}
			aSequence.m_LastPosition += aInterval;
			aSequence.m_Duration += aInterval;
			return aSequence;
		}

		public static Sequence AppendCallback(this Sequence aSequence, TweenCallback aCallback)
		{
			return aSequence.Add(aSequence.m_Duration, null, aCallback);
		}

		public static Sequence InsertCallback(this Sequence aSequence, float aAtPosition, TweenCallback aCallback)
		{
			return aSequence.Add(aAtPosition, null, aCallback);
		}
	}
}
