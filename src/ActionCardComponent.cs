/*
 * Unity component for an action card. Initialize copies the card's action type and owner, as ints,
 * into a TutorialPointerTarget on the same object if there is one. ShowCountNumber shows "x" plus
 * the amount and leaves the label as it was for zero or less.
 */
using UnityEngine;
using com.garrarel.coltexpress;
using BelmeZa;
using TMPro;

public class ActionCardComponent : MonoBehaviour
{
	public TextMeshPro CountMesh;
	public ActionCard ActionCard;

	public void Initialize()
	{
		TutorialPointerTarget pointer = this.gameObject.GetComponent<TutorialPointerTarget>();

		if( pointer != null )
		{
			pointer.ActionType = (int)ActionCard.ActionData.ActionType;
			pointer.TargetCharacter = (int)ActionCard.ActionData.Owner;
		}
	}
	public void ShowCountNumber( int aAmount = 0 )
	{
		if( aAmount <= 0)
		{
			return;
		}
		this.CountMesh.text = "x" + aAmount;
		this.CountMesh.gameObject.SetActive( true );
	}
	public void HideCountNumber()
	{
		this.CountMesh.gameObject.SetActive( false );
	}
}
