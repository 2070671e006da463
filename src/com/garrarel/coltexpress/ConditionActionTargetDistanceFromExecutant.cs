/*
 * Scores a character target by its closeness to the executor: 40 minus the wagon gap times the
 * weight. With weight 10, the same wagon gives 40, two wagons apart 20 and five apart -10.
 */
using UnityEngine;

namespace com.garrarel.coltexpress
{
    public class ConditionActionTargetDistanceFromExecutant : AIActionCondition<BaseController>
    {
        public ConditionActionTargetDistanceFromExecutant(int weight)
            : base(weight)
        {

        }

        public override int Evaluate(AIGameState state, ECharacter executor, BaseController target)
        {
            if (target.Position == null) return 0;
            // The target's live position must be on the train, even for characters whose wagon is
            // later read from the predicted state.
            if (!com.garrarel.coltexpress.Game.Instance.Logic.Train.WagonIndexIsOnTrain(target.Position.WagonIndex)) return 0;
            var executorPosition = state.CharacterPositions[executor];
            if (executorPosition == null) return 0;
            if (!com.garrarel.coltexpress.Game.Instance.Logic.Train.WagonIndexIsOnTrain(executorPosition.WagonIndex)) return 0;
            int targetWagonIndex = 0;
            int bias = 40;
            // The Deputy's wagon comes from the controller's live position; other characters are
            // read from the predicted state.
            if (target.Character == ECharacter.Deputy)
            {
                targetWagonIndex = target.Position.WagonIndex;
            }
            else
            {
                var targetPosition = state.CharacterPositions[target.Character];
                if (targetPosition == null) return 0;
                targetWagonIndex = targetPosition.WagonIndex;
            }
            int idDif = Mathf.Abs(executorPosition.WagonIndex - targetWagonIndex);
            return (bias - (idDif * Weight));
        }
    }
}
