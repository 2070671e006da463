namespace com.garrarel.coltexpress
{
	public class ObjGunSlinger : StoryObjective
	{
		public ObjGunSlinger(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
