/*
 * Builds, places and recycles the HUD action buttons the player clicks during a turn. Each
 * CreateNewActionButton overload goes through GetActionButtonObject. That method takes a pooled
 * button of the requested type or instantiates its prefab, wires the click listeners, resets the
 * ActionButton and reapplies interactability to every shown button. The overload then positions
 * the button and fixes its z and scale. ClearAllButtons strips the listeners, hides every shown
 * button and returns each to its type's pool. Interactability comes from three static settings: a
 * blocked-type bitmask, an allowed wagon index and a forbidden-character bitmask.
 */
using System;
using System.Collections.Generic;
using com.garrarel.coltexpress;
using BelmeZa;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace com.garrarel.coltexpress
{

public static class ActionButtonCreator
{


    #region Constants

    /// <summary>
    /// Resource paths passed to RData.FromPath; GetButtonRDataByType picks one per button type.
    /// </summary>
    private const string UP_ARROW_PREFAB_RDATA_PATH = "Prefabs/UI/Gameplay Hud/Action Buttons/P_ActionButton_ClimbUp";
    private const string DOWN_ARROW_PREFAB_RDATA_PATH = "Prefabs/UI/Gameplay Hud/Action Buttons/P_ActionButton_ClimbDown";
    private const string LEFT_ARROW_PREFAB_RDATA_PATH = "Prefabs/UI/Gameplay Hud/Action Buttons/P_ActionButton_MoveLeft";
    private const string RIGHT_ARROW_PREFAB_RDATA_PATH = "Prefabs/UI/Gameplay Hud/Action Buttons/P_ActionButton_MoveRight";
    private const string TOP_LEFT_ARROW_PREFAB_RDATA_PATH = "Prefabs/UI/Gameplay Hud/Action Buttons/P_ActionButton_RoofLeft";
    private const string TOP_RIGHT_ARROW_PREFAB_RDATA_PATH = "Prefabs/UI/Gameplay Hud/Action Buttons/P_ActionButton_RoofRight";
    private const string PUNCH_ICON_PREFAB_RDATA_PATH = "Prefabs/UI/Gameplay Hud/Action Buttons/P_ActionButton_Punch";
    private const string SHOOT_ICON_PREFAB_RDATA_PATH = "Prefabs/UI/Gameplay Hud/Action Buttons/P_ActionButton_Shoot";
    private const string VOLLEYGUN_ICON_PREFAB_RDATA_PATH = "Prefabs/UI/Gameplay Hud/Action Buttons/P_ActionButton_Volleygun";
    private const string SHOOT_GATLING_ICON_PREFAB_RDATA_PATH = "Prefabs/UI/Gameplay Hud/Action Buttons/P_ActionButton_GatlingGun";

    private const string LOOT_POUCH_ICON_PREFAB_RDATA_PATH = "Prefabs/UI/Gameplay Hud/Action Buttons/P_ActionButton_Pouch";
    private const string LOOT_GEM_ICON_PREFAB_RDATA_PATH = "Prefabs/UI/Gameplay Hud/Action Buttons/P_ActionButton_Gem";
    private const string LOOT_BRIEFCASE_ICON_PREFAB_RDATA_PATH = "Prefabs/UI/Gameplay Hud/Action Buttons/P_ActionButton_Briefcase";
    private const string LOOT_DYNAMITE_ICON_PREFAB_RDATA_PATH = "Prefabs/UI/Gameplay Hud/Action Buttons/P_ActionButton_Dynamite";
    private const string LOOT_AMULET_ICON_PREFAB_RDATA_PATH = "Prefabs/UI/Gameplay Hud/Action Buttons/P_ActionButton_Amulet";

    private const string GIVE_AMULET_ICON_PREFAB_RDATA_PATH = "Prefabs/UI/Gameplay Hud/Action Buttons/P_ActionButton_GiveAmulet";
    

    #endregion

    #region Events

    /// <summary>
    /// Fired on each click after the button's own callback, with the clicked button's type;
    /// RaiseOnActionButtonClicked plays a click sound first.
    /// </summary>
    public static Action<EActionButtonType> OnActionButtonClicked;
    /// <summary>
    /// Fired each time a CreateNewActionButton overload hands out a button.
    /// </summary>
    public static Action OnNewActionButtonCreated;

    #endregion

    #region Dictionaries

    /// <summary>
    /// Created on first use as a root object at the origin; newly instantiated buttons are parented
    /// to it.
    /// </summary>
    private static GameObject m_ActionButtonContainer;

    /// <summary>
    /// Setting bit n blocks buttons whose EActionButtonType value is n; RefreshAllShowedButtons
    /// applies it.
    /// </summary>
    public static int ActionButtonsToBlockMask = 0;

    /// <summary>
    /// Key is a prefab, Value is a list with instantiated but not active prefabs of a given type.
    /// If a GO has been activated it moves to mActiveButtons dict
    /// Button is reset before use
    /// </summary>
    private static Dictionary<EActionButtonType, List<GameObject>> mActionButtonPool = new Dictionary<EActionButtonType, List<GameObject>>()
    {
        { EActionButtonType.MoveUp, new List<GameObject>()},
        { EActionButtonType.MoveDown,new List<GameObject>()},
        { EActionButtonType.MoveLeft, new List<GameObject>()},
        { EActionButtonType.MoveRight, new List<GameObject>()},
        { EActionButtonType.MoveTopLeft, new List<GameObject>()},
        { EActionButtonType.MoveTopRight, new List<GameObject>()},
        { EActionButtonType.PunchTarget, new List<GameObject>()},
        { EActionButtonType.ShootTarget, new List<GameObject>()},
        { EActionButtonType.LootPoucn,  new List<GameObject>()},
        { EActionButtonType.LootBriefcase,  new List<GameObject>()},
        { EActionButtonType.LootGem, new List<GameObject>()},
        { EActionButtonType.LootVolleygun, new List<GameObject>()},
        { EActionButtonType.ShootGatlingGun, new List<GameObject>()},
        { EActionButtonType.LootDynamite,  new List<GameObject>()},
        { EActionButtonType.LootAmulet, new List<GameObject>()},
        { EActionButtonType.GiveAmulet, new List<GameObject>()},
    };

    /// <summary>
    /// When we need to clear, we will look up all the buttons, set inactive them and move to pool
    /// </summary>
    private static Dictionary<GameObject, EActionButtonType> mActiveButtons = new Dictionary<GameObject, EActionButtonType>();

    #endregion

    #region Buttons states

    /// <summary>
    /// A MoveDown, MoveRight, MoveTopLeft or MoveTopRight button whose WagonIndex equals this value
    /// is forced interactable whatever the block mask says. -1 matches no button, because buttons
    /// with WagonIndex -1 are skipped.
    /// </summary>
    public static int AllowedMoveWagonIndex = -1;
    /// <summary>
    /// Setting bit n disables punch and shoot buttons aimed at the character whose ECharacter value
    /// is n.
    /// </summary>
    public static int ForbiddenCharactersMask = 0;

    #endregion

    #region Raise commands

    public static void RaiseOnActionButtonClicked(EActionButtonType aActionType)
    {
        BelmeZa.MonoSingleton<SoundManager>.Instance.PlaySound("UI_Game_IconClick");
        if(OnActionButtonClicked != null)
            OnActionButtonClicked(aActionType);
    }

    public static void RaiseOnNewActionButtonCreated()
    {
        if(OnNewActionButtonCreated != null)
            OnNewActionButtonCreated();
    }

    #endregion

    #region Refresh/Clear

    public static void RefreshAllShowedButtons()
    {
        // Covers every button handed out since the last ClearAllButtons, including ones left
        // inactive for lack of a callback.
        foreach (var lb in mActiveButtons)
        {

            ActionButton lButtonMB = lb.Key.GetComponent<ActionButton>();

            // Builds the bit for this type: an enum value of 3 gives 2^3 = 8, and the button is
            // blocked only when ActionButtonsToBlockMask contains 8.
            int lTestMask = (int)Mathf.Pow(2, (int)lb.Value);
            bool lSetInteractable = (ActionButtonsToBlockMask & lTestMask) != lTestMask;


            if (lb.Value == EActionButtonType.MoveDown ||
                lb.Value == EActionButtonType.MoveRight ||
                lb.Value == EActionButtonType.MoveTopLeft ||
                lb.Value == EActionButtonType.MoveTopRight)
            {
                // A matching wagon makes the button interactable and skips the remaining checks,
                // so it overrides the block mask.
                if (lButtonMB.WagonIndex != -1 && lButtonMB.WagonIndex == AllowedMoveWagonIndex)
                {
                    lSetInteractable = true;
                    lButtonMB.SetInteractable(lSetInteractable);
                    continue;
                }
            }

            if (lb.Value == EActionButtonType.PunchTarget || lb.Value == EActionButtonType.ShootTarget)
            {
                // Buttons with Character None keep the type-based result. Others are also disabled
                // when their character's bit is in ForbiddenCharactersMask; for example, a
                // character value of 2 tests mask value 4.
                if (lButtonMB.Character != ECharacter.None)
                {


                    lTestMask = (int)Mathf.Pow(2, (int)lButtonMB.Character);
                    if ((ForbiddenCharactersMask & lTestMask) == lTestMask)
                    {
                        lSetInteractable = false;
                    }
                }
            }
            // Only stores the flag; the ActionButton applies it to its CanvasGroup on its next
            // Update.
            lButtonMB.SetInteractable(lSetInteractable);
        }
    }

    public static void ClearAllButtons()
    {
        foreach (KeyValuePair<GameObject, EActionButtonType> lButtonContainer in mActiveButtons)
        {
            // Entries whose object was destroyed are skipped and dropped by the Clear below, so
            // they never return to the pool.
            if (lButtonContainer.Key == null)
            {
                continue;
            }

            // Without this, listeners added with AddListener would pile up on a reused button and
            // fire old callbacks on the next click.
            lButtonContainer.Key.GetComponentInChildren<Button>().onClick.RemoveAllListeners();

            lButtonContainer.Key.SetActive(false);
            // Only Character and WagonIndex are cleared here; badges, portraits and
            // interactability are reset by ResetAll when the button is reused.
            lButtonContainer.Key.GetComponent<ActionButton>().ResetVariables();

            mActionButtonPool[lButtonContainer.Value].Add(lButtonContainer.Key);
        }

        // Cleared after the loop because a dictionary can't be changed while it is being
        // enumerated.
        mActiveButtons.Clear();
    }

    #endregion

    // CreateActionButton functions that creates action buttons from pool by type and sets in some position


    #region Unified

    /// <summary>
    /// Creates button on wagon, used in hero and villain ActionHandler
    /// </summary>
    /// <param name="aButtonType">Button type</param>
    /// <param name="aWagonIndex">Wagon Index</param>
    /// <param name="aButtonHeight">Is button roof or inside</param>
    /// <param name="aCharacterAttributeList">attributes list to show attribute icons</param>
    /// <param name="aClickCallback">callback when click</param>
    /// <param name="makeButtonNotInteractable">block click</param>
    /// <returns></returns>
    public static ActionButton CreateNewActionButton(EActionButtonType aButtonType, int aWagonIndex,
                                                                    EWagonHeightLayer aButtonHeight,
                                                                    List<ECharacterAttribute> aCharacterAttributeList,
                                                                    Action aClickCallback, bool makeButtonNotInteractable = false)
    {
        // A null callback, which is also what makeButtonNotInteractable produces, leaves the
        // button inactive and without click listeners.
        GameObject lActionButtonObject = GetActionButtonObject(aButtonType, aCharacterAttributeList, makeButtonNotInteractable ? null : aClickCallback);

        switch (aButtonType)
        {
            case EActionButtonType.MoveLeft:
                // Side buttons sit 0.19 units inward from the wagon's edge anchor and one unit
                // higher on the roof. For example, a roof MoveLeft lands at LeftIconPosition +
                // (0.19, 1, 0), and SetZPosAndScale then overwrites z.
                lActionButtonObject.transform.position = BelmeZa.MonoSingleton<Game>.Instance.Logic.Train.Wagons[aWagonIndex].LeftIconPosition.position + new Vector3(0.19f, 0, 0) + Vector3.up*(aButtonHeight == EWagonHeightLayer.Roof ? 1 : 0);
                break;
            case EActionButtonType.MoveRight:
                lActionButtonObject.transform.position = BelmeZa.MonoSingleton<Game>.Instance.Logic.Train.Wagons[aWagonIndex].RightIconPosition.position + new Vector3(-0.19f, 0, 0) + Vector3.up * (aButtonHeight == EWagonHeightLayer.Roof ? 1 : 0);
                break;
            //On roof
            case EActionButtonType.MoveUp:
            case EActionButtonType.MoveDown:
                // Climb buttons share the wagon's top anchor, and roof-move buttons sit 0.5 above
                // it. Types with no case keep whatever position the object already had.
                lActionButtonObject.transform.position = BelmeZa.MonoSingleton<Game>.Instance.Logic.Train.Wagons[aWagonIndex].TopIconPosition.position;
                break;
            case EActionButtonType.MoveTopLeft:
            case EActionButtonType.MoveTopRight:
                lActionButtonObject.transform.position = BelmeZa.MonoSingleton<Game>.Instance.Logic.Train.Wagons[aWagonIndex].TopIconPosition.position + Vector3.up * 0.5f;
                break;
        }

        RaiseOnNewActionButtonCreated();
        SetZPosAndScale(lActionButtonObject);

        // RefreshAllShowedButtons has already run for this button, so WagonIndex or Character set
        // on the returned script count only from the next refresh.
        return lActionButtonObject.GetComponent<ActionButton>();
    }

    /// <summary>
    /// Creates button in arbitary position, used in marshal ActionHandler
    /// </summary>
    /// <param name="aButtonType">Button type</param>
    /// <param name="aPosition">position</param>
    /// <param name="aCharacterAttributeList">attributes list to show attribute icons</param>
    /// <param name="aClickCallback">callback when click</param>
    /// <param name="makeButtonUninteractable">block click</param>
    /// <returns></returns>
    public static ActionButton CreateNewActionButton(EActionButtonType aButtonType, Vector3 aPosition,
                                                    List<ECharacterAttribute> aCharacterAttributeList,
                                                    Action aClickCallback, bool makeButtonUninteractable = false)
    {
        GameObject lActionButtonObject = GetActionButtonObject(aButtonType, aCharacterAttributeList, makeButtonUninteractable ? null : aClickCallback);
        // In this overload the event fires before the position is set.
        RaiseOnNewActionButtonCreated();

        lActionButtonObject.transform.position = aPosition;
        SetZPosAndScale(lActionButtonObject);

        return lActionButtonObject.GetComponent<ActionButton>();
    }

    /// <summary>
    /// Creates button over characters, used in hero and villain ActionHandler
    /// </summary>
    /// <param name="aButtonType">Button type</param>
    /// <param name="aCharacter">Character, over the head of whom create a button</param>
    /// <param name="aCharacterAttributeList">attributes list to show attribute icons</param>
    /// <param name="aClickCallback">callback when click</param>
    /// <param name="makeButtonNotInteractable">block click</param>
    /// <returns></returns>
    public static ActionButton CreateNewActionButton(EActionButtonType aButtonType, BaseController aCharacter,
                                                    List<ECharacterAttribute> aCharacterAttributeList,
                                                    Action aClickCallback, bool makeButtonNotInteractable = false)
    {
        GameObject lActionButtonObject = GetActionButtonObject(aButtonType, aCharacterAttributeList, makeButtonNotInteractable ? null : aClickCallback);
        ActionButton lNewActionButtonScript = lActionButtonObject.GetComponent<ActionButton>();

        // Here we handle two options. If it's only one attacker, we will go with regular action button and activate icon on it and set the position.
        // If more then 1 attacker we need to add markers in first place
        if (aCharacter.ObjectiveMarkerContainer.transform.childCount > 0)
        {
            // When the character has objective markers, they are hidden while this button shows.
            // Clicking brings back every ObjectiveMarker child, and until then the button shows
            // its own marker.
            for (int i = 0; i < aCharacter.ObjectiveMarkerContainer.transform.childCount; i++)
            {
                ObjectiveMarker lObjectiveMarker = aCharacter.ObjectiveMarkerContainer.transform.GetChild(i).GetComponent<ObjectiveMarker>();
                if (lObjectiveMarker != null)
                {
                    lObjectiveMarker.gameObject.SetActive(false);
                }
            }

            Button lButton = lActionButtonObject.GetComponentInChildren<Button>();
            // Added directly on the Button whether or not a callback was given; ClearAllButtons
            // removes it along with the others.
            lButton.onClick.AddListener(() =>
            {
                for (int i = 0; i < aCharacter.ObjectiveMarkerContainer.transform.childCount; i++)
                {
                    ObjectiveMarker lObjectiveMarker = aCharacter.ObjectiveMarkerContainer.transform.GetChild(i).GetComponent<ObjectiveMarker>();
                    if (lObjectiveMarker != null)
                    {
                        lObjectiveMarker.gameObject.SetActive(true);
                    }
                    
                }
            });
            lNewActionButtonScript.ActivateObjectiveMarker();
        }

        switch (aButtonType)
        {
            case EActionButtonType.ShootTarget:
            case EActionButtonType.PunchTarget:
                // Punch and shoot buttons float 1.5 units above the character; other types keep
                // their previous position.
                lActionButtonObject.transform.position = aCharacter.transform.position + Vector3.up * 1.5f;
                break;
        }

        RaiseOnNewActionButtonCreated();
        SetZPosAndScale(lActionButtonObject);

        return lNewActionButtonScript;
    }

    /// <summary>
    /// Puts the button on a fixed z plane of -0.66 at scale 0.95, overriding the unit scale set
    /// when the prefab was instantiated.
    /// </summary>
    public static void SetZPosAndScale(GameObject aActionButton)
    {
        aActionButton.transform.position = new Vector3(aActionButton.transform.position.x, aActionButton.transform.position.y, -0.66f);
        aActionButton.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
    }

    #endregion


    #region Instantiate / Set position

    /// <summary>
    /// Gets a new action button from pool or instantiates on in needed.
    /// Pool is sorted by type.
    /// </summary>
    /// <returns></returns>
    private static GameObject GetActionButtonObject(EActionButtonType aButtonType, List<ECharacterAttribute> aAttributeList, Action aClickCallback)
    {
        // Unity's null check also recreates the container if it was destroyed.
        if (m_ActionButtonContainer == null)
        {
            m_ActionButtonContainer = new GameObject("Action Buttons");
            m_ActionButtonContainer.transform.position = Vector3.zero;
        }

        GameObject lActionButton;
        // Each type has its own pool list, and pooled objects are taken from the front; a type
        // missing from the pool dictionary makes this indexer throw.
        if (mActionButtonPool[aButtonType].Count > 0)
        {
            lActionButton = mActionButtonPool[aButtonType][0];
            // A pooled object destroyed elsewhere is dropped and the lookup retried; the recursion
            // ends once a live object is found or the list is empty.
            if (lActionButton == null)
            {
                mActionButtonPool[aButtonType].RemoveAt(0);
                return GetActionButtonObject(aButtonType, aAttributeList, aClickCallback);
            }
            mActiveButtons.Add(lActionButton, aButtonType);
            mActionButtonPool[aButtonType].Remove(lActionButton);

            // The button is active only when it can be clicked; with a null callback it stays
            // hidden but is still tracked as shown.
            lActionButton.SetActive(aClickCallback != null);
        }
        else
        {
            // Instantiate keeps the prefab's world position, and SetParent with true preserves it
            // under the container.
            lActionButton = Object.Instantiate(GetButtonRDataByType(aButtonType).target as GameObject);
            lActionButton.transform.SetParent(m_ActionButtonContainer.transform, true);
            lActionButton.transform.localScale = Vector3.one;

            mActiveButtons.Add(lActionButton, aButtonType);

            if (aClickCallback == null)
            {
                lActionButton.SetActive(false);
            }
        }

        if (aClickCallback != null)
        {
            Button lActionButtonComponent = lActionButton.GetComponentInChildren<Button>();
            // The caller's callback runs first, then the click event with its sound.
            lActionButtonComponent.onClick.AddListener(aClickCallback.Invoke);
            lActionButtonComponent.onClick.AddListener(() => { RaiseOnActionButtonClicked(aButtonType); });
        }

        ActionButton lActionButtonScript = lActionButton.GetComponent<ActionButton>();
        // ResetAll runs before SetAttributes so the previous use's badges are cleared before the
        // new ones are switched on.
        lActionButtonScript.ResetAll();
        lActionButtonScript.SetAttributes(aAttributeList);

        // Recomputes interactability for all shown buttons, not only the new one.
        RefreshAllShowedButtons();

        return lActionButton;
    }

    private static RData GetButtonRDataByType(EActionButtonType aButtonType)
    {
        switch (aButtonType)
        {
            case EActionButtonType.MoveLeft:
                return RData.FromPath(LEFT_ARROW_PREFAB_RDATA_PATH, typeof(GameObject));
            case EActionButtonType.MoveRight:
                return RData.FromPath(RIGHT_ARROW_PREFAB_RDATA_PATH, typeof(GameObject));
            case EActionButtonType.MoveUp:
                return RData.FromPath(UP_ARROW_PREFAB_RDATA_PATH, typeof(GameObject));
            case EActionButtonType.MoveDown:
                return RData.FromPath(DOWN_ARROW_PREFAB_RDATA_PATH, typeof(GameObject));
            case EActionButtonType.MoveTopLeft:
                return RData.FromPath(TOP_LEFT_ARROW_PREFAB_RDATA_PATH, typeof(GameObject));
            case EActionButtonType.MoveTopRight:
                return RData.FromPath(TOP_RIGHT_ARROW_PREFAB_RDATA_PATH, typeof(GameObject));
            case EActionButtonType.PunchTarget:
                return RData.FromPath(PUNCH_ICON_PREFAB_RDATA_PATH, typeof(GameObject));
            case EActionButtonType.ShootTarget:
                return RData.FromPath(SHOOT_ICON_PREFAB_RDATA_PATH , typeof(GameObject));
            case EActionButtonType.LootPoucn:
                return RData.FromPath(LOOT_POUCH_ICON_PREFAB_RDATA_PATH, typeof(GameObject));
            case EActionButtonType.LootGem:
                return RData.FromPath(LOOT_GEM_ICON_PREFAB_RDATA_PATH, typeof(GameObject));
            case EActionButtonType.LootBriefcase:
                return RData.FromPath(LOOT_BRIEFCASE_ICON_PREFAB_RDATA_PATH, typeof(GameObject));
            case EActionButtonType.LootVolleygun:
                return RData.FromPath(VOLLEYGUN_ICON_PREFAB_RDATA_PATH, typeof(GameObject));
            case EActionButtonType.ShootGatlingGun:
                return RData.FromPath(SHOOT_GATLING_ICON_PREFAB_RDATA_PATH, typeof(GameObject));
            case EActionButtonType.LootDynamite:
                return RData.FromPath(LOOT_DYNAMITE_ICON_PREFAB_RDATA_PATH, typeof(GameObject));
            case EActionButtonType.LootAmulet:
                return RData.FromPath(LOOT_AMULET_ICON_PREFAB_RDATA_PATH, typeof(GameObject));
            case EActionButtonType.GiveAmulet:
                return RData.FromPath(GIVE_AMULET_ICON_PREFAB_RDATA_PATH, typeof(GameObject));
        }
        // Types with no prefab path return null.
        return null;
    }

    #endregion
}

}
