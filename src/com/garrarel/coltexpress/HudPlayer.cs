using System.Collections.Generic;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// One player's part of the HUD: the cards in hand and the deck they are drawn from.
	/// </summary>
	public class HudPlayer
	{
		public HudCards Cards;
		public HudDeck Deck;
		public Player Player;

		/// <summary>
		/// Puts each card visual where the player's data says it is: the hand's cards in the hand
		/// (laid out again), the deck's cards under the deck, hidden. Cards still flying out of the
		/// deck are left alone when asked.
		/// </summary>
		public void RefreshCardsParents(bool skipBeingDrawn = false)
		{
			if (Player == null || Player.Data == null)
			{
				return;
			}

			HashSet<string> inHand = new HashSet<string>();
			foreach (ActionData data in Player.Hand.GetCopyOfCards())
			{
				inHand.Add(data.CardID);
			}

			List<ActionCard> shown = new List<ActionCard>();
			foreach (Transform child in Cards.transform)
			{
				ActionCard card = CardManager.Instance.GetCard(child.gameObject);
				if (card != null && !inHand.Contains(card.ActionData.CardID))
				{
					shown.Add(card);
				}
			}
			foreach (ActionCard card in shown)
			{
				Cards.Remove(card);
			}

			foreach (ActionData data in Player.Deck.GetCards())
			{
				ActionCard card = CardManager.Instance.GetCard(data);
				if (card != null && !(skipBeingDrawn && Deck.IsBeingDrawn(card)))
				{
					Deck.Put(card);
				}
			}

			foreach (ActionData data in Player.Hand.GetCopyOfCards())
			{
				ActionCard card = CardManager.Instance.GetCard(data);
				if (card == null || (skipBeingDrawn && Deck.IsBeingDrawn(card)))
				{
					continue;
				}
				Deck.EndDraw(card);
				Label(card);
				Cards.Add(card);
			}

			if (!skipBeingDrawn)
			{
				Deck.EndAllDraws();
			}
			Cards.ReorganizeCards();
		}

		/// <summary>
		/// A human's card in hand is named by its id and shows its action; an AI's card stays
		/// hidden until the pile presents it.
		/// </summary>
		private void Label(ActionCard aCard)
		{
			aCard.Visual.name = Player.IsHuman ? aCard.ActionData.CardID : aCard.ActionData.Owner + "_Card";
			Transform label = aCard.Visual.transform.Find("Label");
			TMPro.TMP_Text text = label != null ? label.GetComponent<TMPro.TMP_Text>() : null;
			if (text != null)
			{
				text.text = Player.IsHuman ? aCard.ActionData.ActionType.ToString() : string.Empty;
			}
		}
	}
}
