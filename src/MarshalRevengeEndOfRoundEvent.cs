/*
 * When the marshal is on the train, every desperado on the roof of his wagon who holds loot of the
 * target type loses his lowest-valued piece of it. ExecuteAction gathers the victims first, then
 * builds one animation sequence whose completion callback is RaiseExecuteComplete; the two early
 * exits call it directly, so every path ends the action.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using com.garrarel.coltexpress;

/// <summary>
/// The marshal's revenge: every desperado on the roof of the marshal's wagon drops his cheapest
/// loot of the template's type (a purse by default).
/// </summary>
public class MarshalRevengeEndOfRoundEvent : GameAction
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
            Debug.Log("Round event MarshalRevenge: no marshal on the train");
            RaiseExecuteComplete();
            return;
        }

        // ELootType.None in the template means no type was chosen, so the event falls back to
        // Pouch.
        ELootType lootType = Data.TargetLoot == ELootType.None ? ELootType.Pouch : Data.TargetLoot;
        int wagonIndex = marshal.Position.WagonIndex;
        List<DesperadoController> victims = RoundEventHelper.DesperadosAt(wagonIndex, EWagonHeightLayer.Roof).FindAll(d => d.Player.HasLootOfType(lootType));
        if (victims.Count == 0)
        {
            Debug.Log("Round event MarshalRevenge: nobody with a " + lootType + " on the roof of wagon " + wagonIndex);
            RaiseExecuteComplete();
            return;
        }

        Debug.Log("Round event MarshalRevenge: " + victims.Count + " desperado(s) on the roof of wagon " + wagonIndex + " drop their cheapest " + lootType);
        CharacterActionSequence sequence = new CharacterActionSequence(RaiseExecuteComplete);
        sequence.Append(new WaitCharacterAction(RoundEventHelper.ShowWagons(new List<int>() { wagonIndex }, true)));
        sequence.Append(marshal.GetAnimationAction(EAnimation.Alert));
        foreach (DesperadoController desperado in victims)
        {
            sequence.Join(desperado.GetAnimationAction(EAnimation.Hit, false, () =>
            {
                // The piece is picked inside the hit animation's callback, from what the player
                // holds at that moment: with pouches worth 250 and 500 the ascending order drops
                // the 250 one, and a player who no longer holds that type gives null, so nothing
                // is dropped.
                LootData cheapest = desperado.Player.GetLootData(lootType).OrderBy(l => l.LootValue).FirstOrDefault();
                if (cheapest != null)
                {
                    RoundEventHelper.DropLoot(desperado, cheapest);
                }
            }));
        }
        sequence.Join(new PlaySoundCharacterAction("SFX_Action_PunchLootDrop"));
        sequence.Append(new WaitCharacterAction(1f));
        sequence.Execute();
    }

    public override string GetActionLogInfo()
    {
        return "MarshalRevengeEndOfRoundEvent";
    }
}
