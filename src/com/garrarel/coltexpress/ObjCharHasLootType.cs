namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Judged only when evaluated (end of the chapter or round, or on activation): met if
	/// targetCharacter then holds at least intTargets[1] loots (missing = 1) of the type in
	/// intTargets[0] (an ELootType), failed otherwise.
	/// </summary>
	public class ObjCharHasLootType : StoryObjective
	{
		private ECharacter m_Character;
		private ELootType m_LootType;
		private int m_Count;

		public ObjCharHasLootType(templates.Story.Objective def) : base(def)
		{
			m_Character = (ECharacter)def.targetCharacter;
			m_LootType = (ELootType)def.intTargets[0];
			m_Count = def.intTargets.Count > 1 ? def.intTargets[1] : 1;
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			Player player = Game.Instance.Logic.GetPlayerWithCharacter(m_Character, true);
			return player.CountLoot(m_LootType) >= m_Count ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
		}
	}
}
