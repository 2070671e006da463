/*
 * Finds the marshal's wagon in the loot map and checks it for the configured loot type. It then
 * looks for an opponent of the executioner on that wagon's roof. Both must hold for the weight to
 * be returned.
 */
using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
	public class ConditionMarshalWithLootTypeAndOpponentOnTop : AICardCondition
	{
		private ELootType m_loot;

		public ConditionMarshalWithLootTypeAndOpponentOnTop(int weight, ELootType loot) : base(weight)
		{
			m_loot = loot;
		}

		/// <summary>
		/// Scores when the marshal's wagon holds the loot and an opponent is on its roof.
		/// </summary>
		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			// With no marshal, or no loot entry for his wagon, the check ends before the indexer
			// below is reached.
			if (state.MarshallPos == null || !state.LootsPositionOnTrain.ContainsKey(state.MarshallPos.WagonIndex))
			{
				return 0;
			}
			bool hasLoot = false;
			List<AIGameState.LootAndLayer> loots = state.LootsPositionOnTrain[state.MarshallPos.WagonIndex];
			// The floor is ignored here, so loot inside or on the roof both count. The first match
			// is enough.
			for (int i = 0; i < loots.Count; i++)
			{
				if (loots[i].Loot == m_loot)
				{
					hasLoot = true;
					break;
				}
			}
			if (!hasLoot)
			{
				return 0;
			}
			foreach (KeyValuePair<ECharacter, CharacterPosition> other in state.CharacterPositions)
			{
				// Null positions belong to characters off the train and are skipped. The
				// executioner itself never counts.
				if (other.Key != executioner && other.Value != null && other.Value.IsOnTop && other.Value.WagonIndex == state.MarshallPos.WagonIndex)
				{
					return Weight;
				}
			}
			return 0;
		}
	}
}
