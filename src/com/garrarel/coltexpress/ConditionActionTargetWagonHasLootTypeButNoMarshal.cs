/*
 * Scores a position target with the weight when its wagon holds loot of m_lootType on the inside
 * floor and the Marshal is in another wagon.
 */
namespace com.garrarel.coltexpress
{
    class ConditionActionTargetWagonHasLootTypeButNoMarshal : AIActionCondition<CharacterPosition>
    {
        private ELootType m_lootType;

        public ConditionActionTargetWagonHasLootTypeButNoMarshal(int weight, ELootType lootType)
            : base(weight)
        {
            m_lootType = lootType;
        }

        public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
        {
            if (state.MarshallPos != null)
            {
                // Only the wagon is compared, so the Marshal's presence zeroes the target whatever
                // floor it is on.
                if (state.MarshallPos.WagonIndex == target.WagonIndex) return 0;
            }
            // Checked before LootsPositionOnTrain is indexed, so off-train indexes score 0.
            if (!com.garrarel.coltexpress.Game.Instance.Logic.Train.WagonIndexIsOnTrain(target.WagonIndex)) return 0;
            var idx = state.LootsPositionOnTrain[target.WagonIndex].FindIndex(x => x.Loot == m_lootType && x.Floor == EWagonHeightLayer.Inside);
            return (idx >= 0) ? Weight : 0;
        }
    }
}
