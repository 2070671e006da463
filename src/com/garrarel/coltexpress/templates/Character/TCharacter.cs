/*
 * Template for one character: its character number and whether it is playable.
 */
using System;
using com.garrarel.snowstorm.template;

namespace com.garrarel.coltexpress.templates.Character
{
	[Serializable]
	public class TCharacter : Template
	{
		public int character;
		public bool playable;
	}
}
