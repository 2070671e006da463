/*
 * Scores a position target with the weight when its wagon index lies outside the live train, for
 * example below 0 or from 4 up with 4 wagons; positions on the train score 0.
 */
using System;
using System.Linq;

namespace com.garrarel.coltexpress
{
    class ConditionActionTargetIsOffTrain : AIActionCondition<CharacterPosition>
    {
        public ConditionActionTargetIsOffTrain(int weight)
            : base(weight)
        {

        }

        public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
        {
            if(target.WagonIndex < 0 || target.WagonIndex >= Game.Instance.Logic.Train.Wagons.Count)
            {
                return Weight;
            }
            return 0;
        }
    }
}
