namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal met once targetCharacter has gained intTargets[0] loots (items of any type, by any
	/// means) since the goal became active; loot held before does not count and loot lost later is
	/// not taken off. Fails when evaluated short of that.
	/// </summary>
	public class ObjCharacterGetLootAmount : StoryObjective
	{
		private Player m_TargetPlayer;
		private int m_AmountRequired;
		private int m_AmountGained;

		public ObjCharacterGetLootAmount(templates.Story.Objective def) : base(def)
		{
			m_TargetPlayer = Game.Instance.Logic.GetPlayerWithCharacter((ECharacter)def.targetCharacter, true);
			m_AmountRequired = def.intTargets[0];
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			return m_AmountGained >= m_AmountRequired ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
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
			m_AmountGained++;
			if (m_AmountGained >= m_AmountRequired)
			{
				Status = EObjectiveStatus.Success;
				RaisedOnObjectiveCompleted();
			}
		}
	}
}
