using System;

namespace com.garrarel.coltexpress.templates.AI.Condition
{
	/// <summary>
	/// One weighted target condition (an EAIActionCondition) of the row (a Conditions member) it
	/// scores.
	/// </summary>
	[Serializable]
	public class AIActionConditionData
	{
		public int row;
		public int weight;
		public int condition;
	}
}
