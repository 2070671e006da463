/*
 * Template listing the contents of a deck as pairs of card type and quantity.
 */
using System;
using System.Collections.Generic;
using com.garrarel.snowstorm.template;

namespace com.garrarel.coltexpress.templates.Card
{
	[Serializable]
	public class TDeck : Template
	{
		public List<CardAmount> cards = new List<CardAmount>();
	}
}
