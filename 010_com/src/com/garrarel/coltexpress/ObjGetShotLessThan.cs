namespace com.garrarel.coltexpress
{
	public class ObjGetShotLessThan : StoryObjective
	{
		public ObjGetShotLessThan(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
