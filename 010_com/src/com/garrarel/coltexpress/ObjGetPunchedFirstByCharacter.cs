namespace com.garrarel.coltexpress
{
	public class ObjGetPunchedFirstByCharacter : StoryObjective
	{
		public ObjGetPunchedFirstByCharacter(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
