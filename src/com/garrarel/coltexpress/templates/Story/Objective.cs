/*
 * Serializable story objective with a type, text ids, a group, three flags and its targets; each
 * one can hold more Objective instances in nextObjectives, so objectives form a tree.
 */
using System;
using System.Collections.Generic;

namespace com.garrarel.coltexpress.templates.Story
{
	[Serializable]
	public class Objective
	{
		public int objectiveType;
		public string descriptionID;
		public string failedTextID;
		public int groupIndex;
		public bool inverse;
		public bool succeedByDefault;
		public bool evaluateOnActivation;
		public int targetCharacter;
		public List<int> intTargets = new List<int>();
		public List<Objective> nextObjectives = new List<Objective>();
	}
}
