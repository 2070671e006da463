using System.Collections.Generic;
using UnityEngine;
using com.garrarel.coltexpress;

/// <summary>
/// The last wagon still hooked to the train is unhooked and left behind with whoever is in it;
/// the locomotive always keeps one wagon.
/// </summary>
public class UnhookLastWagonEndOfRoundEvent : GameAction
{
    protected override void SetUpAction()
    {
        RaiseSetupComplete();
    }

    public override void ExecuteAction()
    {
        int wagonIndex = RoundEventHelper.LastHookedWagonIndex();
        if (wagonIndex <= 1)
        {
            Debug.Log("Round event UnhookLastWagon: only one wagon left behind the locomotive");
            RaiseExecuteComplete();
            return;
        }
        RoundEventHelper.Detach(wagonIndex, "UnhookLastWagon", RaiseExecuteComplete);
    }

    public override string GetActionLogInfo()
    {
        return "UnhookLastWagonEndOfRoundEvent";
    }
}
