namespace com.garrarel.coltexpress
{
	public class ObjCharDoActionAtStep : StoryObjective
	{
		public ObjCharDoActionAtStep(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
