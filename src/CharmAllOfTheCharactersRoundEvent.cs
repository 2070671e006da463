/*
 * Round event that charms each desperado on the train whose character is not in the template's
 * TargetCharacters, then reports execution complete.
 */
using System.Collections.Generic;
using UnityEngine;
using com.garrarel.coltexpress;

/// <summary>
/// Every desperado but the template's character (the charmer) is charmed.
/// </summary>
public class CharmAllOfTheCharactersRoundEvent : GameAction
{
    protected override void SetUpAction()
    {
        RaiseSetupComplete();
    }

    public override void ExecuteAction()
    {
        // This is the opposite filter to CharacterCharmedRoundEvent, so an empty target list
        // passes every desperado on the train to Charm.
        List<DesperadoController> targets = RoundEventHelper.DesperadosOnTrain().FindAll(d => !Data.TargetCharacters.Contains(d.Character));
        RoundEventHelper.Charm(targets, true, "CharmAllOfTheCharacters", RaiseExecuteComplete);
    }

    public override string GetActionLogInfo()
    {
        return "CharmAllOfTheCharactersRoundEvent";
    }
}
