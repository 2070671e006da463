using UnityEngine;

namespace com.garrarel.coltexpress
{
    public class ConditionActionTargetHasShotExecutioner : AIActionCondition<BaseController>
    {
        public ConditionActionTargetHasShotExecutioner(int weight)
            : base(weight)
        {
        }

        public override int Evaluate(AIGameState state, ECharacter executor, BaseController target)
        {
            // Always 0, so its weight never affects the ranking.
            return 0;
        }
    }
}
