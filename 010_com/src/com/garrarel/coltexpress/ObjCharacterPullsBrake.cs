namespace com.garrarel.coltexpress
{
	public class ObjCharacterPullsBrake : StoryObjective
	{
		public ObjCharacterPullsBrake(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
