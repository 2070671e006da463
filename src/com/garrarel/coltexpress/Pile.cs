using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The pile of cards played during the scheming phase, revealed one by one in the action
	/// phase: flipped over at its start, then each card is popped in play order and presented.
	/// A card laid on it joins the game's played cards, which go back to their owners' decks at
	/// the end of the round.
	/// </summary>
	public class Pile : MonoBehaviour
	{
		public Transform m_CardsRoot;
		public Transform m_PresentPosition;
		public float m_CardSpacing = 0.3f;
		public float m_CardDepth = 0.01f;
		public float m_FlipTime = 0.5f;
		public float m_PresentTime = 0.3f;
		public float m_PresentScale = 1.5f;

		private readonly List<GameObject> m_Cards = new List<GameObject>();
		private GameObject m_Presented;

		public int Count
		{
			get { return m_Cards.Count; }
		}

		public void Add(GameObject aCard, bool aAnimate)
		{
			if (!m_Cards.Contains(aCard))
			{
				m_Cards.Add(aCard);
				ActionCard card = CardManager.Instance.GetCard(aCard);
				if (card != null)
				{
					Game.Instance.Logic.CardPlayed.ReturnCard(card.ActionData);
				}
			}
			aCard.transform.SetParent(m_CardsRoot, true);
			Vector3 basePosition = GetBasePosition(m_Cards.IndexOf(aCard));
			if (aAnimate)
			{
				aCard.transform.DOLocalMove(basePosition, m_PresentTime);
			}
			else
			{
				aCard.transform.localPosition = basePosition;
			}
		}

		/// <summary>
		/// Takes the next card of the pile (the one of this action, or else the first played) and
		/// shows it face up in front; the card shown before leaves the screen.
		/// </summary>
		public GameObject PopAndPresent(ActionData aAction, Action aCallback)
		{
			HidePresented();
			GameObject card = null;
			ActionCard actionCard = CardManager.Instance.GetCard(aAction);
			if (actionCard != null && m_Cards.Contains(actionCard.Visual))
			{
				card = actionCard.Visual;
			}
			else if (m_Cards.Count > 0)
			{
				card = m_Cards[0];
				actionCard = CardManager.Instance.GetCard(card);
			}

			if (card == null)
			{
				if (aCallback != null)
				{
					aCallback();
				}
				return null;
			}

			m_Cards.Remove(card);
			m_Presented = card;
			card.transform.DOKill();
			card.transform.SetParent(m_PresentPosition, true);
			if (actionCard != null)
			{
				card.name = actionCard.ActionData.CardID;
				Transform label = card.transform.Find("Label");
				TMPro.TMP_Text text = label != null ? label.GetComponent<TMPro.TMP_Text>() : null;
				if (text != null)
				{
					text.text = actionCard.ActionData.ActionType.ToString();
				}
				actionCard.ResetRotation();
				actionCard.ShowFrontFace(false);
			}
			Sequence sequence = DOTween.Sequence();
			sequence.Append(card.transform.DOLocalMove(Vector3.zero, m_PresentTime));
			sequence.Join(card.transform.DOScale(Vector3.one * m_PresentScale, m_PresentTime));
			if (aCallback != null)
			{
				sequence.OnComplete(() => aCallback());
			}
			return card;
		}

		/// <summary>
		/// Turns the pile over, so the first card played comes first; then the callback.
		/// </summary>
		public void Flip(Action aCallback)
		{
			MoveAllCardsToBasePosition();
			Sequence sequence = DOTween.Sequence();
			sequence.Append(m_CardsRoot.DOLocalRotate(new Vector3(0f, 0f, 180f), m_FlipTime));
			sequence.Append(m_CardsRoot.DOLocalRotate(Vector3.zero, 0f));
			sequence.OnComplete(() =>
			{
				if (aCallback != null)
				{
					aCallback();
				}
			});
		}

		public void RemoveAllCardsOfType(ECharacter aCharacter)
		{
			List<GameObject> removed = m_Cards.FindAll(aCard =>
			{
				ActionCard card = CardManager.Instance.GetCard(aCard);
				return card != null && card.ActionData.Owner == aCharacter;
			});
			foreach (GameObject card in removed)
			{
				m_Cards.Remove(card);
				card.transform.DOKill();
				card.SetActive(false);
			}
			MoveAllCardsToBasePosition();
		}

		public void MoveAllCardsToBasePosition()
		{
			for (int i = 0; i < m_Cards.Count; i++)
			{
				m_Cards[i].transform.DOKill();
				m_Cards[i].transform.SetParent(m_CardsRoot, true);
				m_Cards[i].transform.localPosition = GetBasePosition(i);
				m_Cards[i].transform.localScale = Vector3.one;
			}
		}

		/// <summary>
		/// Back to the start of a round: no turn, no card shown in front.
		/// </summary>
		public void ResetRotation()
		{
			m_CardsRoot.localEulerAngles = Vector3.zero;
			HidePresented();
		}

		public float GetNextCardZPos()
		{
			return GetBasePosition(m_Cards.Count).z;
		}

		public Transform GetNextCardTransform(ActionCard aCard)
		{
			return m_CardsRoot;
		}

		private Vector3 GetBasePosition(int aIndex)
		{
			return new Vector3(aIndex * m_CardSpacing, 0f, -aIndex * m_CardDepth);
		}

		private void HidePresented()
		{
			if (m_Presented != null)
			{
				m_Presented.transform.DOKill();
				m_Presented.transform.localScale = Vector3.one;
				m_Presented.SetActive(false);
				m_Presented = null;
			}
		}
	}
}
