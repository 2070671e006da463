/*
 * Scores Weight when the executioner stands on a roof, a neighbouring wagon of the live train has
 * no roof, and ActionPunch finds at least one target among the AI state's positions.
 */
using System.Collections.Generic;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ConditionOnRooofAndPunchTargetAvailableAndAdjacentToFlatBed : AICardCondition
	{
		public ConditionOnRooofAndPunchTargetAvailableAndAdjacentToFlatBed(int weight) : base(weight)
		{
		}

		/// <summary>
		/// A flatbed is a wagon without a roof.
		/// </summary>
		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition position = state.CharacterPositions[executioner];
			if (position == null || !position.IsOnTop)
			{
				return 0;
			}
			List<Wagon> wagons = MonoSingleton<Game>.Instance.Logic.Train.Wagons;
			bool adjacentToFlatBed = false;
			// Steps by 2 so only index - 1 and index + 1 are visited; neighbours out of range are
			// skipped, e.g. from wagon 0 only wagon 1 is checked.
			for (int index = position.WagonIndex - 1; index <= position.WagonIndex + 1; index += 2)
			{
				if (index >= 0 && index < wagons.Count && !wagons[index].HasRoof)
				{
					adjacentToFlatBed = true;
				}
			}
			if (!adjacentToFlatBed)
			{
				return 0;
			}
			return ActionPunch.GetPossiblesTargets(state.CharacterPositions, executioner).Count > 0 ? Weight : 0;
		}
	}
}
