using System.Collections.Generic;
using UnityEngine;
using com.garrarel.coltexpress;

/// <summary>
/// The train brakes: every desperado on a roof is thrown one wagon toward the locomotive.
/// </summary>
public class TrainBrakingEndOfRoundEvent : GameAction
{
    protected override void SetUpAction()
    {
        RaiseSetupComplete();
    }

    public override void ExecuteAction()
    {
        Dictionary<DesperadoController, int> moves = RoundEventHelper.RoofWalkMoves(-1, 1);
        Debug.Log("Round event TrainBraking: " + moves.Count + " desperado(s) thrown toward the locomotive");
        RoundEventHelper.PlayRoofWalk(moves, RaiseExecuteComplete);
    }

    public override string GetActionLogInfo()
    {
        return "TrainBrakingEndOfRoundEvent";
    }
}
