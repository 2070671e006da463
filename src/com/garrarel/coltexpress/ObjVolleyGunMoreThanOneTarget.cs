/*
 * Story objective that succeeds the first time the selected character fires the volley gun at two
 * or more distinct characters in a single shot. Nothing in this class ever sets it to Failed.
 */
namespace com.garrarel.coltexpress
{
    public class ObjVolleyGunMoreThanOneTarget : StoryObjective
    {
        public ObjVolleyGunMoreThanOneTarget(com.garrarel.coltexpress.templates.Story.Objective def) : base(def)
        {

        }

        protected override EObjectiveStatus EvaluateForCompletion()
        {
            // Reports Success only once OnActionCompleted has set it, and otherwise Incomplete.
            return (Status == EObjectiveStatus.Success ? EObjectiveStatus.Success : EObjectiveStatus.Incomplete);
        }

        protected override void OnActionCompleted(ActionData data)
        {
            if (data.Owner != BelmeZa.MonoSingleton<Game>.Instance.Setup.SelectedCharacter)
            {
                return;
            }

            if (data.ActionType == EActionType.ShootVolleyGun && HasMultipleTargets(data.TargetCharacters))
            {
                this.Status = EObjectiveStatus.Success;

                RaisedOnObjectiveCompleted();
            }
        }

        private bool HasMultipleTargets(System.Collections.Generic.List<ECharacter> characters)
        {
            // Returns true as soon as any entry differs from the first, so repeats of one
            // character don't count. Example: [A, A] gives false, and [A, A, B] gives true.
            if (characters.Count <= 1)
            {
                return false;
            }
            ECharacter character = characters[0];
            for (int i = 1; i < characters.Count; i++)
            {

                if (characters[i] != character)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
