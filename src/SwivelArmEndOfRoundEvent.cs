using System.Collections.Generic;
using UnityEngine;
using com.garrarel.coltexpress;

/// <summary>
/// A swivel arm sweeps the roofs: every desperado on a roof lands on the roof of the last wagon
/// (the last one he can reach: roofless wagons and unhooked couplings stop him).
/// </summary>
public class SwivelArmEndOfRoundEvent : GameAction
{
    protected override void SetUpAction()
    {
        RaiseSetupComplete();
    }

    public override void ExecuteAction()
    {
        Dictionary<DesperadoController, int> moves = RoundEventHelper.RoofWalkMoves(1, RoundEventHelper.Logic.Train.Wagons.Count);
        Debug.Log("Round event SwivelArm: " + moves.Count + " desperado(s) swept to the end of the train");
        RoundEventHelper.PlayRoofWalk(moves, RaiseExecuteComplete);
    }

    public override string GetActionLogInfo()
    {
        return "SwivelArmEndOfRoundEvent";
    }
}
