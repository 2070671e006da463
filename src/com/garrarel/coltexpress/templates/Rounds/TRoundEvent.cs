/*
 * Template for a round event: an end-of-round type, a loot, a target character and a train
 * position, plus a description title key string.
 */
using System;
using com.garrarel.snowstorm.template;
using com.garrarel.coltexpress.templates.Train;

namespace com.garrarel.coltexpress.templates.Rounds
{
	[Serializable]
	public class TRoundEvent : Template
	{
		public int endOfRoundType;
		public int loot;
		public int targetCharacter;
		public TrainPosition trainPosition = new TrainPosition();
		public string descriptionTitleKey = string.Empty;
	}
}
