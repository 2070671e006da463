/*
 * Frees each charmed desperado on the train by gathering those with the Charmed attribute and
 * handing them to RoundEventHelper.Charm. That call completes at once when nobody is charmed.
 */
using System.Collections.Generic;
using UnityEngine;
using com.garrarel.coltexpress;

/// <summary>
/// The charm wears off every desperado.
/// </summary>
public class UncharmAllOfTheCharactersRoundEvent : GameAction
{
    protected override void SetUpAction()
    {
        RaiseSetupComplete();
    }

    public override void ExecuteAction()
    {
        List<DesperadoController> targets = RoundEventHelper.DesperadosOnTrain().FindAll(d => d.AttributeSystem.HasAttribute(ECharacterAttribute.Charmed));
        RoundEventHelper.Charm(targets, false, "UncharmAllOfTheCharacters", RaiseExecuteComplete);
    }

    public override string GetActionLogInfo()
    {
        return "UncharmAllOfTheCharactersRoundEvent";
    }
}
