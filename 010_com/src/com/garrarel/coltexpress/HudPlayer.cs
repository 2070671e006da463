namespace com.garrarel.coltexpress
{
	/// <summary>
	/// One player's part of the HUD: the cards in hand and the deck they are drawn from.
	/// </summary>
	public class HudPlayer
	{
		public HudCards Cards;
		public HudDeck Deck;

		public void RefreshCardsParents(bool skipBeingDrawn = false)
		{
			throw new System.NotImplementedException();
		}
	}
}
