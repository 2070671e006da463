namespace com.garrarel.coltexpress
{
	public class ObjDynamiteExplodeInWagon : StoryObjective
	{
		public ObjDynamiteExplodeInWagon(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
