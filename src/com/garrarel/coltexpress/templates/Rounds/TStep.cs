/*
 * Template that adds only a step type number to the base Id and Name.
 */
using System;
using com.garrarel.snowstorm.template;

namespace com.garrarel.coltexpress.templates.Rounds
{
	[Serializable]
	public class TStep : Template
	{
		public int stepType;
	}
}
