/*
 * Scores a shooting target by the crowd at its spot. Every positioned character on the same wagon
 * and floor is counted, including the target itself and the executor if present.
 */
using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
    public class ConditionShootTargetWagonHasTwoOrMoreOpponent : AIActionCondition<BaseController>
    {
        private bool m_perOpponent;
        public ConditionShootTargetWagonHasTwoOrMoreOpponent(int weight, bool perOpponent)
            : base(weight)
        {
            m_perOpponent = perOpponent;
        }

        public override int Evaluate(AIGameState state, ECharacter executor, BaseController target)
        {
            if (!state.CharacterPositions.ContainsKey(target.Character)) return 0;

            var count = 0;
            var targetPosition = state.CharacterPositions[target.Character];
            if (targetPosition == null) return 0;
            EWagonHeightLayer layer = targetPosition.Floor;
            foreach (KeyValuePair<ECharacter, CharacterPosition> character in state.CharacterPositions)
            {
                if (character.Value == null) continue;
                if (character.Value.Floor != layer) continue;
                if (character.Value.WagonIndex == targetPosition.WagonIndex) count++;
            }

            // Per-opponent mode gives 60 minus count times weight: with weight 10, the target
            // alone gives 50 and three present give 30. Otherwise the score is 60 minus the weight
            // once two or more are counted, else 0.
            if (m_perOpponent) return (60 - (count * Weight));
            return (count >= 2) ? (60 - Weight) : 0;
        }
    }
}
