namespace com.garrarel.coltexpress
{
	public class ObjBeAtPosAtStep : StoryObjective
	{
		public ObjBeAtPosAtStep(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
