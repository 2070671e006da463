/*
 * Template that configures one round: the round string, tutorial strings, objectives, scripted AI
 * actions for characters, preset character hands and per-character step tweaks.
 */
using System;
using System.Collections.Generic;
using com.garrarel.snowstorm.template;

namespace com.garrarel.coltexpress.templates.Story
{
	[Serializable]
	public class TRoundSetup : Template
	{
		public string round;
		public List<string> tutorials = new List<string>();
		public List<Objective> objectives = new List<Objective>();
		public List<ScriptedActionSetup> scriptedActions = new List<ScriptedActionSetup>();
		public List<CharacterHandSetup> characterHand = new List<CharacterHandSetup>();
		public List<CharacterTweak> characterTweaks = new List<CharacterTweak>();
	}
}
