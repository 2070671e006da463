namespace com.garrarel.coltexpress
{
    class ConditionActionTargetPosIsCloserToLocomotiveThanExecutantAndDjangoChapter3 : AIActionCondition<CharacterPosition>
    {
        public ConditionActionTargetPosIsCloserToLocomotiveThanExecutantAndDjangoChapter3(int weight)
            : base(weight)
        {

        }

        public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
        {
            // Change the wagon choice for Django on the chapter 3 solo on the Story mod
            // to make it more realistic in term of gameplay
            // Detail:
            // The condition is apply only on the chapter 3 for the Dajango character in story mode
            // the target wagon must be nearest the locomotive than the executant character

            // BE CAREFULL VALUE IN SCENARIO MODE IS H4RDC0DED

            if (Game.Instance.Setup.GameMode != EGameMode.Story) return 0;
            // A null position means the executor is off the board, so the condition cannot apply.
            var executantposition = state.CharacterPositions[executor];
            if (executantposition == null) return 0;
            // Lower wagon index is treated as closer to the locomotive; equal or higher indexes
            // score zero.
            if (target.WagonIndex >= executantposition.WagonIndex) return 0;
            var chapter = TemplateManager.Instance.GetTemplate<templates.Character.TCharacter>(Game.Instance.Setup.StoryTemplate.characterToPlay);
            // CurrentChapterIndex is zero-based here, so 2 is the third chapter; both checks must
            // pass.
            if (Game.Instance.Setup.CurrentChapterIndex != 2 || chapter.character != 2) return 0;
            return Weight;
        }
    }
}
