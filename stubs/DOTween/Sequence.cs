// Stand-in for DOTween's DG.Tweening.Sequence: tweens, intervals and callbacks laid out on one timeline, played in time order.
using System.Collections.Generic;
using System.Linq;

namespace DG.Tweening
{
	public sealed class Sequence : Tween
	{
		internal sealed class Item
		{
			public float m_Position;
			public Tween m_Tween;
			public TweenCallback m_Callback;
			public bool m_Fired;
		}

		internal List<Item> m_Items = new List<Item>();
		internal float m_LastPosition;

		internal Sequence()
		{
		}

		internal Sequence Add(float aPosition, Tween aTween, TweenCallback aCallback)
		{
			if (aTween != null)
			{
				DOTween.s_Tweens.Remove(aTween);
				aTween.m_ParentSequence = this;
			}
			m_Items.Add(new Item { m_Position = aPosition, m_Tween = aTween, m_Callback = aCallback });
			m_LastPosition = aPosition;
			m_Duration = System.Math.Max(m_Duration, aPosition + (aTween != null ? aTween.m_Duration : 0f));
			return this;
		}

		internal override void Startup()
		{
			m_Items = m_Items.OrderBy(aItem => aItem.m_Position).ToList();
		}

		// Every start and end crossed on the way is visited in turn, so callbacks and nested completions keep their timeline order within one frame.
		internal override void Apply(float aFrom, float aTo, bool aPlaying)
		{
			SortedSet<float> steps = new SortedSet<float> { aTo };
			foreach (Item item in m_Items)
			{
				AddStep(steps, item.m_Position, aFrom, aTo);
				if (item.m_Tween != null)
				{
					AddStep(steps, item.m_Position + item.m_Tween.m_Duration, aFrom, aTo);
				}
			}
			foreach (float step in steps)
			{
				foreach (Item item in m_Items)
				{
					if (!m_Active)
					{
						return;
					}
					if (step < item.m_Position)
					{
						continue;
					}
					if (item.m_Tween != null)
					{
						if (!item.m_Tween.m_Complete)
						{
							item.m_Tween.Goto(step - item.m_Position, aPlaying);
						}
					}
					else if (!item.m_Fired)
					{
						item.m_Fired = true;
						if (aPlaying)
						{
							item.m_Callback?.Invoke();
						}
					}
				}
			}
		}

		private static void AddStep(SortedSet<float> aSteps, float aTime, float aFrom, float aTo)
		{
			if (aTime > aFrom && aTime < aTo)
			{
				aSteps.Add(aTime);
			}
		}
	}
}
