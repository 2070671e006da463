/*
 * A desperado who is alone on the inside or roof floor of a wagon where loot of the target type
 * lies picks up one such piece. Candidates are all chosen before any animation plays; the loot
 * changes hands later, in each loot animation's callback, and RaiseExecuteComplete is the
 * sequence's completion callback.
 */
using System.Collections.Generic;
using UnityEngine;
using com.garrarel.coltexpress;

/// <summary>
/// Pickpockets: a desperado alone on his floor of a wagon picks up one loot of the template's
/// type (a purse by default) lying there.
/// </summary>
public class PickpocketingEndOfRoundEvent : GameAction
{
    protected override void SetUpAction()
    {
        RaiseSetupComplete();
    }

    public override void ExecuteAction()
    {
        // ELootType.None means the template names no type, so Pouch is used.
        ELootType lootType = Data.TargetLoot == ELootType.None ? ELootType.Pouch : Data.TargetLoot;
        Train train = RoundEventHelper.Logic.Train;
        List<DesperadoController> pickpockets = new List<DesperadoController>();
        foreach (DesperadoController desperado in RoundEventHelper.DesperadosOnTrain())
        {
            EWagonHeightLayer floor = desperado.Position.Floor;
            // Three tests keep a candidate: his floor is Inside or Roof, he is the only desperado
            // there (two on the roof of wagon 2 both fail), and that floor of his wagon holds loot
            // of the type.
            if ((floor != EWagonHeightLayer.Inside && floor != EWagonHeightLayer.Roof)
                || RoundEventHelper.DesperadosAt(desperado.Position.WagonIndex, floor).Count != 1
                || train.Wagons[desperado.Position.WagonIndex].FindFirstLootType(lootType, floor) == null)
            {
                continue;
            }
            pickpockets.Add(desperado);
        }
        if (pickpockets.Count == 0)
        {
            Debug.Log("Round event Pickpocketing: nobody alone with a " + lootType);
            RaiseExecuteComplete();
            return;
        }

        Debug.Log("Round event Pickpocketing: " + pickpockets.Count + " desperado(s) alone with a " + lootType + " pick it up");
        CharacterActionSequence sequence = new CharacterActionSequence(RaiseExecuteComplete);
        sequence.Append(new WaitCharacterAction(RoundEventHelper.ShowWagons(pickpockets.ConvertAll(d => d.Position.WagonIndex), false)));
        foreach (DesperadoController desperado in pickpockets)
        {
            sequence.Join(desperado.GetAnimationAction(EAnimation.LootStart, false, () =>
            {
                Wagon wagon = train.Wagons[desperado.Position.WagonIndex];
                // The loot is looked up again when the animation reaches its callback, and a null
                // result means nothing is given.
                Loot loot = wagon.RemoveLoot(wagon.FindFirstLootType(lootType, desperado.Position.Floor));
                if (loot != null)
                {
                    RoundEventHelper.GiveLoot(desperado, loot.LootData, loot);
                }
            }));
        }
        sequence.Join(new PlaySoundCharacterAction("SFX_Action_Loot_Purse"));
        sequence.Append(new WaitCharacterAction(1f));
        sequence.Execute();
    }

    public override string GetActionLogInfo()
    {
        return "PickpocketingEndOfRoundEvent";
    }
}
