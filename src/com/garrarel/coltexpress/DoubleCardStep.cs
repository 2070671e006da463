/*
 * A step that works like NormalStep except for its Type and for starting the current player's turn
 * with 2 instead of 1.
 */
using UnityEngine;
using BelmeZa;

namespace com.garrarel.coltexpress
{
    public class DoubleCardStep : NormalStep
    {
        public override ERoundStepType Type
        {
            get
            {
                return ERoundStepType.DoubleCard;
            }
        }

        protected override void PlayCard()
        {
            Debug.Log
                ( "DoubleCardStep::PlayCard"
                );
            MonoSingleton<Game>.Instance.Logic.GetPlayerAtIndex( MonoSingleton<Game>.Instance.Logic.CurrentPlayerIndex ).BeginTurn(2, false);
        }
    }
}
