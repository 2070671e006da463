using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ConditionPunchOnLastCarAndOpponentKnockOff : AICardCondition
	{
		public ConditionPunchOnLastCarAndOpponentKnockOff(int weight) : base(weight)
		{
		}

		/// <summary>
		/// On either end car a punched opponent can be knocked off the train.
		/// </summary>
		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition position = state.CharacterPositions[executioner];
			if (position == null)
			{
				return 0;
			}
			if (position.WagonIndex != 0 && position.WagonIndex != MonoSingleton<Game>.Instance.Logic.Train.LastWagonIndex)
			{
				return 0;
			}
			return ActionPunch.GetPossiblesTargets(state.CharacterPositions, executioner).Count > 0 ? Weight : 0;
		}
	}
}
