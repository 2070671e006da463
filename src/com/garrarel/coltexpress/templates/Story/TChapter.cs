/*
 * Template for one story chapter: string lists of train wagons and round setups, the starting
 * characters and objectives, a tutorial string, and a realEnvironment number that defaults to -1.
 */
using System;
using System.Collections.Generic;
using com.garrarel.snowstorm.template;

namespace com.garrarel.coltexpress.templates.Story
{
	[Serializable]
	public class TChapter : Template
	{
		public int realEnvironment = -1;
		public List<string> trainWagons = new List<string>();
		public List<string> roundsSetup = new List<string>();
		public List<CharacterSetup> startingCharacters = new List<CharacterSetup>();
		public List<Objective> objectives = new List<Objective>();
		public string tutorial = string.Empty;
	}
}
