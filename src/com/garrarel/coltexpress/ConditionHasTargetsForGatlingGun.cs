using System.Collections.Generic;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ConditionHasTargetsForGatlingGun : AICardCondition
	{
		private bool m_hasTargets;

		/// <summary>
		/// With hasTargets false the condition scores a manned gun that has nobody to hit.
		/// </summary>
		public ConditionHasTargetsForGatlingGun(int weight, bool hasTargets) : base(weight)
		{
			m_hasTargets = hasTargets;
		}

		/// <summary>
		/// Only an executioner on the roof of a gatling wagon can fire the gun.
		/// </summary>
		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition position = state.CharacterPositions[executioner];
			if (position == null || !position.IsOnTop)
			{
				return 0;
			}
			List<Wagon> wagons = MonoSingleton<Game>.Instance.Logic.Train.Wagons;
			if (position.WagonIndex < 0 || position.WagonIndex >= wagons.Count || !wagons[position.WagonIndex].HasGatlingGun)
			{
				return 0;
			}
			// The gun's target search reads every position, so characters off the train are left out.
			Dictionary<ECharacter, CharacterPosition> positions = new Dictionary<ECharacter, CharacterPosition>();
			foreach (KeyValuePair<ECharacter, CharacterPosition> other in state.CharacterPositions)
			{
				if (other.Value != null)
				{
					positions.Add(other.Key, other.Value);
				}
			}
			bool hasTargets = ActionShootGatlingGun.GetPossibleTargets(positions, executioner).Count > 0;
			return hasTargets == m_hasTargets ? Weight : 0;
		}
	}
}
