/*
 * Template for one round: its name, type, game variant and number of cards to keep, plus string
 * lists of steps and start-of-round events and one end-of-round event string.
 */
using System;
using System.Collections.Generic;
using com.garrarel.snowstorm.template;

namespace com.garrarel.coltexpress.templates.Rounds
{
	[Serializable]
	public class TRound : Template
	{
		public string roundName;
		public int type;
		public int gameVariantType;
		public int numbCardsToKeep;
		public List<string> steps = new List<string>();
		public List<string> startOfRoundEvents = new List<string>();
		public string endOfRoundEvent = string.Empty;
	}
}
