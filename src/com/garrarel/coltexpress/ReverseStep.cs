/*
 * A NormalStep whose players act in reverse order after the base order is built, while the first
 * player keeps the first slot.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace com.garrarel.coltexpress
{
    public class ReverseStep : NormalStep
    {
        public override ERoundStepType Type
        {
            get
            {
                return ERoundStepType.Reverse;
            }
        }

        protected override void UpdatePlayersOrderList()
        {
            base.UpdatePlayersOrderList();
            List<int> playingIndexes = BelmeZa.MonoSingleton<Game>.Instance.Logic.PlayersPlayingOrder;
            // Example: [0,1,2,3] becomes [3,2,1,0], then its last entry moves to the front, giving
            // [0,3,2,1].
            playingIndexes.Reverse();

            int lastValue = playingIndexes.Last();
            playingIndexes.RemoveAt( playingIndexes.Count - 1 );
            playingIndexes.Insert( 0, lastValue );
        }
    }
}
