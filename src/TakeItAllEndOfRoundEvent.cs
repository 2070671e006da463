/*
 * Has the marshal drop a loot in his wagon. The camera frames the wagon, then the marshal plays
 * his alert animation, whose callback lays the loot inside at his current position. A loot sound
 * plays alongside, and a one-second pause comes before completion.
 */
using System.Collections.Generic;
using UnityEngine;
using com.garrarel.coltexpress;

/// <summary>
/// The marshal drops a second strongbox (the template's loot, a briefcase by default) in his
/// wagon.
/// </summary>
public class TakeItAllEndOfRoundEvent : GameAction
{
    protected override void SetUpAction()
    {
        RaiseSetupComplete();
    }

    public override void ExecuteAction()
    {
        MarshalController marshal = RoundEventHelper.Logic.Marshal;
        if (marshal == null || marshal.Position == null)
        {
            Debug.Log("Round event TakeItAll: no marshal on the train");
            RaiseExecuteComplete();
            return;
        }

        // None in the template means a briefcase, and any other type is dropped as given.
        ELootType lootType = Data.TargetLoot == ELootType.None ? ELootType.Briefcase : Data.TargetLoot;
        // The index is read now, so the loot lands in the wagon the marshal held when the event
        // began.
        int wagonIndex = marshal.Position.WagonIndex;
        CharacterActionSequence sequence = new CharacterActionSequence(RaiseExecuteComplete);
        sequence.Append(new WaitCharacterAction(RoundEventHelper.ShowWagons(new List<int>() { wagonIndex }, false)));
        sequence.Append(marshal.GetAnimationAction(EAnimation.Alert, false, () =>
        {
            LootData loot = new LootData(lootType, EWagonHeightLayer.Inside);
            RoundEventHelper.Logic.Train.Wagons[wagonIndex].AddLoot(Loot.CreateNewLootObject(loot), marshal.transform.position);
            Debug.Log("Round event TakeItAll: the marshal drops a " + lootType + " (" + loot.LootValue + ") in wagon " + wagonIndex);
        }));
        // Join starts the sound together with the animation instead of after it.
        sequence.Join(new PlaySoundCharacterAction("SFX_Action_Loot_Briefcase"));
        sequence.Append(new WaitCharacterAction(1f));
        sequence.Execute();
    }

    public override string GetActionLogInfo()
    {
        return "TakeItAllEndOfRoundEvent";
    }
}
