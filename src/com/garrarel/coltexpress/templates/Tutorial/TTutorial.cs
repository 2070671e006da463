/*
 * Template that adds only a tutorial key to the base Id and Name.
 */
using System;
using com.garrarel.snowstorm.template;

namespace com.garrarel.coltexpress.templates.Tutorial
{
	[Serializable]
	public class TTutorial : Template
	{
		public string tutorialKey;
	}
}
