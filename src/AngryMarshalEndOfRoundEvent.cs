/*
 * Builds one CharacterActionSequence for the whole event and executes it. The sequence is handed
 * RaiseExecuteComplete, and setup completes at once, so the event holds no state between calls.
 */
using System.Collections.Generic;
using UnityEngine;
using com.garrarel.coltexpress;

/// <summary>
/// The marshal shoots every desperado on the roof of his wagon, then moves one wagon toward the
/// end of the train.
/// </summary>
public class AngryMarshalEndOfRoundEvent : GameAction
{
    protected override void SetUpAction()
    {
        RaiseSetupComplete();
    }

    public override void ExecuteAction()
    {
        MarshalController marshal = RoundEventHelper.Logic.Marshal;
        // Without a marshal or his position the event ends straight away, so the round still goes
        // on.
        if (marshal == null || marshal.Position == null)
        {
            Debug.Log("Round event AngryMarshal: no marshal on the train");
            RaiseExecuteComplete();
            return;
        }

        int wagonIndex = marshal.Position.WagonIndex;
        List<DesperadoController> targets = RoundEventHelper.DesperadosAt(wagonIndex, EWagonHeightLayer.Roof);
        List<int> wagonsToShow = new List<int>() { wagonIndex };
        CharacterActionSequence sequence = new CharacterActionSequence(RaiseExecuteComplete);
        sequence.Append(new WaitCharacterAction(RoundEventHelper.ShowWagons(wagonsToShow, targets.Count > 0)));
        sequence.Append(marshal.GetAnimationAction(EAnimation.Alert));

        // For each roof target the shot animation is appended, the fire sound and the hit are
        // joined to it, and the damage follows as its own step; with no target, only the wagon is
        // shown and the marshal alerts.
        foreach (DesperadoController target in targets)
        {
            Debug.Log("Round event AngryMarshal: the marshal shoots " + target.Character + " on the roof of wagon " + wagonIndex);
            sequence.Append(marshal.GetAnimationAction(EAnimation.MarshalShootOne));
            sequence.Join(new PlaySoundCharacterAction("SFX_Action_Shoot_Fire"));
            sequence.Join(target.GetAnimationAction(EAnimation.Hit));
            sequence.Append(new CharacterGetShotAction(target.Player, ECharacter.Marshal));
        }

        Train train = RoundEventHelper.Logic.Train;
        int nextWagon = wagonIndex + 1;
        // The move needs a next wagon on the train with the same detached state: on wagon 2 he
        // goes to wagon 3 only if both are attached or both are detached.
        if (train.WagonIndexIsOnTrain(nextWagon) && train.Wagons[nextWagon].IsDetached == train.Wagons[wagonIndex].IsDetached)
        {
            Debug.Log("Round event AngryMarshal: the marshal moves from wagon " + wagonIndex + " to wagon " + nextWagon);
            sequence.Append(DesperadoController.MoveOfficerSeq(marshal, new CharacterPosition(nextWagon, EWagonHeightLayer.Inside, EWagonDepthLayer.Back), ref wagonsToShow, false, null, true));
        }
        sequence.Execute();
    }

    public override string GetActionLogInfo()
    {
        return "AngryMarshalEndOfRoundEvent";
    }
}
