/*
 * Scores a position target by the loot in its wagon in the predicted state; a wagon index off the
 * live train scores the weight outright.
 */
namespace com.garrarel.coltexpress
{
    class ConditionActionTargetWagonHasNoLoot : AIActionCondition<CharacterPosition>
    {
        private EWagonHeightLayer m_floor;

        public ConditionActionTargetWagonHasNoLoot(int weight, EWagonHeightLayer floor = EWagonHeightLayer.Inside)
            : base(weight)
        {
            m_floor = floor;
        }

        public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
        {
            // not on train zero loot
            if (!com.garrarel.coltexpress.Game.Instance.Logic.Train.WagonIndexIsOnTrain(target.WagonIndex))
            {
                return Weight;
            }

            var loots = state.LootsPositionOnTrain[target.WagonIndex];
            if (m_floor == EWagonHeightLayer.Inside)
            {
                // not floor previous behaviors
                if (loots.Count == 0) return Weight;
                return 0;
            }

            // For any floor other than Inside, the weight is returned as soon as one loot lies on
            // m_floor, and 0 when none does.
            for (int i = 0; i < loots.Count; i++)
            {
                if (loots[i].Floor == m_floor)
                {
                    return Weight;
                }
            }

            return 0;
        }
    }
}
