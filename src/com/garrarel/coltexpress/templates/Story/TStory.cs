/*
 * Template for a story: its type, the character to play and its chapters as strings.
 */
using System;
using System.Collections.Generic;
using com.garrarel.snowstorm.template;

namespace com.garrarel.coltexpress.templates.Story
{
	[Serializable]
	public class TStory : Template
	{
		public int storyType;
		public string characterToPlay;
		public List<string> chapters = new List<string>();
	}
}
