using System.Collections.Generic;
using System.Linq;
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
        Dictionary<DesperadoController, int> moves = new Dictionary<DesperadoController, int>();
        int wagonCount = RoundEventHelper.Logic.Train.Wagons.Count;
        foreach (DesperadoController desperado in RoundEventHelper.DesperadosOnFloor(EWagonHeightLayer.Roof))
        {
            int target = RoundEventHelper.RoofWalkTarget(desperado.Position.WagonIndex, 1, wagonCount);
            if (target != desperado.Position.WagonIndex)
            {
                moves[desperado] = target;
            }
        }
        Debug.Log("Round event SwivelArm: " + moves.Count + " desperado(s) swept to the end of the train");
        if (moves.Count == 0)
        {
            RaiseExecuteComplete();
            return;
        }

        CharacterActionSequence sequence = new CharacterActionSequence(RaiseExecuteComplete);
        sequence.Append(new WaitCharacterAction(RoundEventHelper.ShowWagons(moves.Keys.Select(d => d.Position.WagonIndex).Concat(moves.Values), true)));
        sequence.Append(RoundEventHelper.RoofWalk(moves));
        sequence.Execute();
    }

    public override string GetActionLogInfo()
    {
        return "SwivelArmEndOfRoundEvent";
    }
}
