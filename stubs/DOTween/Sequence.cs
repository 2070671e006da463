// Stand-in for DOTween's DG.Tweening.Sequence: tweens, intervals and callbacks laid out on one timeline.
using System.Collections.Generic;

namespace DG.Tweening
{
	public sealed class Sequence : Tween
	{
		internal sealed class Item
		{
			public float m_Position;
			public Tween m_Tween;
			public TweenCallback m_Callback;
		}

		internal readonly List<Item> m_Items = new List<Item>();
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
	}
}
