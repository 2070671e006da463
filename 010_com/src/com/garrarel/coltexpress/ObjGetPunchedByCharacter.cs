namespace com.garrarel.coltexpress
{
	public class ObjGetPunchedByCharacter : StoryObjective
	{
		public ObjGetPunchedByCharacter(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
