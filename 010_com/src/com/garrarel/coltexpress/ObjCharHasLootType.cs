namespace com.garrarel.coltexpress
{
	public class ObjCharHasLootType : StoryObjective
	{
		public ObjCharHasLootType(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
