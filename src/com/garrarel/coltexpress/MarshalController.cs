/*
 * Moves the marshal character: ChangeSheriffPosition records the new position at once, tweens the
 * object to that wagon's sheriff anchor over aTime seconds, then runs the optional callback.
 */
using DG.Tweening;
using UnityEngine;

namespace com.garrarel.coltexpress
{

    public class MarshalController : BaseController 
    {
        public MarshalController()
        {

        }

        public void ChangeSheriffPosition(CharacterPosition newPosition, float aTime = 1, System.Action aCallback = null)
        {
            Position = newPosition;
            DOTween.Sequence().Append(this.gameObject.transform.DOMove(BelmeZa.MonoSingleton<Game>.Instance.Logic.Train.Wagons[Position.WagonIndex].SheriffPosition.position, aTime)).AppendCallback(() => { if (aCallback != null) aCallback(); });
        }
    }
}
