/*
 * Template holding a card's character and action type as plain integers.
 */
using System;
using com.garrarel.snowstorm.template;

namespace com.garrarel.coltexpress.templates.Card
{
	[Serializable]
	public class TCard : Template
	{
		public int character;
		public int actionType;
	}
}
