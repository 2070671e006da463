/*
 * Story objective for the selected character that succeeds once their volley gun shots, taken all
 * together, have hit a configured number of distinct characters. It fails when that character has
 * no bullets left before reaching the number.
 */
using System.Collections.Generic;
using BelmeZa;

namespace com.garrarel.coltexpress
{
    public class ObjVolleyGunShootMultipleTarget : StoryObjective
    {
        int targetCountRequired;
        /// <summary>
        /// Distinct characters hit so far. They are gathered across shots and never cleared.
        /// </summary>
        List<ECharacter> m_TargetShot = new List<ECharacter>();

        public ObjVolleyGunShootMultipleTarget(com.garrarel.coltexpress.templates.Story.Objective def) : base(def)
        {
            // The definition must carry at least one int target; an empty list makes this index
            // throw.
            targetCountRequired = def.intTargets[0];
        }

        protected override EObjectiveStatus EvaluateForCompletion()
        {
            return (Status == EObjectiveStatus.Success ? EObjectiveStatus.Success : EObjectiveStatus.Incomplete);
        }

        protected override void OnActionCompleted(ActionData data)
        {
            if (data.Owner != BelmeZa.MonoSingleton<Game>.Instance.Setup.SelectedCharacter)
            {
                return;
            }

            // Because of the short-circuit, HasShotEnoughTargets runs only for volley gun shots,
            // so other actions add nothing to m_TargetShot.
            if (data.ActionType == EActionType.ShootVolleyGun && HasShotEnoughTargets(data.TargetCharacters))
            {
                this.Status = EObjectiveStatus.Success;

                RaisedOnObjectiveCompleted();
                return;
            }

            //check if player has any bullet Left
            Player realPlayer = MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(data.Owner, false);
            // This check is reached on any action by the selected character that did not just
            // complete the objective.
            if (realPlayer.Data.BulletsLeft <= 0)
            {
                Status = EObjectiveStatus.Failed;
                RaisedOnObjectiveCompleted();
            }
        }

        private bool HasShotEnoughTargets(List<ECharacter> characters)
        {
            for (int i = 0; i < characters.Count; i++)
            {
                if (m_TargetShot.Contains(characters[i]))
                {
                    continue;
                }
                m_TargetShot.Add(characters[i]);
            }

            // Example: with 3 required, shots hitting [A, B] and then [B, C] leave {A, B, C}, a
            // count of 3, so the second shot succeeds.
            return m_TargetShot.Count >= targetCountRequired;
        }
    }
}
