using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// An action card on screen: its visual and the action data it carries. The card id is
	/// "owner_type_number", the number telling apart the cards of the same owner and type.
	/// </summary>
	public class ActionCard : Card
	{
		public ActionData ActionData { get; private set; }

		public ActionCard(GameObject aVisual, ECharacter aOwner, EActionType aActionType, int aNumber, bool aShowFrontFace)
		{
			Visual = aVisual;
			ActionData = new ActionData();
			ActionData.Owner = aOwner;
			ActionData.ActionType = aActionType;
			ActionData.CardID = aOwner + "_" + aActionType + "_" + aNumber;

			ActionCardComponent lComponent = aVisual.GetComponent<ActionCardComponent>();
			if (lComponent != null)
			{
				lComponent.ActionCard = this;
				lComponent.Initialize();
			}

			if (aShowFrontFace)
			{
				ShowFrontFace(false);
			}
		}
	}
}
