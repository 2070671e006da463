using System;
using System.Collections.Generic;
using com.garrarel.snowstorm.template;

namespace com.garrarel.coltexpress.templates.AI.Condition
{
	[Serializable]
	public class TAICondition : Template
	{
		public int actionType;
		public List<AIConditionData> conditions = new List<AIConditionData>();
	}
}
