namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Judged only when evaluated: met if the selected character then holds strictly more loots of
	/// the type in intTargets[0] (an ELootType, counted in items) than targetCharacter, failed
	/// otherwise.
	/// </summary>
	public class ObjGetMoreLootTypeThanChar : StoryObjective
	{
		private ECharacter m_Rival;
		private ELootType m_LootType;

		public ObjGetMoreLootTypeThanChar(templates.Story.Objective def) : base(def)
		{
			m_Rival = (ECharacter)def.targetCharacter;
			m_LootType = (ELootType)def.intTargets[0];
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			int ownCount = Game.Instance.Logic.GetPlayerWithCharacter(Game.Instance.Setup.SelectedCharacter, true).CountLoot(m_LootType);
			int rivalCount = Game.Instance.Logic.GetPlayerWithCharacter(m_Rival, true).CountLoot(m_LootType);
			return ownCount > rivalCount ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
		}
	}
}
