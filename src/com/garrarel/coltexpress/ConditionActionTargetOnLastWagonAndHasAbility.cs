/*
 * Scores a character target for the AI by whether it stands at either end of the live train.
 */
namespace com.garrarel.coltexpress
{
    public class ConditionActionTargetOnLastWagonAndHasAbility : AIActionCondition<BaseController>
    {
        private ECharacterAttribute m_ability;

        public ConditionActionTargetOnLastWagonAndHasAbility(int weight, ECharacterAttribute ability)
            : base(weight)
        {
            m_ability = ability;
        }

        public override int Evaluate(AIGameState state, ECharacter executor, BaseController target)
        {
            // The Deputy returns the weight before the ability check, so it scores even for
            // executors without m_ability.
            if (target.Character == ECharacter.Deputy) return Weight;
            if (!com.garrarel.coltexpress.Game.Instance.Logic.Desperados[executor].AttributeSystem.HasAttribute(m_ability)) return 0;
            int wagonsNb = com.garrarel.coltexpress.Game.Instance.Logic.Train.Wagons.Count;
            var targetPosition = state.CharacterPositions[target.Character];
            if (targetPosition == null) return 0;
            int idx = targetPosition.WagonIndex;
            // Both the first and the last index count: with 5 wagons, targets in wagon 0 or 4
            // score the weight.
            if (idx == 0 || idx == wagonsNb - 1) return Weight;
            return 0;
        }
    }
}
