using System.Collections.Generic;
using com.garrarel.coltexpress.templates.Story;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Stands for every objective sharing one GroupIndex; it takes its texts from the first
	/// objective added.
	/// </summary>
	public class ObjObjectiveGroup : StoryObjective
	{
		private List<StoryObjective> m_objectives = new List<StoryObjective>();

		public ObjObjectiveGroup(StoryObjective objective) : base(CreateDefinition(objective))
		{
			Description = objective.Description;
			FailedText = objective.FailedText;
			AddObjective(objective);
		}

		public void AddObjective(StoryObjective objective)
		{
			m_objectives.Add(objective);
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}

		private static Objective CreateDefinition(StoryObjective objective)
		{
			Objective definition = new Objective();
			definition.objectiveType = (int)objective.ID;
			definition.groupIndex = objective.GroupIndex;
			definition.descriptionID = string.Empty;
			definition.failedTextID = string.Empty;
			return definition;
		}
	}
}
