namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal met as soon as the loot targetCharacter holds is worth intTargets[0] dollars in total
	/// (best-shot award left out). intTargets[1] is the 0-based index of the last round in which it
	/// may be reached: the goal fails when the next round begins short of it. Without
	/// intTargets[1], or with -1, there is no deadline and it fails only when evaluated short.
	/// </summary>
	public class ObjGetLootValueByRound : StoryObjective
	{
		private Player m_TargetPlayer;
		private int m_Value;
		private int m_RoundIndex;

		public ObjGetLootValueByRound(templates.Story.Objective def) : base(def)
		{
			m_TargetPlayer = Game.Instance.Logic.GetPlayerWithCharacter((ECharacter)def.targetCharacter, true);
			m_Value = def.intTargets[0];
			m_RoundIndex = def.intTargets.Count > 1 ? def.intTargets[1] : -1;
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			return HasReachedValue() ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
		}

		private bool HasReachedValue()
		{
			return m_TargetPlayer.GetTotalLootValue(false) >= m_Value;
		}

		protected override void OnRoundBegin(Round round)
		{
			if (HasReachedValue())
			{
				Status = EObjectiveStatus.Success;
				RaisedOnObjectiveCompleted();
			}
			else if (m_RoundIndex != -1 && m_RoundIndex < Game.Instance.Logic.CurrentRoundIndex)
			{
				Status = EObjectiveStatus.Failed;
				RaisedOnObjectiveCompleted();
			}
		}

		protected override void RegisterEvents()
		{
			m_TargetPlayer.OnLootGained += OnLootGainedHandler;
		}

		protected override void UnregisterEvents()
		{
			m_TargetPlayer.OnLootGained -= OnLootGainedHandler;
		}

		private void OnLootGainedHandler(Player aPlayer, LootData aLootData)
		{
			if (HasReachedValue())
			{
				Status = EObjectiveStatus.Success;
				RaisedOnObjectiveCompleted();
			}
		}
	}
}
