/*
 * The default step: it reports the Normal type and, when its card is played, begins the current
 * player's turn with 1 and false.
 */
using UnityEngine;

namespace com.garrarel.coltexpress
{
    public class NormalStep : Step
    {
        public override ERoundStepType Type
        {
            get
            {
                return ERoundStepType.Normal;
            }
        }

        protected override void PlayCard()
        {
            Debug.Log
                ( "NormalStep::PlayCard"
                );
            BelmeZa.MonoSingleton<Game>.Instance.Logic.GetPlayerAtIndex( BelmeZa.MonoSingleton<Game>.Instance.Logic.CurrentPlayerIndex ).BeginTurn(1, false);
        }
    }
}
