/*
 * Scores loot for the AI: a VolleyGun earns the weight when the executor's player, looked up in
 * the live game, has the configured AI game style. Any other loot or style scores 0.
 */
namespace com.garrarel.coltexpress
{
    class ConditionActionLootTargetIsPrototypeAndExecutantisBrawler : AIActionCondition<ELootType>
    {
        private EAIGameStyle m_gameStyle;

        public ConditionActionLootTargetIsPrototypeAndExecutantisBrawler(int weight, EAIGameStyle style)
            : base(weight)
        {
            m_gameStyle = style;
        }

        public override int Evaluate(AIGameState state, ECharacter executor, ELootType target)
        {
            if (target != ELootType.VolleyGun) return 0;

            if (com.garrarel.coltexpress.Game.Instance.Logic.GetPlayerWithCharacter(executor).GameStyle == m_gameStyle) return Weight;
            return 0;
        }
    }
}
