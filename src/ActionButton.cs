/*
 * Controls how one pooled HUD action button looks: which attribute badges, character portrait and
 * objective marker show, and whether the button takes input. The pool owner calls ResetAll to
 * clear the button, then SetAttributes to switch badges on. Callers may also set Character,
 * WagonIndex and interactability. Interactability is kept in isDisabled and reaches the
 * CanvasGroup only through the private SetInteractable. That method runs in ResetAll and again
 * every frame in Update, so SetInteractable(bool) shows on the next frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ActionButton : MonoBehaviour
{

    #region Fields          

    /// <summary>
    /// Badge objects switched on by SetAttributes and off by ResetAll, which null-check them before
    /// use.
    /// </summary>
    public GameObject m_PunchAndLoot;
    public GameObject m_ShootUpDown;
    public GameObject m_ChooseAnotherTarget;
    public GameObject m_PowerfullShot;
    public GameObject m_Amulet;
    public GameObject m_Confused;

    public GameObject CheyennePortraitIcon;
    public GameObject BellePortraitIcon;
    public GameObject GhostPortraitIcon;
    public GameObject TucoPortraitIcon;
    public GameObject DocPortraitIcon;
    public GameObject DjangoPortraitIcon;

    public GameObject ObjectiveMarker;

    /// <summary>
    /// Whole-button CanvasGroup whose interactable, blocksRaycasts and alpha follow isDisabled:
    /// alpha is 1 when enabled and 0.5 when disabled.
    /// </summary>
    public CanvasGroup m_AlphaObject;
    /// <summary>
    /// Separate CanvasGroup that the amulet effect dims to 0.5 and ResetAll restores to 1.
    /// </summary>
    public CanvasGroup m_AlphaSpecialObject;

    /// <summary>
    /// Pending disabled state, applied to m_AlphaObject only when the parameterless SetInteractable
    /// runs.
    /// </summary>
    private bool isDisabled = false;
    private ButtonIgloo m_ButtonComponent;

    /// <summary>
    /// Character and WagonIndex are read by ActionButtonCreator.RefreshAllShowedButtons; None and
    /// -1 mean unset.
    /// </summary>
    public ECharacter Character = ECharacter.None;
    public int WagonIndex = -1;

    /// <summary>
    /// Holds the list last passed to SetAttributes by reference, so Update also sees later changes
    /// the caller makes to that list.
    /// </summary>
    private List<ECharacterAttribute> m_aAttributeList = new List<ECharacterAttribute>();

    /// <summary>
    /// Maps each character to its portrait object; filled in Awake, so ShowIcon before Awake finds
    /// an empty map.
    /// </summary>
    private Dictionary<ECharacter, GameObject> m_CharacterIcons = new Dictionary<ECharacter, GameObject>();

    #endregion Fields 
    #region Properties

    public ButtonIgloo ButtonComponent
    {
        get
        {
            // Looked up on first access and cached; Unity's null check also triggers a new lookup
            // if the cached component was destroyed.
            if (m_ButtonComponent == null)
            {
                m_ButtonComponent = GetComponentInChildren<ButtonIgloo>();
            }
            return m_ButtonComponent;
        }
    }

    #endregion Properties 

    #region Methods         

    /// <summary>
    /// Call it if u want to reuse action button and clear its variables
    /// </summary>
    public void ResetVariables()
    {
        Character = ECharacter.None;
        WagonIndex = -1;
    }

    public void Awake()
    {
        m_CharacterIcons = new Dictionary<ECharacter, GameObject>()
        {
            {ECharacter.Cheyenne, CheyennePortraitIcon },
            {ECharacter.Belle, BellePortraitIcon },
            {ECharacter.Ghost, GhostPortraitIcon},
            { ECharacter.Tuco, TucoPortraitIcon},
            { ECharacter.Doc, DocPortraitIcon},
            { ECharacter.Django, DjangoPortraitIcon}
        };
    }

    public void Update()
    {
		// A ChooseAnotherTarget attribute forces the button disabled every frame and overrides
		// SetInteractable(true) until ResetAll clears both the list and the flag.
		if (m_aAttributeList.Contains (ECharacterAttribute.ChooseAnotherTarget))
		{
			isDisabled = true;
		}
		SetInteractable ();
    }

    public void SetAttributes(List<ECharacterAttribute> aAttributeList)
    {
        m_aAttributeList = aAttributeList;
        for (int i = 0; i < aAttributeList.Count; i++)
        {
            ECharacterAttribute lAttr = aAttributeList[i];

            // Relies on the enum's declaration order: every value from ChooseAnotherTarget through
            // TakesNoDamage enters the switch, and values in that range with no case do nothing.
            if (lAttr >= ECharacterAttribute.ChooseAnotherTarget &&
                lAttr <= ECharacterAttribute.TakesNoDamage)
            {
                switch (lAttr)
                {
                    case ECharacterAttribute.ChooseAnotherTarget:
                        {
                            if (m_ChooseAnotherTarget != null)
                                m_ChooseAnotherTarget.SetActive(true);

                            break;
                        }
                    case ECharacterAttribute.PowerfullShot:
                        {
                            if (m_PowerfullShot != null)
                                m_PowerfullShot.SetActive(true);

                            break;
                        }
                    case ECharacterAttribute.UpDownShot:
                        {
                            if (m_ShootUpDown != null)
                                m_ShootUpDown.SetActive(true);

                            break;
                        }
                    case ECharacterAttribute.PunchAndLoot:
                        {
                            if (m_PunchAndLoot != null)
                                m_PunchAndLoot.SetActive(true);

                            break;
                        }
                    // The amulet effect reads which badges are already active, so its result
                    // depends on TakesNoDamage coming after ChooseAnotherTarget, PowerfullShot and
                    // UpDownShot in the list.
                    case ECharacterAttribute.TakesNoDamage:
                        {
                            if (m_Amulet != null)
                                SetAmuletFx();

                            break;
                        }
                }
            }
            else if (lAttr == ECharacterAttribute.NightTime)
            {
                if (m_Confused != null)
                    m_Confused.SetActive(true);
            }
        }
    }

    public void ShowIcon(ECharacter aCharacterIconToShow)
    {
        // Characters missing from the map, None included, and portraits left unassigned are
        // ignored.
        if(m_CharacterIcons.ContainsKey(aCharacterIconToShow) && m_CharacterIcons[aCharacterIconToShow] != null)
        {
            m_CharacterIcons[aCharacterIconToShow].SetActive(true);
        }
    }
    /// <summary>
    /// Call it if u want to reuse action button and make it look like new
    /// </summary>
    public void ResetAll()
    {
        // A fresh list detaches the list the caller passed to the previous SetAttributes.
        m_aAttributeList = new List<ECharacterAttribute>();

        // Clearing the flag before SetInteractable() makes the CanvasGroup interactable at alpha 1
        // at once, without waiting for Update.
        isDisabled = false;

        if (m_AlphaSpecialObject != null)
            m_AlphaSpecialObject.alpha = 1f;

        if (m_PunchAndLoot != null)
            m_PunchAndLoot.SetActive(false);
        if (m_ShootUpDown != null)
            m_ShootUpDown.SetActive(false);
        if (m_ChooseAnotherTarget != null)
            m_ChooseAnotherTarget.SetActive(false);
        if (m_PowerfullShot != null)
            m_PowerfullShot.SetActive(false);
        if (m_Amulet != null)
            m_Amulet.SetActive(false);
        if (m_Confused != null)
            m_Confused.SetActive(false);

        SetInteractable();
        if (m_AlphaObject != null)
        {
            m_AlphaObject.alpha = 1f;
        }
        // Turns back on the ButtonIgloo component that the amulet effect may have disabled.
        ButtonComponent.enabled = true;

        // ObjectiveMarker has no null check, so every button prefab must assign it.
        ObjectiveMarker.SetActive(false);
        foreach (var lCharacterIcon in m_CharacterIcons.Values)
        {
            if(lCharacterIcon != null)
            {
                lCharacterIcon.SetActive(false);
            }
        }

    }

    public void ActivateObjectiveMarker()
    {
        ObjectiveMarker.SetActive(true);
    }

    /// <summary>
    /// Dims the special group to 0.5, but keeps it at 1 when ChooseAnotherTarget shows together
    /// with PowerfullShot or UpDownShot. When UpDownShot shows, it also marks the button disabled
    /// and turns off its ButtonIgloo. It reads activeSelf, so only badges turned on earlier in the
    /// same SetAttributes pass count.
    /// </summary>
    private void SetAmuletFx()
    {
        m_Amulet.SetActive(true);
        m_AlphaSpecialObject.alpha = 0.5f;
        if (m_ChooseAnotherTarget.activeSelf)
        {
            if (m_PowerfullShot.activeSelf || m_ShootUpDown.activeSelf)
            {
                m_AlphaSpecialObject.alpha = 1;
            }
        }
        if (m_ShootUpDown.activeSelf)
        {
            SetInteractable(false);
            ButtonComponent.enabled = false;
        }
    }

    /// <summary>
    /// Only records the state; the visible change happens at the next Update or ResetAll.
    /// </summary>
    public void SetInteractable(bool interactebleValue)
    {
        isDisabled = !interactebleValue;
    }

    private void SetInteractable()
    {
        bool interactable = !isDisabled;
        if (m_AlphaObject == null)
        {
            return;
        }

        m_AlphaObject.interactable = interactable;
        m_AlphaObject.blocksRaycasts = interactable;
        m_AlphaObject.alpha = interactable ? 1 : 0.5f;
    }
    #endregion Methods    
}
