/*
 * Holds one game's setup as a [Serializable] struct of public fields: seed, environment, variant
 * and option lists, wagons, scoring and character picks.
 */
using System;
using PlayRealDataObjects;

namespace com.garrarel.coltexpress
{
	[Serializable]
	public struct GameConfiguratonData
	{
		public int seed; // out only
		public bool randomCharacter;
		public int Environment;
		public string[] variantes;
		public string[] options;
		public string[] unlockedWagons;
		public int baseRankingScore;
		public int OnlineStartingPlayer;
		public int[] SelectedCharacters;
	}
}
