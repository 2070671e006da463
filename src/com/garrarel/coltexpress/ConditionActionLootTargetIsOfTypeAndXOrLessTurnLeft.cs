/*
 * Holds two loot-type conditions used to score loot targets. The base gives the weight when the
 * target matches a set type, optionally only in one game mode. The derived one also requires the
 * current round to be near its end.
 */
using UnityEngine;

namespace com.garrarel.coltexpress
{
    class ConditionActionLootTargetIsOfType : AIActionCondition<ELootType>
    {
        private ELootType m_lootType;
        private EGameMode m_gameMode;
        public ConditionActionLootTargetIsOfType(int weight, ELootType lootType, EGameMode mode = EGameMode.None)
            : base(weight)
        {
            m_lootType = lootType;
            m_gameMode = mode;
        }

        public override int Evaluate(AIGameState state, ECharacter executor, ELootType target)
        {
            // EGameMode.None means the condition applies in every mode.
            if(m_gameMode != EGameMode.None )
            {
                if(m_gameMode != Game.Instance.Setup.GameMode)
                {
                    return 0;
                }
            }
        
            return (target == m_lootType) ? Weight : 0;
        }

    }

    class ConditionLootTargetIsOfTypeAndXOrLessTurnLeft : ConditionActionLootTargetIsOfType
    {
        private int m_turnLeft;

        public ConditionLootTargetIsOfTypeAndXOrLessTurnLeft(int weight, ELootType lootType, int turnLeft)
            :base(weight, lootType)
        {
            m_turnLeft = turnLeft;
        }
        public override int Evaluate(AIGameState state, ECharacter executor, ELootType target)
        {
            // Read from the live game, not the predicted state. With StepCount 5 and
            // CurrentStepIndex 3, turnLeft is 2, so m_turnLeft 2 passes and m_turnLeft 1 gives 0.
            int turnLeft = Game.Instance.Logic.CurrentRound.StepCount - Game.Instance.Logic.CurrentStepIndex;
            if (turnLeft > m_turnLeft) return 0;
            return base.Evaluate(state, executor, target);
        }
    }
}
