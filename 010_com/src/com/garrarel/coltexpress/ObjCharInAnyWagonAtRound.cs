namespace com.garrarel.coltexpress
{
	public class ObjCharInAnyWagonAtRound : StoryObjective
	{
		public ObjCharInAnyWagonAtRound(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
