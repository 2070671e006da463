/*
 * Serializable starting setup of one character: its AI setup, whether it comes by horse, a round
 * index and round step index, a train position, a deck string, attributes and loot bundles.
 */
using System;
using System.Collections.Generic;
using com.garrarel.coltexpress.templates.Loot;
using com.garrarel.coltexpress.templates.Train;

namespace com.garrarel.coltexpress.templates.Story
{
	[Serializable]
	public class CharacterSetup
	{
		public string character;
		public AISetup aiSetup = new AISetup();
		public bool comeByHorse;
		public int roundIndex;
		public int roundStepIndex;
		/// <summary>
		/// The position starts with wagonIndex -1, set by the TrainPosition field initialiser.
		/// </summary>
		public TrainPosition startingPosition = new TrainPosition();
		public string startingDeck;
		public List<int> startingAttributes = new List<int>();
		public List<LootTemplateBundle> startingLoot = new List<LootTemplateBundle>();
	}
}
