/*
 * Scores a position target with the weight when the Marshal is in the same wagon, on either floor;
 * with no Marshal in the predicted state it scores 0.
 */
namespace com.garrarel.coltexpress
{
    class ConditionActionTargetWagonHasMarshal : AIActionCondition<CharacterPosition>
    {
        public ConditionActionTargetWagonHasMarshal(int weight)
            : base(weight)
        {

        }

        public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
        {
            if (state.MarshallPos == null) return 0;
            return state.MarshallPos.WagonIndex == target.WagonIndex ? Weight : 0;
        }
    }
}
