/*
 * Serializable pair of a card type number and its quantity.
 */
using System;

namespace com.garrarel.coltexpress.templates.Card
{
	[Serializable]
	public class CardAmount
	{
		public int cardType;
		public int quantity;
	}
}
