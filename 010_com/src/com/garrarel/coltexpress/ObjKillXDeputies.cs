namespace com.garrarel.coltexpress
{
	public class ObjKillXDeputies : StoryObjective
	{
		public ObjKillXDeputies(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
