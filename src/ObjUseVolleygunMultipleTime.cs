/*
 * Story objective for the selected character. It succeeds once that character has fired the volley
 * gun at one or more targets a configured number of times, and it fails if their bullets run out
 * first. Shots are counted in OnActionCompleted, which the base class wires to the game logic's
 * action events while the objective is active. The class also keeps on-screen markers on volley
 * guns: markers on loot lying in wagons go into m_ObjectiveMarkers, and markers on opponents
 * carrying one go into m_ObjectiveMarkersDic, keyed by controller. SetupObjectiveMarkers builds
 * both at activation, the gain and lose loot handlers keep them in step with who holds what, and
 * RemoveObjectiveMarkers hands them all back through ObjectiveMarkerCreator.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class ObjUseVolleygunMultipleTime : com.garrarel.coltexpress.StoryObjective 
{
	/// <summary>
	/// Number of shots needed for success, taken from the first int target, or 1 when none is set.
	/// </summary>
	private int m_nbUseRequired;
	/// <summary>
	/// Number of qualifying shots so far. Nothing in this class resets it after construction.
	/// </summary>
	private int m_currentNbUse;

    public ObjUseVolleygunMultipleTime(com.garrarel.coltexpress.templates.Story.Objective def) : base(def)
	{
        m_currentNbUse = 0;
        // An empty target list is accepted with a warning, so a missing setting gives a one-shot
        // objective instead of an index error.
        if(def.intTargets.Count == 0)
        {
            m_nbUseRequired = 1;
            Debug.LogWarning("ObjUseVolleygunMultipleTime - Number of use required not set in CMS. Defaulted to 1");
        }
        else
        {
            m_nbUseRequired = def.intTargets[0];
        }
	}

    protected override com.garrarel.coltexpress.EObjectiveStatus EvaluateForCompletion()
    {
        // Evaluation computes nothing new. It reports Success only if OnActionCompleted already
        // set it, and otherwise Incomplete, so a Failed status evaluates as Incomplete.
        return Status == com.garrarel.coltexpress.EObjectiveStatus.Success ? com.garrarel.coltexpress.EObjectiveStatus.Success : com.garrarel.coltexpress.EObjectiveStatus.Incomplete;
    }

    protected override void OnActionCompleted(com.garrarel.coltexpress.ActionData data)
    {
        // Actions by any character other than the selected one are ignored entirely, including the
        // bullet check below.
        if(data.Owner != MonoSingleton<com.garrarel.coltexpress.Game>.Instance.Setup.SelectedCharacter)
        {
            return;
        }

        // Only volley gun shots that hit at least one character count; a shot with an empty target
        // list adds nothing.
        if(data.ActionType == EActionType.ShootVolleyGun && data.TargetCharacters.Count > 0)
        {
            m_currentNbUse++;
        }

        // The count is checked after the increment, so a shot that reaches the target wins even if
        // no bullets remain. Example: with 2 required, a second counted shot gives 2 >= 2, which
        // is Success; with one counted shot and BulletsLeft at 0, the result is Failed.
        if(m_currentNbUse >= m_nbUseRequired)
        {
            Status = com.garrarel.coltexpress.EObjectiveStatus.Success;
            RaisedOnObjectiveCompleted();
        }
        else
        {
            // The owning Player is looked up from the character so its remaining bullets can be
            // read.
            com.garrarel.coltexpress.Player realPlayer = MonoSingleton<com.garrarel.coltexpress.Game>.Instance.Logic.GetPlayerWithCharacter(data.Owner, false);
            if(realPlayer.Data.BulletsLeft <= 0)
            {
                Status = com.garrarel.coltexpress.EObjectiveStatus.Failed;
                RaisedOnObjectiveCompleted();
            }
        }
    }

    protected override void OnStepChanged(com.garrarel.coltexpress.ERoundStepType stepType)
    {
    }

    protected override void OnRoundBegin(com.garrarel.coltexpress.Round round)
    {
    }

    protected override void SetupObjectiveMarkers()
    {
        // Inverted objectives show no markers. The base class's empty collections stay in place,
        // so RemoveObjectiveMarkers still has something to iterate.
        if (IsInvert)
        {
            return;
        }
        // Fresh collections replace any left from an earlier activation. Loot markers go in the
        // list and opponent markers go in the dictionary.
        m_ObjectiveMarkers = new List<ObjectiveMarker>();
        m_ObjectiveMarkersDic = new Dictionary<com.garrarel.coltexpress.BaseController, ObjectiveMarker>();

        //from wagon
        foreach (var wagon in MonoSingleton<com.garrarel.coltexpress.Game>.Instance.Logic.Train.Wagons)
        {
            // Each layer's loot is walked as pairs of a loot type and the items of that type, and
            // only the VolleyGun entry is used.
            foreach (var item in wagon.Loots[EWagonHeightLayer.Inside])
            {
                if (item.Key == ELootType.VolleyGun)
                {
                    foreach (var loot in item.Value)
                    {
                        m_ObjectiveMarker = com.garrarel.coltexpress.ObjectiveMarkerCreator.GetObjectiveMarker(com.garrarel.coltexpress.ObjectiveMarkerCreator.GetObjectiveMarkerTypeByLootType(ELootType.VolleyGun));
                        // Parenting keeps the world placement, then the local scale and position
                        // are reset so the marker sits at the container's origin at unit scale.
                        m_ObjectiveMarker.transform.SetParent(loot.ObjectiveMarkerContainer.transform, true);
                        m_ObjectiveMarker.transform.localScale = Vector3.one;
                        m_ObjectiveMarker.transform.localPosition = Vector3.zero;
                        m_ObjectiveMarkers.Add(m_ObjectiveMarker);
                    }
                }
            }

            // Same as the Inside layer, for loot lying on the roof.
            foreach (var item in wagon.Loots[EWagonHeightLayer.Roof])
            {
                if (item.Key == ELootType.VolleyGun)
                {
                    foreach (var loot in item.Value)
                    {
                        m_ObjectiveMarker = com.garrarel.coltexpress.ObjectiveMarkerCreator.GetObjectiveMarker(com.garrarel.coltexpress.ObjectiveMarkerCreator.GetObjectiveMarkerTypeByLootType(ELootType.VolleyGun));
                        m_ObjectiveMarker.transform.SetParent(loot.ObjectiveMarkerContainer.transform, true);
                        m_ObjectiveMarker.transform.localScale = Vector3.one;
                        m_ObjectiveMarker.transform.localPosition = Vector3.zero;
                        m_ObjectiveMarkers.Add(m_ObjectiveMarker);
                    }
                }
            }
        }

        //from player
        foreach (var player in MonoSingleton<com.garrarel.coltexpress.Game>.Instance.Logic.Players)
        {
            // Only opponents are marked; the selected character's own volley gun gets no marker.
            if(player.Data.Character == MonoSingleton<com.garrarel.coltexpress.Game>.Instance.Setup.SelectedCharacter)
            {
                continue;
            }
            // The cast assumes each non-selected player's controller is a DesperadoController; any
            // other controller type would throw InvalidCastException.
            com.garrarel.coltexpress.DesperadoController player_as_Desperado = (com.garrarel.coltexpress.DesperadoController)player.Controller;
            foreach (var loot in player_as_Desperado.GetAllLoots())
            {
                if (loot.LootData.LootType == ELootType.VolleyGun && !m_ObjectiveMarkersDic.ContainsKey(player.Controller))
                {
                    m_ObjectiveMarker = com.garrarel.coltexpress.ObjectiveMarkerCreator.GetObjectiveMarker(com.garrarel.coltexpress.ObjectiveMarkerCreator.GetObjectiveMarkerTypeByLootType(ELootType.VolleyGun));
                    m_ObjectiveMarker.transform.SetParent(player.Controller.ObjectiveMarkerContainer.transform, true);
                    m_ObjectiveMarker.transform.localScale = Vector3.one;
                    m_ObjectiveMarker.transform.localPosition = Vector3.zero;
                    // One marker per opponent; a second volley gun on the same opponent adds none.
                    m_ObjectiveMarkersDic.Add(player.Controller,m_ObjectiveMarker);
                }
            }
        }
    }

    protected override void RemoveObjectiveMarkers()
    {
        // Both collections are emptied back through ObjectiveMarkerCreator. m_ObjectiveMarker only
        // ever held the most recently created marker, so it is simply dropped.
        foreach(var item in m_ObjectiveMarkersDic.Values)
        {
            com.garrarel.coltexpress.ObjectiveMarkerCreator.ReturnObjectiveMarker(item);
        }
        m_ObjectiveMarkersDic.Clear();
        foreach (var item in m_ObjectiveMarkers)
        {
            com.garrarel.coltexpress.ObjectiveMarkerCreator.ReturnObjectiveMarker(item);
        }
        m_ObjectiveMarkers.Clear();

        m_ObjectiveMarker = null;
    }

    protected override void RegisterEvents()
    {
        // This runs from the base class's RegisterToEvents during Activate, so these Messenger
        // listeners are added and removed alongside the base event subscriptions.
        Messenger.AddListener<com.garrarel.coltexpress.Player, com.garrarel.coltexpress.Loot>(EventMessages.OnPlayerGainLoot, OnPlayerGainLootHandler);
        Messenger.AddListener<com.garrarel.coltexpress.Player, com.garrarel.coltexpress.Loot>(EventMessages.OnPlayerLoseLoot, OnPlayerLoseLootHandler);
    }

    protected override void UnregisterEvents()
    {
        Messenger.RemoveListener<com.garrarel.coltexpress.Player, com.garrarel.coltexpress.Loot>(EventMessages.OnPlayerGainLoot, OnPlayerGainLootHandler);
        Messenger.RemoveListener<com.garrarel.coltexpress.Player, com.garrarel.coltexpress.Loot>(EventMessages.OnPlayerLoseLoot, OnPlayerLoseLootHandler);
    }

    private void OnPlayerGainLootHandler(com.garrarel.coltexpress.Player aPlayer, com.garrarel.coltexpress.Loot aLoot)
    {
        // Loot gained by the selected character is not marked, matching SetupObjectiveMarkers.
        if (aPlayer.Data.Character == MonoSingleton<com.garrarel.coltexpress.Game>.Instance.Setup.SelectedCharacter)
        {
            return;
        }

        // An opponent who is already marked, from setup or an earlier pickup, gets no second
        // marker.
        if (aLoot != null && aLoot.LootData.LootType == ELootType.VolleyGun && !m_ObjectiveMarkersDic.ContainsKey(aPlayer.Controller))
        {
            m_ObjectiveMarker = com.garrarel.coltexpress.ObjectiveMarkerCreator.GetObjectiveMarker(com.garrarel.coltexpress.ObjectiveMarkerCreator.GetObjectiveMarkerTypeByLootType(ELootType.VolleyGun));
            m_ObjectiveMarker.transform.SetParent(aPlayer.Controller.ObjectiveMarkerContainer.transform, true);
            m_ObjectiveMarker.transform.localScale = Vector3.one;
            m_ObjectiveMarker.transform.localPosition = Vector3.zero;
            m_ObjectiveMarkersDic.Add(aPlayer.Controller,m_ObjectiveMarker);
        }
    }

    private void OnPlayerLoseLootHandler(com.garrarel.coltexpress.Player aPlayer, com.garrarel.coltexpress.Loot aLoot)
    {
        // A dropped volley gun is marked again where it now lies, unless its container already has
        // a child. This handler does not skip the selected character, so a volley gun they drop is
        // marked too.
        if (aLoot != null && aLoot.LootData.LootType == ELootType.VolleyGun && aLoot.ObjectiveMarkerContainer.transform.childCount == 0)
        {
            m_ObjectiveMarker = com.garrarel.coltexpress.ObjectiveMarkerCreator.GetObjectiveMarker(com.garrarel.coltexpress.ObjectiveMarkerCreator.GetObjectiveMarkerTypeByLootType(ELootType.VolleyGun));
            m_ObjectiveMarker.transform.SetParent(aLoot.ObjectiveMarkerContainer.transform, true);
            m_ObjectiveMarker.transform.localScale = Vector3.one;
            m_ObjectiveMarker.transform.localPosition = Vector3.zero;
            m_ObjectiveMarkers.Add(m_ObjectiveMarker);
        }

        //Check if player Still contains any volley gun object
        if(!aPlayer.HasLootOfType(ELootType.VolleyGun))
        {
            // The opponent's marker is returned only once they hold no volley gun at all, so
            // dropping one of two keeps it.
            if(m_ObjectiveMarkersDic.ContainsKey(aPlayer.Controller))
            {
                com.garrarel.coltexpress.ObjectiveMarkerCreator.ReturnObjectiveMarker(m_ObjectiveMarkersDic[aPlayer.Controller]);
                m_ObjectiveMarkersDic.Remove(aPlayer.Controller);
            }
        }
    }
}
