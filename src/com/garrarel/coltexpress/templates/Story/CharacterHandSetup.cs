/*
 * Serializable hand for one character, given as card type and quantity pairs through CardAmount.
 */
using System;
using System.Collections.Generic;
using com.garrarel.coltexpress.templates.Card;

namespace com.garrarel.coltexpress.templates.Story
{
	[Serializable]
	public class CharacterHandSetup
	{
		public int character;
		public List<CardAmount> cards = new List<CardAmount>();
	}
}
