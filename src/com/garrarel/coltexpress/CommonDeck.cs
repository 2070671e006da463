/*
 * A Deck whose only addition is reversing the current card order.
 */
namespace com.garrarel.coltexpress
{
	public class CommonDeck : Deck
	{
		public CommonDeck()
		{
		}

		public void Reverse()
		{
			m_deck.Reverse();
		}
	}
}
