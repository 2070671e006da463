/*
 * Scores a position target by the other characters in its wagon in the predicted state, on either
 * floor, skipping the executor and characters with no position.
 */
using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
    public class ConditionActionTargetWagonHasOpponent : AIActionCondition<CharacterPosition>
    {
        private bool m_applyWeightPerOpponent;
        public ConditionActionTargetWagonHasOpponent(int weight, bool perOpponent)
            : base(weight)
        {
            m_applyWeightPerOpponent = perOpponent;
        }

        public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
        {
            var count = 0;
            foreach (KeyValuePair<ECharacter, CharacterPosition> character in state.CharacterPositions)
            {
                if (character.Key == executor) continue;
                if (character.Value == null) continue;
                if (character.Value.WagonIndex == target.WagonIndex)
                {
                    // Per-opponent mode sums the weight, so two others with weight 5 give 10;
                    // otherwise the first match returns the weight once.
                    if (m_applyWeightPerOpponent) count += Weight;
                    else return Weight;
                }
            }
            return count;
        }
    }
}
