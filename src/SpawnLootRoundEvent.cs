using System.Collections.Generic;
using UnityEngine;
using com.garrarel.coltexpress;

/// <summary>
/// A loot of the template's type appears on the template's floor of its wagon (a random wagon
/// other than the locomotive when it says -1; inside when no floor is given). Dynamite is always
/// laid inside, where it explodes at the end of the round.
/// </summary>
public class SpawnLootRoundEvent : GameAction
{
    protected override void SetUpAction()
    {
        RaiseSetupComplete();
    }

    public override void ExecuteAction()
    {
        int wagonIndex = Data.TargetLoot == ELootType.None ? -1 : RoundEventHelper.ResolveWagon(Data.TargetPosition, w => !w.IsDetached);
        if (wagonIndex == -1)
        {
            Debug.Log("Round event SpawnLoot: no " + Data.TargetLoot + " to lay");
            RaiseExecuteComplete();
            return;
        }
        EWagonHeightLayer floor = Data.TargetPosition != null ? Data.TargetPosition.Floor : EWagonHeightLayer.None;
        if (Data.TargetLoot == ELootType.Dynamite || (floor != EWagonHeightLayer.Inside && floor != EWagonHeightLayer.Roof))
        {
            floor = EWagonHeightLayer.Inside;
        }

        Wagon wagon = RoundEventHelper.Logic.Train.Wagons[wagonIndex];
        CharacterActionSequence sequence = new CharacterActionSequence(RaiseExecuteComplete);
        sequence.Append(new WaitCharacterAction(RoundEventHelper.ShowWagons(new List<int>() { wagonIndex }, floor == EWagonHeightLayer.Roof), () =>
        {
            LootData loot = new LootData(Data.TargetLoot, floor);
            wagon.AddLoot(Loot.CreateNewLootObject(loot), wagon.MiddlePosition);
            Debug.Log("Round event SpawnLoot: a " + loot.LootType + " (" + loot.LootValue + ") appears in wagon " + wagonIndex + " (" + floor + ")");
        }));
        sequence.Append(new WaitCharacterAction(1f));
        sequence.Execute();
    }

    public override string GetActionLogInfo()
    {
        return "SpawnLootRoundEvent";
    }
}
