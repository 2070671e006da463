/*
 * Scores loot for the AI. An Amulet earns the weight once per Gem the executor holds in the
 * predicted state, so 3 gems with weight 5 give 15; other loot, or no gems, give 0.
 */
using System;
using System.Linq;

namespace com.garrarel.coltexpress
{
    class ConditionActionLootTargetIsAmuletAndExecutantHasGems : AIActionCondition<ELootType>
    {
        public ConditionActionLootTargetIsAmuletAndExecutantHasGems(int weight)
            : base(weight)
        {

        }

        public override int Evaluate(AIGameState state, ECharacter executor, ELootType target)
        {
            if (target != ELootType.Amulet) return 0;
            var gemCount = state.LootsByCharacters[executor].Count(x => (x == ELootType.Gem));
            return gemCount * Weight;
        }
    }
}
