namespace com.garrarel.coltexpress
{
	public class ObjReceiveLessBulletThanChar : StoryObjective
	{
		public ObjReceiveLessBulletThanChar(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
