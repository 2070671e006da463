/*
 * Serializable AI settings for one character, holding only an intelligence level.
 */
using System;

namespace com.garrarel.coltexpress.templates.Story
{
	[Serializable]
	public class AISetup
	{
		public int intelligenceLevel;
	}
}
