/*
 * Scores when the executioner's player holds the configured card and the configured loot type lies
 * on the floor opposite the executioner, in the same wagon.
 */
using System.Collections.Generic;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ConditionClimbDestinationHasLootAndCardInHand : AICardCondition
	{
		private ELootType m_loot;

		private EActionType m_card;

		public ConditionClimbDestinationHasLootAndCardInHand(int weight, ELootType loot, EActionType card) : base(weight)
		{
			m_loot = loot;
			m_card = card;
		}

		/// <summary>
		/// The climb destination is the other floor of the executioner's wagon.
		/// </summary>
		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition position = state.CharacterPositions[executioner];
			// A character off the train, or a wagon with no loot entry, scores zero before the
			// hand is read.
			if (position == null || !state.LootsPositionOnTrain.ContainsKey(position.WagonIndex))
			{
				return 0;
			}
			if (!MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executioner, false).Hand.HasCard(m_card))
			{
				return 0;
			}
			// Example: from the roof (IsOnTop) the search looks for loot inside, and from inside
			// it looks on the roof.
			EWagonHeightLayer destination = position.IsOnTop ? EWagonHeightLayer.Inside : EWagonHeightLayer.Roof;
			List<AIGameState.LootAndLayer> loots = state.LootsPositionOnTrain[position.WagonIndex];
			for (int i = 0; i < loots.Count; i++)
			{
				if (loots[i].Loot == m_loot && loots[i].Floor == destination)
				{
					return Weight;
				}
			}
			return 0;
		}
	}
}
