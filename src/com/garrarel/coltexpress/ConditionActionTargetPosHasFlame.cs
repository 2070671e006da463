/*
 * Scores a position target with the weight when it lies inside a wagon listed as on fire in the
 * predicted state; roof positions always score 0.
 */
using System;
using System.Linq;

namespace com.garrarel.coltexpress
{
    class ConditionActionTargetPosHasFlame : AIActionCondition<CharacterPosition>
    {
        public ConditionActionTargetPosHasFlame(int weight)
            : base(weight)
        {

        }

        public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
        {
            if (target.IsOnTop) return 0;
            return state.WagonOnFire.Contains(target.WagonIndex) ? Weight : 0;
        }
    }
}
