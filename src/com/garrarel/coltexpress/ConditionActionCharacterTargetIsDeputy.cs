/*
 * Scores a character target for the AI: the full weight when the target is the Deputy, 0 for any
 * other character.
 */
using UnityEngine;

namespace com.garrarel.coltexpress
{
    public class ConditionActionCharacterTargetIsDeputy : AIActionCondition<BaseController>
    {
        public ConditionActionCharacterTargetIsDeputy(int weight)
            : base(weight)
        {
        }

        public override int Evaluate(AIGameState state, ECharacter executor, BaseController target)
        {
            if (target.Character == ECharacter.Deputy) return Weight;
            return 0;
        }
    }
}
