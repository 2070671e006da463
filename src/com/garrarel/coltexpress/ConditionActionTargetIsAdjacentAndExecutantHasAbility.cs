/*
 * Scores a character target with the full weight only when the executor has m_ability in the live
 * game and the target stands exactly one wagon away. The same wagon, a gap of two or more, and
 * off-train or missing positions all score 0.
 */
using UnityEngine;

namespace com.garrarel.coltexpress
{
    public class ConditionActionTargetIsAdjacentAndExecutantHasAbility : AIActionCondition<BaseController>
    {
        private ECharacterAttribute m_ability;

        public ConditionActionTargetIsAdjacentAndExecutantHasAbility(int weight, ECharacterAttribute ability)
            : base(weight)
        {
            m_ability = ability;
        }

        public override int Evaluate(AIGameState state, ECharacter executor, BaseController target)
        {
            if (!com.garrarel.coltexpress.Game.Instance.Logic.Desperados[executor].AttributeSystem.HasAttribute(m_ability)) return 0;

            var executorPosition = state.CharacterPositions[executor];
            if (executorPosition == null) return 0;
            if (!com.garrarel.coltexpress.Game.Instance.Logic.Train.WagonIndexIsOnTrain(executorPosition.WagonIndex)) return 0;
            int targetWagonIndex = 0;
            // For the Deputy, the wagon is read from the controller's live Position without the
            // on-train check applied to other characters.
            if (target.Character == ECharacter.Deputy)
            {
                targetWagonIndex = target.Position.WagonIndex;
            }
            else
            {
                var targetPosition = state.CharacterPositions[target.Character];
                if (targetPosition == null) return 0;
                if (!com.garrarel.coltexpress.Game.Instance.Logic.Train.WagonIndexIsOnTrain(targetPosition.WagonIndex)) return 0;
                targetWagonIndex = targetPosition.WagonIndex;
            }
            // For example, with the executor in wagon 2, targets in wagons 1 or 3 give Weight,
            // while wagons 2 or 4 give 0.
            int idDif = Mathf.Abs(executorPosition.WagonIndex - targetWagonIndex);
            return (idDif == 1) ? Weight : 0;
        }
    }
}
