/*
 * Every desperado inside a wagon is shot, with ECharacter.None passed as the shooter. The wagons
 * of all targets are shown first, then one fire sound plays and, for each target, a hit animation
 * and the shot are joined in, ending with a one-second wait before RaiseExecuteComplete runs as
 * the sequence's callback.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using com.garrarel.coltexpress;

/// <summary>
/// The passengers rebel: every desperado inside a wagon takes a bullet from nobody.
/// </summary>
public class PassengerRebellionEndOfRoundEvent : GameAction
{
    protected override void SetUpAction()
    {
        RaiseSetupComplete();
    }

    public override void ExecuteAction()
    {
        List<DesperadoController> targets = RoundEventHelper.DesperadosOnFloor(EWagonHeightLayer.Inside);
        // With nobody inside, the action completes at once, with no animation or sound.
        if (targets.Count == 0)
        {
            Debug.Log("Round event PassengerRebellion: nobody inside the train");
            RaiseExecuteComplete();
            return;
        }

        CharacterActionSequence sequence = new CharacterActionSequence(RaiseExecuteComplete);
        // Two targets in one wagon add its index twice.
        sequence.Append(new WaitCharacterAction(RoundEventHelper.ShowWagons(targets.Select(d => d.Position.WagonIndex), false)));
        sequence.Append(new PlaySoundCharacterAction("SFX_Action_Shoot_Fire"));
        foreach (DesperadoController target in targets)
        {
            Debug.Log("Round event PassengerRebellion: the passengers shoot " + target.Character + " in wagon " + target.Position.WagonIndex);
            sequence.Join(target.GetAnimationAction(EAnimation.Hit));
            sequence.Join(new CharacterGetShotAction(target.Player, ECharacter.None));
        }
        sequence.Append(new WaitCharacterAction(1f));
        sequence.Execute();
    }

    public override string GetActionLogInfo()
    {
        return "PassengerRebellionEndOfRoundEvent";
    }
}
