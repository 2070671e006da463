/*
 * Moves every desperado on the Under floor back Inside as a single animated sequence. Setup
 * finishes at once. Execution completes immediately if nobody is under the train. Otherwise the
 * camera frames the affected wagons, and each character's climb is queued into one sequence whose
 * completion raises the execute-complete event.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using com.garrarel.coltexpress;

public class NoManUnderRoundEvent : GameAction
{
    public NoManUnderRoundEvent()
    {
    }

    protected override void SetUpAction()
    {
        RaiseSetupComplete();
    }

    public override void ExecuteAction()
    {
        var charactersList = Game.Instance.Logic.Desperados.Values.Where(c => c.Position.Floor ==
                                                EWagonHeightLayer.Under).ToList();

        if (charactersList.Count <= 0)
        {
            RaiseExecuteComplete();
            return;
        }

        List<int> wagonIndexList = charactersList.Select(c => c.Position.WagonIndex).Distinct().ToList();

        float delayAfterCameraMove = 1.0f;

        // The last argument is 1 when only one wagon is involved, otherwise 0. When the call
        // returns true, the wait before the first animation drops from one second to zero.
        if (CameraUtils.GameplayCamera.ShowWagonsOnScreen(wagonIndexList, 
                                                        false, 
                                                        wagonIndexList.Count <= 1 ? 1 : 0))
        {
            delayAfterCameraMove = 0.0f;
        }

        // Completion is signalled through this callback once the sequence ends, not when this
        // method returns.
        var sequence = new CharacterActionSequence(RaiseExecuteComplete);
        sequence.Append(new WaitCharacterAction(delayAfterCameraMove));

        foreach (var character in charactersList)
        {
            sequence.Append(character.GetAnimationAction(EAnimation.CoverFadeOut));
            sequence.Append(character.GetRotationCharacterAction(ECharacterTransformationType.RotateRight));
            sequence.Append(character.GetTranslationCharacterAction(
                new Vector3(Game.Instance.Logic.Train.Wagons[character.Position.WagonIndex].WagonClimbLeft.position.x,
                    character.transform.position.y, character.transform.position.z)));

            // Floor becomes Inside in the animation's callback, so the position changes as the
            // climb plays, not when it is queued.
            sequence.Append(character.GetAnimationAction(EAnimation.CoverClimbUp, false, () =>
            {
                character.Position.Floor = EWagonHeightLayer.Inside;
            }));
            sequence.Append(character.GetAnimationAction(EAnimation.ClimbEnd));

            var wagon = Game.Instance.Logic.Train.Wagons[character.Position.WagonIndex];
            // Join attaches the door action to the preceding step instead of queuing it after.
            sequence.Join(new WagonDoorAction(wagon, ESide.Left, ESide.Right));

            // The list is passed by ref, so this call can replace what later iterations receive.
            sequence.Append(DesperadoController.GetOfficerSeq(character, character.Position.WagonIndex,
                EWagonHeightLayer.Inside, ref wagonIndexList));

            sequence.Append(character.GetChangeDepthAction(EWagonDepthLayer.Back));
        }

        sequence.Execute();
    }

    public override string GetActionLogInfo()
    {
        return "NoManUnderRoundEvent";
    }
}
