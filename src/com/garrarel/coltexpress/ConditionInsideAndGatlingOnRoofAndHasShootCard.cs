using System.Collections.Generic;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ConditionInsideAndGatlingOnRoofAndHasShootCard : AICardCondition
	{
		public ConditionInsideAndGatlingOnRoofAndHasShootCard(int weight) : base(weight)
		{
		}

		/// <summary>
		/// Scores when the executioner is inside a wagon whose roof carries a gatling gun and holds
		/// a Shoot card.
		/// </summary>
		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition position = state.CharacterPositions[executioner];
			if (position == null || position.IsOnTop)
			{
				return 0;
			}
			List<Wagon> wagons = MonoSingleton<Game>.Instance.Logic.Train.Wagons;
			if (position.WagonIndex < 0 || position.WagonIndex >= wagons.Count || !wagons[position.WagonIndex].HasGatlingGun)
			{
				return 0;
			}
			return MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executioner, false).Hand.HasCard(EActionType.Shoot) ? Weight : 0;
		}
	}
}
