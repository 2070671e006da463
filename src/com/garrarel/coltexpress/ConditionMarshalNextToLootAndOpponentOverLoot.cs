/*
 * Evaluate walks the marshal's two neighbouring wagons and asks HasLootInside and then
 * HasOpponentOnRoof of each. Both must hold for the same wagon before the weight is returned.
 * Without a marshal position the score is zero.
 */
using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
	public class ConditionMarshalNextToLootAndOpponentOverLoot : AICardCondition
	{
		private ELootType m_loot;

		public ConditionMarshalNextToLootAndOpponentOverLoot(int weight, ELootType loot) : base(weight)
		{
			m_loot = loot;
		}

		/// <summary>
		/// Scores when a wagon next to the marshal holds the loot inside and an opponent stands on
		/// that wagon's roof.
		/// </summary>
		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			if (state.MarshallPos == null)
			{
				return 0;
			}
			// A step of 2 visits only the indices one below and one above the marshal, which skips
			// his own wagon. With the marshal in wagon 0, indices -1 and 1 are checked.
			for (int wagonIndex = state.MarshallPos.WagonIndex - 1; wagonIndex <= state.MarshallPos.WagonIndex + 1; wagonIndex += 2)
			{
				if (HasLootInside(state, wagonIndex) && HasOpponentOnRoof(state, executioner, wagonIndex))
				{
					return Weight;
				}
			}
			return 0;
		}

		private bool HasLootInside(AIGameState state, int wagonIndex)
		{
			List<AIGameState.LootAndLayer> loots;
			// Wagons missing from the loot map, including indices past either end, count as
			// holding nothing.
			if (!state.LootsPositionOnTrain.TryGetValue(wagonIndex, out loots))
			{
				return false;
			}
			for (int i = 0; i < loots.Count; i++)
			{
				if (loots[i].Loot == m_loot && loots[i].Floor == EWagonHeightLayer.Inside)
				{
					return true;
				}
			}
			return false;
		}

		private static bool HasOpponentOnRoof(AIGameState state, ECharacter executioner, int wagonIndex)
		{
			foreach (KeyValuePair<ECharacter, CharacterPosition> other in state.CharacterPositions)
			{
				// The executioner and characters with null positions (off the train) are skipped.
				if (other.Key != executioner && other.Value != null && other.Value.IsOnTop && other.Value.WagonIndex == wagonIndex)
				{
					return true;
				}
			}
			return false;
		}
	}
}
