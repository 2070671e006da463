namespace com.garrarel.coltexpress
{
	public class ObjCharactersAtPositionAtRound : StoryObjective
	{
		public ObjCharactersAtPositionAtRound(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
