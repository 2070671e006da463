/*
 * Shows one player's seat on the character-selection screen: either an empty placeholder or
 * exactly one character's artwork, plus a name label and a timer. Select hides every picture and
 * then turns on the one for the given character. While the placeholder is up, the name label is
 * hidden in offline games. In online games the label is left alone, so a player name set elsewhere
 * stays visible. The timer panel lives under the placeholder object.
 */
using BelmeZa.Extension.Unity;

using TMPro;
using UnityEngine;

public class CharacterSelectionPortrait : MonoBehaviour
{
    public GameObject           m_Empty;
    public GameObject           m_Django;
    public GameObject           m_Belle;
    public GameObject           m_Doc;
    public GameObject           m_Ghost;
    public GameObject           m_Tuco;
    public GameObject           m_Cheyenne;
    public TextMeshProUGUI	    m_TextName;
    public CharacterSelectionTimer m_Timer;

    /// <summary>
    /// Starts with the placeholder shown and every character hidden.
    /// </summary>
    void Start()
    {
        HideAllCharacter();
    }

    //___________________________________________
    public void SetActiveTimer(bool aActive)
    {
        // Finds the child named "PNL_Timer" under the placeholder, so the timer can only be seen
        // while the placeholder itself is active.
        m_Empty.transform.FindChildByNameExt( "PNL_Timer" ).gameObject.SetActive( aActive );
    }

    //___________________________________________
    public void DisplayName(bool aActive)
    {
        m_TextName.gameObject.SetActive(aActive);
    }

    //___________________________________________
    public void SetName(string aText)
    {
        m_TextName.text = aText;
    }

    //___________________________________________
    public void Select(ECharacter aCharactere)
    {
        // Resets to the placeholder first, so at most one character picture is ever active after
        // this call.
        HideAllCharacter();

        switch(aCharactere)
        {
            case ECharacter.Belle:
                m_Empty.SetActive(false);
                m_Belle.SetActive(true);
                break;
            case ECharacter.Cheyenne:
                m_Empty.SetActive(false);
                m_Cheyenne.SetActive(true);
                break;
            case ECharacter.Django:
                m_Empty.SetActive(false);
                m_Django.SetActive(true);
                break;
            case ECharacter.Doc:
                m_Empty.SetActive(false);
                m_Doc.SetActive(true);
                break;
            case ECharacter.Ghost:
                m_Empty.SetActive(false);
                m_Ghost.SetActive(true);
                break;
            case ECharacter.Tuco:
                m_Empty.SetActive(false);
                m_Tuco.SetActive(true);
                break;
            default:
                // Unknown or None values end up here and leave the placeholder showing, so the
                // name block below is skipped.
                Debug.LogError("CharacterSelectionPortrait::Selecte: " + aCharactere.ToString());
                break;
        }

        // Offline only, the label switches from hidden to the localized character name once a
        // character is shown. Online, the label keeps the player name.
        if (!m_Empty.activeSelf && !com.garrarel.coltexpress.Game.Instance.Setup.IsOnline)
        {
            SetName(LocalizationUtil.LocalizeCharacterName(aCharactere));
            m_TextName.gameObject.SetActive(true);              
        }
    }

    //___________________________________________
    private void HideAllCharacter()
    {
        m_Empty.SetActive(true);
        m_Django.SetActive(false);
        m_Belle.SetActive(false);
        m_Doc.SetActive(false);
        m_Ghost.SetActive(false);
        m_Tuco.SetActive(false);
        m_Cheyenne.SetActive(false);

        // Online labels carry player names set by the selection screen, so they are not hidden on
        // reset.
        if (!com.garrarel.coltexpress.Game.Instance.Setup.IsOnline)
        {
            DisplayName(false);
        }
    }
}
