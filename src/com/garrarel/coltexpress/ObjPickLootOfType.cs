namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal met as soon as targetCharacter gains a loot of the type in intTargets[0] (an ELootType),
	/// by any means: looting, a punch, a round event. Fails when evaluated if that never happened.
	/// </summary>
	public class ObjPickLootOfType : StoryObjective
	{
		private Player m_TargetPlayer;
		private ELootType m_LootType;

		public ObjPickLootOfType(templates.Story.Objective def) : base(def)
		{
			m_TargetPlayer = Game.Instance.Logic.GetPlayerWithCharacter((ECharacter)def.targetCharacter, true);
			m_LootType = (ELootType)def.intTargets[0];
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			return Status == EObjectiveStatus.Success ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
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
			if (aLootData.LootType == m_LootType)
			{
				Status = EObjectiveStatus.Success;
				RaisedOnObjectiveCompleted();
			}
		}
	}
}
