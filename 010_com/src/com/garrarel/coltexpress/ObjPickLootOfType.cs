namespace com.garrarel.coltexpress
{
	public class ObjPickLootOfType : StoryObjective
	{
		public ObjPickLootOfType(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
