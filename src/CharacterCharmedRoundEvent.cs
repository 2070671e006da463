/*
 * Round event that charms each desperado on the train whose character is in the template's
 * TargetCharacters, then reports execution complete.
 */
using System.Collections.Generic;
using UnityEngine;
using com.garrarel.coltexpress;

/// <summary>
/// The template's character is charmed.
/// </summary>
public class CharacterCharmedRoundEvent : GameAction
{
    protected override void SetUpAction()
    {
        // Setup needs nothing, so it completes at once.
        RaiseSetupComplete();
    }

    public override void ExecuteAction()
    {
        // An empty target list matches no desperado.
        List<DesperadoController> targets = RoundEventHelper.DesperadosOnTrain().FindAll(d => Data.TargetCharacters.Contains(d.Character));
        RoundEventHelper.Charm(targets, true, "CharacterCharmed", RaiseExecuteComplete);
    }

    public override string GetActionLogInfo()
    {
        return "CharacterCharmedRoundEvent";
    }
}
