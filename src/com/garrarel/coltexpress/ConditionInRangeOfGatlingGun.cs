using System.Collections.Generic;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ConditionInRangeOfGatlingGun : AICardCondition
	{
		public ConditionInRangeOfGatlingGun(int weight) : base(weight)
		{
		}

		/// <summary>
		/// Follows the gun's line of fire: a Left gun hits the roofs of higher wagons, a Right gun
		/// the lower ones, and either hits anyone in the next wagon when it has no roof.
		/// </summary>
		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition position = state.CharacterPositions[executioner];
			if (position == null)
			{
				return 0;
			}
			List<Wagon> wagons = MonoSingleton<Game>.Instance.Logic.Train.Wagons;
			for (int gunIndex = 0; gunIndex < wagons.Count; gunIndex++)
			{
				if (!wagons[gunIndex].HasGatlingGun)
				{
					continue;
				}
				int direction = wagons[gunIndex].GatlingGunDirection == ESide.Left ? 1 : -1;
				int distance = (position.WagonIndex - gunIndex) * direction;
				if (distance > 0 && position.IsOnTop)
				{
					return Weight;
				}
				if (distance == 1 && position.WagonIndex < wagons.Count && !wagons[position.WagonIndex].HasRoof)
				{
					return Weight;
				}
			}
			return 0;
		}
	}
}
