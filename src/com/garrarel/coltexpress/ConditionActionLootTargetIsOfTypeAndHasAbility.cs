/*
 * Adds an ability gate to the loot-type condition. The executor's live attribute system must have
 * m_ability or the score is 0; after that the base type check decides, with no game-mode filter.
 */
namespace com.garrarel.coltexpress
{
    class ConditionActionLootTargetIsOfTypeAndHasAbility : ConditionActionLootTargetIsOfType
    {
        private ECharacterAttribute m_ability;

        public ConditionActionLootTargetIsOfTypeAndHasAbility(int weight, ELootType lootType, ECharacterAttribute ability)
            : base(weight, lootType)
        {
            m_ability = ability;
        }

        public override int Evaluate(AIGameState state, ECharacter executor, ELootType target)
        {
            if (!Game.Instance.Logic.Desperados[executor].AttributeSystem.HasAttribute(m_ability)) return 0;
            return base.Evaluate(state, executor, target);
        }
    }
}
