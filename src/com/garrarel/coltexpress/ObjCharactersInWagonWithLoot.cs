namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal met as soon as targetCharacter (ECharacter.None: any bandit in play) stands in the wagon
	/// at index intTargets[0] (0 = locomotive, either floor, not on a horse) while holding a loot of
	/// the type in intTargets[1] (an ELootType; missing or 0 = any loot). Checked after every
	/// action, at each round start and when evaluated; fails when evaluated without it.
	/// </summary>
	public class ObjCharactersInWagonWithLoot : StoryObjective
	{
		private ECharacter m_Character;
		private int m_WagonIndex;
		private ELootType m_LootType;

		public ObjCharactersInWagonWithLoot(templates.Story.Objective def) : base(def)
		{
			m_Character = (ECharacter)def.targetCharacter;
			m_WagonIndex = def.intTargets[0];
			m_LootType = def.intTargets.Count > 1 ? (ELootType)def.intTargets[1] : ELootType.None;
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			return IsCharacterInWagonWithLoot() ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
		}

		protected override void OnActionCompleted(ActionData data)
		{
			CheckCompletion();
		}

		protected override void OnRoundBegin(Round round)
		{
			CheckCompletion();
		}

		private void CheckCompletion()
		{
			if (IsCharacterInWagonWithLoot())
			{
				Status = EObjectiveStatus.Success;
				RaisedOnObjectiveCompleted();
			}
		}

		private bool IsCharacterInWagonWithLoot()
		{
			foreach (PlayerEntity player in Game.Instance.Logic.Players)
			{
				if (m_Character != ECharacter.None && player.Data.Character != m_Character)
				{
					continue;
				}
				CharacterPosition position = player.Controller.Position;
				if (position == null || position.IsOnHorse || position.WagonIndex != m_WagonIndex)
				{
					continue;
				}
				if (m_LootType == ELootType.None ? player.Data.Loots.Count > 0 : player.HasLootOfType(m_LootType))
				{
					return true;
				}
			}
			return false;
		}
	}
}
