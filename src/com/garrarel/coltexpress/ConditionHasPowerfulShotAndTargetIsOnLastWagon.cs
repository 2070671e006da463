/*
 * Scores when the executioner's desperado has PowerfullShot and a possible shoot target stands in
 * an end wagon, either index 0 or the last wagon index.
 */
using System.Collections.Generic;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ConditionHasPowerfulShotAndTargetIsOnLastWagon : AICardCondition
	{
		public ConditionHasPowerfulShotAndTargetIsOnLastWagon(int weight) : base(weight)
		{
		}

		/// <summary>
		/// A powerful shot pushes its target one wagon further, off the train from either end car.
		/// </summary>
		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			if (!MonoSingleton<Game>.Instance.Logic.Desperados[executioner].AttributeSystem.HasAttribute(ECharacterAttribute.PowerfullShot))
			{
				return 0;
			}
			int lastWagonIndex = MonoSingleton<Game>.Instance.Logic.Train.LastWagonIndex;
			List<BaseController> targets = ActionShoot.GetPossibleTargets(state.CharacterPositions, executioner);
			for (int i = 0; i < targets.Count; i++)
			{
				// The simulated position is used first. A target missing from the state falls back
				// to its controller's live Position.
				CharacterPosition position;
				if (!state.CharacterPositions.TryGetValue(targets[i].Character, out position))
				{
					position = targets[i].Position;
				}
				// Example with LastWagonIndex 4: a target in wagon 0 or wagon 4 scores, but one in
				// wagon 2 does not.
				if (position != null && (position.WagonIndex == 0 || position.WagonIndex == lastWagonIndex))
				{
					return Weight;
				}
			}
			return 0;
		}
	}
}
