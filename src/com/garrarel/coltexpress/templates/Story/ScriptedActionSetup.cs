/*
 * Serializable list of the AI actions scripted for one character, each an AIActionData with its
 * targets.
 */
using System;
using System.Collections.Generic;
using com.garrarel.coltexpress.templates.AI.Condition;

namespace com.garrarel.coltexpress.templates.Story
{
	[Serializable]
	public class ScriptedActionSetup
	{
		public int character;
		public List<AIActionData> actionData = new List<AIActionData>();
	}
}
