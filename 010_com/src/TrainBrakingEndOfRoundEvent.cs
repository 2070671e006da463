using System.Collections.Generic;
using System.Linq;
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
        Dictionary<DesperadoController, int> moves = new Dictionary<DesperadoController, int>();
        foreach (DesperadoController desperado in RoundEventHelper.DesperadosOnFloor(EWagonHeightLayer.Roof))
        {
            int target = RoundEventHelper.RoofWalkTarget(desperado.Position.WagonIndex, -1, 1);
            if (target != desperado.Position.WagonIndex)
            {
                moves[desperado] = target;
            }
        }
        Debug.Log("Round event TrainBraking: " + moves.Count + " desperado(s) thrown toward the locomotive");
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
        return "TrainBrakingEndOfRoundEvent";
    }
}
