/*
 * Scores Weight when the executioner's controller has a given attribute, stands in an end wagon of
 * the train and shares that wagon with at least one other character; each failed check returns 0
 * before the next is tried.
 */
using System.Collections.Generic;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ConditionOnLastCarAndOpponentInWagonAndHasAttribute : AICardCondition
	{
		private ECharacterAttribute m_attribute;

		public ConditionOnLastCarAndOpponentInWagonAndHasAttribute(int weight, ECharacterAttribute attribute) : base(weight)
		{
			m_attribute = attribute;
		}

		/// <summary>
		/// Either end car of the train counts as the last car.
		/// </summary>
		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			if (!MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executioner, false).Controller.AttributeSystem.HasAttribute(m_attribute))
			{
				return 0;
			}
			CharacterPosition position = state.CharacterPositions[executioner];
			if (position == null)
			{
				return 0;
			}
			// Index 0 and Train.LastWagonIndex are the two ends; e.g. with LastWagonIndex 4,
			// wagons 0 and 4 pass and 1 to 3 fail.
			if (position.WagonIndex != 0 && position.WagonIndex != MonoSingleton<Game>.Instance.Logic.Train.LastWagonIndex)
			{
				return 0;
			}
			foreach (KeyValuePair<ECharacter, CharacterPosition> other in state.CharacterPositions)
			{
				// Floor is ignored: another character on the roof or inside of the same wagon both
				// count.
				if (other.Key != executioner && other.Value != null && other.Value.WagonIndex == position.WagonIndex)
				{
					return Weight;
				}
			}
			return 0;
		}
	}
}
