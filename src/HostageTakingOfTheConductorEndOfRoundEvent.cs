/*
 * Round event that gives a ransom to every desperado in one wagon. The template gives the wagon
 * and loot type, which fall back to wagon 0 and Pouch. Desperados under the wagon are left out,
 * and with no winners the event completes at once. Otherwise the wagon is shown, each winner's
 * loot animation is joined in together with a loot sound, and a one-second wait closes the
 * sequence before it raises execute complete.
 */
using System.Collections.Generic;
using UnityEngine;
using com.garrarel.coltexpress;

/// <summary>
/// The conductor is held hostage: every desperado in the template's wagon (the locomotive by
/// default), inside or on the roof, gets a ransom (the template's loot, the cheapest purse by
/// default).
/// </summary>
public class HostageTakingOfTheConductorEndOfRoundEvent : GameAction
{
    protected override void SetUpAction()
    {
        RaiseSetupComplete();
    }

    public override void ExecuteAction()
    {
        // A missing target position, or one whose wagon is off the train, falls back to index 0.
        int wagonIndex = Data.TargetPosition != null && RoundEventHelper.Logic.Train.WagonIndexIsOnTrain(Data.TargetPosition.WagonIndex) ? Data.TargetPosition.WagonIndex : 0;
        ELootType lootType = Data.TargetLoot == ELootType.None ? ELootType.Pouch : Data.TargetLoot;
        // Only floor Under is excluded, so Inside (and its aliases) and Roof both count.
        List<DesperadoController> winners = RoundEventHelper.DesperadosOnTrain().FindAll(d => d.Position.WagonIndex == wagonIndex && d.Position.Floor != EWagonHeightLayer.Under);
        if (winners.Count == 0)
        {
            Debug.Log("Round event HostageTakingOfTheConductor: nobody in wagon " + wagonIndex);
            RaiseExecuteComplete();
            return;
        }

        Debug.Log("Round event HostageTakingOfTheConductor: " + winners.Count + " desperado(s) in wagon " + wagonIndex + " get a ransom");
        // RaiseExecuteComplete is the callback the sequence is built with.
        CharacterActionSequence sequence = new CharacterActionSequence(RaiseExecuteComplete);
        sequence.Append(new WaitCharacterAction(RoundEventHelper.ShowWagons(new List<int>() { wagonIndex }, false)));
        foreach (DesperadoController desperado in winners)
        {
            sequence.Join(desperado.GetAnimationAction(EAnimation.LootStart, false, () =>
            {
                // Each winner gets the lowest loot of that type for his own floor, from the
                // callback given to his loot animation.
                RoundEventHelper.GiveLoot(desperado, RoundEventHelper.CreateLowestLoot(lootType, desperado.Position.Floor));
            }));
        }
        sequence.Join(new PlaySoundCharacterAction("SFX_Action_Loot_Purse"));
        sequence.Append(new WaitCharacterAction(1f));
        sequence.Execute();
    }

    public override string GetActionLogInfo()
    {
        return "HostageTakingOfTheConductorEndOfRoundEvent";
    }
}
