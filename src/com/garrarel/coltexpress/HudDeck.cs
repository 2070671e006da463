/*
 * Moves card visuals between the deck and the draw animation. DrawFromDeck places a card on the
 * deck and marks it as being drawn, and the mark stays until EndDraw, EndAllDraws or Put clears
 * it. HudPlayer.RefreshCardsParents reads this mark so that it leaves flying cards where they are.
 * Put parks a card under the deck, hidden and with its collider turned off.
 */
using System.Collections.Generic;
using allalor.coltexpress.input;
using DG.Tweening;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// A player's deck on the HUD, from which drawn cards fly into the hand. Its cards wait under
	/// it, hidden; a tap on the deck asks its hand for a draw.
	/// </summary>
	public class HudDeck : MonoBehaviour
	{
		/// <summary>
		/// Seconds that the scale tween of a drawn card lasts.
		/// </summary>
		public float DrawTime = 0.2f;

		private HudCards m_Cards;
		private Player m_Player;
		private readonly HashSet<ActionCard> m_BeingDrawn = new HashSet<ActionCard>();

		public void Initialize(Player aPlayer, HudCards aCards)
		{
			m_Player = aPlayer;
			m_Cards = aCards;
			ClickDetector detector = GetComponent<ClickDetector>();
			if (detector != null)
			{
				detector.OnTouchUpDetection += OnTapped;
			}
		}

		/// <summary>
		/// Returns the sequence so the caller can extend or play it. If the CardManager does not
		/// know the card, the sequence comes back empty.
		/// </summary>
		public Sequence DrawFromDeck(ActionData aCard)
		{
			Sequence sequence = DOTween.Sequence();
			ActionCard card = CardManager.Instance.GetCard(aCard);
			if (card == null)
			{
				return sequence;
			}
			m_BeingDrawn.Add(card);
			// The card is detached from its parent before being placed on the deck, so no parent
			// moves it during the draw.
			card.Visual.transform.SetParent(null, true);
			card.Visual.transform.position = transform.position;
			card.Visual.transform.localScale = Vector3.one;
			card.Visual.SetActive(true);
			sequence.Append(card.Visual.transform.DOScale(Vector3.one, DrawTime));
			return sequence;
		}

		public bool IsBeingDrawn(ActionCard aCard)
		{
			return m_BeingDrawn.Contains(aCard);
		}

		public void EndDraw(ActionCard aCard)
		{
			m_BeingDrawn.Remove(aCard);
		}

		public void EndAllDraws()
		{
			m_BeingDrawn.Clear();
		}

		public void Put(ActionCard aCard)
		{
			m_BeingDrawn.Remove(aCard);
			GameObject visual = aCard.Visual;
			// Stops any tween still moving the card, so a draw in progress cannot pull it back out
			// of the deck.
			visual.transform.DOKill();
			visual.transform.SetParent(transform, false);
			visual.transform.localPosition = Vector3.zero;
			visual.transform.localScale = Vector3.one;
			Collider collider = visual.GetComponent<Collider>();
			if (collider != null)
			{
				collider.enabled = false;
			}
			visual.SetActive(false);
		}

		private void OnTapped(TouchInfo aInfo)
		{
			PlayerEntity current = Game.Instance.Logic.CurrentPlayer;
			if (m_Cards != null && m_Cards.IsAllowedToPlay && current == m_Player && current.IntelligenceLevel == EPlayerIntelligenceLevel.Human)
			{
				m_Cards.ClickOnDeck();
			}
		}
	}
}
