/*
 * Sets one wagon on fire. The wagon comes from ResolveWagon, the camera frames it, and the wait's
 * callback lights it. A 1.5-second pause follows before completion is raised.
 */
using System.Collections.Generic;
using UnityEngine;
using com.garrarel.coltexpress;

/// <summary>
/// A wagon catches fire: the template's wagon, or a random one (not the locomotive, not one
/// already burning, not the marshal's) when it says -1.
/// </summary>
public class StartFireRoundEvent : GameAction
{
    protected override void SetUpAction()
    {
        RaiseSetupComplete();
    }

    public override void ExecuteAction()
    {
        MarshalController marshal = RoundEventHelper.Logic.Marshal;
        // The filter only shapes the random pick, and a template wagon on the train is taken as
        // is. Example: with wagons 0 to 3, the marshal in 2 and wagon 3 burning, only wagon 1
        // stays a candidate.
        int wagonIndex = RoundEventHelper.ResolveWagon(Data.TargetPosition, w => !w.IsOnFire
            && (marshal == null || marshal.Position == null || RoundEventHelper.Logic.Train.Wagons.IndexOf(w) != marshal.Position.WagonIndex));
        if (wagonIndex == -1)
        {
            Debug.Log("Round event StartFire: no wagon can catch fire");
            RaiseExecuteComplete();
            return;
        }

        CharacterActionSequence sequence = new CharacterActionSequence(RaiseExecuteComplete);
        // The wait is 0 or 1 second, depending on whether the camera must move, so the fire starts
        // once the wagon is in view.
        sequence.Append(new WaitCharacterAction(RoundEventHelper.ShowWagons(new List<int>() { wagonIndex }, false), () =>
        {
            RoundEventHelper.Logic.Train.Wagons[wagonIndex].SetOnFire(true, ESide.Left);
            Debug.Log("Round event StartFire: wagon " + wagonIndex + " catches fire (" + RoundEventHelper.Logic.Train.Wagons[wagonIndex].IsOnFire + ")");
        }));
        sequence.Append(new WaitCharacterAction(1.5f));
        sequence.Execute();
    }

    public override string GetActionLogInfo()
    {
        return "StartFireRoundEvent";
    }
}
