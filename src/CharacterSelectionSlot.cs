/*
 * Drives one character button on the selection grid and its separate "select" button. The
 * character button's enabled flag records whether the character is still free. SelectCharacter
 * flips that flag and plays the normal or disabled animation. ClickCharacter only plays the
 * highlight animation while the character is still free. The select button's interactable state is
 * mirrored in a private flag so OnEnabled can apply it again.
 */
using BelmeZa.Console;

using UnityEngine;

public class CharacterSelectionSlot : MonoBehaviour
{
    public ECharacter			 	m_Charater;
    public Animator					m_CharacterButtonAnimator;
    public Animator					m_SelectButtonAnimator;
	public ButtonIgloo				m_ButtonIgloo;
	public ButtonIgloo				m_SelectButtonIgloo;

	/// <summary>
	/// Last value given to SetSelectButton, kept so OnEnabled can reapply it to the select button.
	/// </summary>
	private bool					m_Interactable;

	public void OnEnabled()
	{
		m_SelectButtonIgloo.interactable = m_Interactable;
	}

	public void ClickCharacter( bool aState, bool aCharacterSelected = false )
	{
		// A disabled character button marks a character already taken, so clicks on it change
		// nothing.
		if( m_ButtonIgloo.enabled == false )
		{
			return;
		}

        string lAnimName = "BTN_Portrait_Normal";

		if( aState )
		{
			lAnimName = "BTN_Portrait_Selected";
        }

		m_CharacterButtonAnimator.Play(lAnimName);

		// Once the player has confirmed a character, the select button is locked
		// (SetSelectButton(false)).
		if( aCharacterSelected )
		{
			SetSelectButton( !aCharacterSelected );
		}
    }

	// ___________________________________________
	public void SelectCharacter( bool aState )
	{
		string lAnimName = "BTN_Portrait_Disabled";
 
		if( aState )
		{
			lAnimName = "BTN_Portrait_Normal";
		}

		m_CharacterButtonAnimator.Play( lAnimName );

		// IsNotUsedByOtherPlayer reads this flag, so passing false here also takes the character
		// out of random picks.
		m_ButtonIgloo.enabled	= aState;
	}

	// ___________________________________________
	public void SetSelectButton( bool aState )
	{
		m_SelectButtonIgloo.interactable	= aState;
		m_Interactable						= aState;
    }

	// ___________________________________________
    public bool IsNotUsedByOtherPlayer
	{
		get
		{
			return m_ButtonIgloo.enabled;
		}
	}
}
