/*
 * Scores loot for the AI: the weight when the target is the configured loot type and the executor
 * is among the leading characters of the predicted state, otherwise 0.
 */
using System;
using System.Linq;

namespace com.garrarel.coltexpress
{
    class ConditionActionTargetLootIsOfTypeAndExecutantIsLeader : AIActionCondition<ELootType>
    {
        private ELootType m_lootType;

        public ConditionActionTargetLootIsOfTypeAndExecutantIsLeader(int weight, ELootType lootType)
            : base(weight)
        {
            m_lootType = lootType;
        }

        public override int Evaluate(AIGameState state, ECharacter executor, ELootType target)
        {
            if (target != m_lootType) return 0;
            if (state.GetLeadingCharacters().Contains(executor)) return Weight;
            return 0;
        }
    }
}
