namespace com.garrarel.coltexpress
{
	public class ObjGetLootValueByRound : StoryObjective
	{
		public ObjGetLootValueByRound(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
