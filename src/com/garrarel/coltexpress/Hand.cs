/*
 * Represents a player's hand of action cards, kept sorted by action type. AddCard sorts after
 * every insertion. Changes made through AddCard, RemoveCard by index or DiscardHand raise
 * OnHandChanged. Bullet cards stay in the hand but are never counted as playable or offered as
 * possible actions. Serialization writes and reads only the card list.
 */
using System.Collections.Generic;
using OptimizedSerialization;
using System.IO;
using System;
using System.Linq;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Compares only ActionType, so cards of the same type compare as equal.
	/// </summary>
	class ActionCardComparer : IComparer<ActionData>
	{
		public int Compare(ActionData x, ActionData y)
		{
			return x.ActionType.CompareTo(y.ActionType);
		}
	}

	public class Hand : IOptzSerializable
	{
		public event Action OnHandChanged;
		private List <ActionData> m_cards;
		private List<int> m_PlayableCardsIndex;

		#region Public functions
		public Hand()
		{
			m_cards = new List<ActionData>(16);
			m_PlayableCardsIndex = new List<int>(16);
		}
		public int CardCount { get { return (m_cards.Count);}}

		public void OrderCards()
		{
			m_cards.Sort(new ActionCardComparer());
		}

		public ActionData RemoveCard(string cardID)
		{
			// Removes by card id without raising OnHandChanged, unlike the index overload. Returns
			// null when no card has that id.
			ActionData lResult = m_cards.Find(o => o.CardID == cardID);
			if (lResult != null && m_cards.Remove(lResult))
			{
				return (lResult);
			}
			return null;
		}

		public string GetCardID (EActionType action)
		{
			// Returns the id of the first card of that type in sorted order. Logs a warning and
			// returns null when no such card is held.
			for (int i = 0; i < m_cards.Count; i++)
			{
				if (m_cards[i].ActionType == action)
				{
					return m_cards[i].CardID;
				}
			}
			UnityEngine.Debug.LogWarning("Hand::GetCardID - Card with type " + action + " not found");
			return null;
		}

		public ActionData RemoveCard(int index)
		{
			// An out-of-range index logs a warning and returns null without changing the hand.
			if (index < 0 || index >= CardCount)
			{
				UnityEngine.Debug.LogWarning("Hand - RemoveCard - Index " + index + " is out of range. Hand count : " + CardCount);
				return null;
			}
			
			var card = m_cards[index];
			
			m_cards.RemoveAt(index);
			RaiseOnHandChanged();
			return card;
		}

		public bool HasCard (EActionType type)
		{
			for(int i = 0; i < m_cards.Count; i++)
			{
				if(m_cards[i].ActionType == type)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Return the number of card of specific type present in hand.
		/// </summary>
		/// <param name="type">Kind of action card we want to count</param>
		/// <returns>The number of card contains in hand</returns>
		public int NumberOfCardsOfType(EActionType type)
		{
			return m_cards.Count(x => x.ActionType == type);
		}

		public bool HasPlayableCard()
		{
			foreach (var card in m_cards)
			{
				if (card.ActionType != EActionType.Bullet) return true;
			}

			return false;
		}

		public List<int> GetPlayableCardsIndex()
		{
			// The same list instance is cleared and refilled on every call, so a result a caller
			// keeps changes at the next call.
			m_PlayableCardsIndex.Clear();

			for(int i = 0; i < m_cards.Count; i++)
			{
				if (m_cards[i].ActionType != EActionType.Bullet)
				{
					m_PlayableCardsIndex.Add(i);
				}
			}

			return m_PlayableCardsIndex;
		}

		public bool IsPlayableCard(int index)
		{
			if (index < 0 || index >= CardCount)
			{
				UnityEngine.Debug.LogWarning("Hand - RemoveCard - Index " + index + " is out of range. Hand count : " + CardCount);
				return false;
			}

			var card = m_cards[index];
			return  card.ActionType != EActionType.Bullet;
		}

		public List<ActionData> DiscardHand()
		{
			// The returned list is a copy, so clearing the hand does not empty it.
			List<ActionData> lRes = new List<ActionData>(m_cards);
			m_cards.Clear();
			RaiseOnHandChanged();
			return lRes;
		}

		public List<ActionData> DiscardHand(List <EActionType> cardsToKeep)
		{
			if (cardsToKeep.Count == 0)
			{
				return DiscardHand();
			}

			List<ActionData> lRes = new List<ActionData>(m_cards);
			m_cards.Clear();

			// Each entry keeps the first remaining card of its type, so listing a type twice keeps
			// two of them. With a hand of [Move, Move, Fire] and keep [Move], the hand becomes
			// [Move] and [Move, Fire] is returned as discarded. Kept cards are added in
			// cardsToKeep order without re-sorting.
			for (int i = 0; i < cardsToKeep.Count; i++)
			{
				ActionData card = lRes.FirstOrDefault(x => x.ActionType == cardsToKeep[i]);
				if (card == null)
				{
					UnityEngine.Debug.LogWarning("Cannot keep card " + cardsToKeep[i] + " in hand since the card was not already in the hand"); 
				}
				else
				{
					lRes.Remove(card);
					m_cards.Add(card);
				}
			}


			RaiseOnHandChanged();
			return lRes;
		}

		/// <summary>
		/// The hand is kept in type order, so whichever card of a type a host removes (the one
		/// dragged, or the first of that type for a distant player), every host's hand and the deck
		/// it goes back to keep the same order.
		/// </summary>
		public void AddCard(ActionData card)
		{
			m_cards.Add(card);
			OrderCards();
			RaiseOnHandChanged();
		}
		public void AddCard(List<ActionData> cards)
		{
			m_cards.AddRange(cards);
			OrderCards();
			RaiseOnHandChanged();
		}

		public IEnumerable<ActionData> GetCopyOfCards()
		{
			// Returns a read-only view of the live list, not a snapshot, so it reflects later
			// changes to the hand.
			return m_cards.AsReadOnly();
		}

		public List<EActionType> GetPossiblesAction()
		{
			List<EActionType> lResult = new List<EActionType>();
			for (int i = 0; i < m_cards.Count; i++)
			{
                // no action card in determinator result choice
                if (m_cards[i].ActionType == EActionType.Bullet)
                {
                    continue;
                }

				// Collects the distinct types in hand order, with Bullet already excluded.
				if (!lResult.Contains(m_cards[i].ActionType))
				{
					lResult.Add(m_cards[i].ActionType);
				}
			}
			return lResult;
		}
		#endregion
		#region Private functions
		private void RaiseOnHandChanged()
		{
			if (OnHandChanged != null)
			{
				OnHandChanged();
			}
		}
		#endregion 

		#region IOptzSerializable
		public IOptzSerializable ReadBinary(BinaryReader aInput, int aVersion)
		{
			// Replaces the card list from the stream without sorting it or raising OnHandChanged.
			OptzSerializerClass<List <ActionData>, ActionData>.Read(aInput, ref m_cards);
			return this;
		}

		public void WriteBinary(BinaryWriter aOutput)
		{
			OptzSerializerClass<List<ActionData>, ActionData>.Write(aOutput, m_cards);
		}

		public int CurVersion
		{
			get { return 1; }
		}
		#endregion
	}
}
