/*
 * Ordered pile of ActionData whose top is the end of the list, with a seeded random generator for
 * shuffling and an OnDeckChanged event. The draw and return methods raise the event;
 * AddCardsToDeck and Shuffle do not. The list and the seed are both serialized, so a reloaded deck
 * keeps its order and its generator seed.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;
using BelmeZa;
using OptimizedSerialization;

namespace com.garrarel.coltexpress
{
	public class Deck : IOptzSerializable
	{
		protected List<ActionData> m_deck;
		private RandomUtils.RandomObj m_random;

		public event Action OnDeckChanged;

		public int Seed
		{
			get
			{
				return m_random.Seed;
			}
		}

		public void AddCardsToDeck(List<ActionData> cards)
		{
			m_deck.AddRange( cards );
		}

		public Deck()
		{
			m_deck = new List< ActionData >();
			Init();
		}

		/// <summary>
		/// Uses the passed list itself as the deck, so later changes through either reference are
		/// seen by both.
		/// </summary>
		public Deck(List<ActionData> cards)
		{
			m_deck = cards;
			Init();
		}

		private void Init()
		{
			m_random = RandomUtils.CreateNewRandomObj( true );
		}

		public bool IsEmpty
		{
			get
			{
				return m_deck.Count == 0;
			}
		}

		public int CardCount
		{
			get
			{
				return m_deck.Count;
			}
		}

		public bool IsCardInDeck( string aCardId )
		{
			return m_deck.Exists( delegate ( ActionData c ) { return c.CardID.Equals( aCardId ); } );
		}

		public int NumberOfCardsOfType(EActionType type)
		{
			int count = m_deck.Count( x => x.ActionType == type );
			return count;
		}
		public void ReturnCard( ActionData card )
		{
			m_deck.Add( card );
			RaiseOnDeckChanged();
		}

		public void ReturnCard( List<ActionData> cards )
		{
			m_deck.AddRange( cards );
			RaiseOnDeckChanged();
		}

		/// <summary>
		/// Takes cards from the end one at a time and stops early with a warning if the deck runs
		/// out, so fewer than count may come back. The event fires even when nothing was drawn.
		/// </summary>
		public List<ActionData> DrawCard( int count )
		{
			List<ActionData> cards = new List<ActionData>( count );
			for( int i = 0; i < count; ++i )
			{
				if( IsEmpty )
				{
					Debug.LogWarning( "Cannot draw card. Deck is empty" );
					break;
				}

				ActionData actionData = m_deck[ m_deck.Count - 1 ];
				m_deck.RemoveAt( m_deck.Count - 1 );
				cards.Add( actionData );
			}
			RaiseOnDeckChanged();
			return cards;
		}

		/// <summary>
		/// With an argument, it removes the first card of the same ActionType, not necessarily that
		/// instance; without one, it takes the top card. It returns null and raises nothing when no
		/// card matches or the deck is empty.
		/// </summary>
		public ActionData DrawCard( ActionData actionData = null )
		{
			ActionData card = null;

			if( actionData != null )
			{
				card = m_deck.Find( delegate ( ActionData c ) { return c.ActionType == actionData.ActionType; } );
			}
			else if( m_deck.Count > 0 )
			{
				card = m_deck[ m_deck.Count - 1 ];
			}
			if( card != null )
			{
				m_deck.Remove( card );
				RaiseOnDeckChanged();
			}
			return card;
		}

		public ActionData DrawCardByActionType(EActionType aActionType)
		{
			foreach( ActionData card in m_deck )
			{
				if( card.ActionType == aActionType )
				{
					return DrawCard( card );
				}
			}

			return null;
		}

		/// <summary>
		/// Draws one card per action type, taking the first card of each type in list order.
		/// </summary>
		public List<ActionData> DrawDisctinctCard()
		{
			IEnumerable<ActionData> cardsTaken = m_deck.GroupBy(card => card.ActionType).Select(group => group.First());

			List<ActionData> result = new List<ActionData>();
			foreach( ActionData card in cardsTaken)
			{
				result.Add( DrawCard( card ));
			}

			return result;
		}

		/// <summary>
		/// Fisher–Yates from the end. With 3 cards, n becomes 2 and index 2 swaps with a random
		/// index 0–2; then index 1 swaps with index 0 or 1.
		/// </summary>
		public void Shuffle()
		{
			int n = m_deck.Count;

			// The >1 condition is just a pretended fix for a deck shuffle error
			// when deck is empty
			while( n > 1 )
			{
				n--;
				int k = m_random.NextInt( n + 1 );
				ActionData value = m_deck[ k ];
				m_deck[ k ] = m_deck[ n ];
				m_deck[ n ] = value;
			}
		}

		public IEnumerable<ActionData> GetCards()
		{
			return m_deck.AsReadOnly();
		}

		private void RaiseOnDeckChanged()
		{
			if( OnDeckChanged != null )
			{
				OnDeckChanged();
			}
		}
			

		public IOptzSerializable ReadBinary(BinaryReader aInput, int aVersion)
		{
			OptzSerializerClass<List<ActionData>, ActionData>.Read (aInput, ref m_deck);
			int seed;
			OptzSerializer< int >.Read (aInput, out seed);

			m_random.Seed = seed;

			return this;
		}

		public void WriteBinary(BinaryWriter aOutput)
		{
			OptzSerializerClass<List<ActionData>, ActionData>.Write (aOutput, m_deck);
			OptzSerializer< int >.Write( aOutput, m_random.Seed );
		}

		public int CurVersion
		{
			get { return 1; }
		}


	}
}
