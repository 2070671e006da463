/*
 * Serializable pair of a character number and a step index.
 */
using System;

namespace com.garrarel.coltexpress.templates.Story
{
	[Serializable]
	public class CharacterTweak
	{
		public int character;
		public int stepIndex;
	}
}
