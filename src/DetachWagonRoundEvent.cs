using System.Collections.Generic;
using UnityEngine;
using com.garrarel.coltexpress;

/// <summary>
/// The template's wagon (the last one when it says -1) and every wagon behind it come off the
/// train.
/// </summary>
public class DetachWagonRoundEvent : GameAction
{
    protected override void SetUpAction()
    {
        RaiseSetupComplete();
    }

    public override void ExecuteAction()
    {
        Train train = RoundEventHelper.Logic.Train;
        int wagonIndex = Data.TargetPosition != null && Data.TargetPosition.WagonIndex > 0 && train.WagonIndexIsOnTrain(Data.TargetPosition.WagonIndex)
            ? Data.TargetPosition.WagonIndex : train.LastWagonIndex;
        if (wagonIndex <= 0 || train.Wagons[wagonIndex].IsDetached)
        {
            Debug.Log("Round event DetachWagon: wagon " + wagonIndex + " cannot come off");
            RaiseExecuteComplete();
            return;
        }
        RoundEventHelper.Detach(wagonIndex, "DetachWagon", RaiseExecuteComplete);
    }

    public override string GetActionLogInfo()
    {
        return "DetachWagonRoundEvent";
    }
}
