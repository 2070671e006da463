using System;
using System.Collections.Generic;
using com.garrarel.snowstorm.template;

namespace com.garrarel.coltexpress.templates.AI.Condition
{
	/// <summary>
	/// The AI data of one action type: the card conditions weigh playing the card, the action
	/// conditions weigh each target once it is played.
	/// </summary>
	[Serializable]
	public class TAICondition : Template
	{
		public int actionType;
		public List<AIConditionData> conditions = new List<AIConditionData>();
		public List<AIActionConditionData> actionConditions = new List<AIActionConditionData>();
	}
}
