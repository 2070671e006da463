/*
 * Serializable pair of a weight and a condition, both plain integers.
 */
using System;

namespace com.garrarel.coltexpress.templates.AI.Condition
{
	[Serializable]
	public class AIConditionData
	{
		public int weight;
		public int condition;
	}
}
