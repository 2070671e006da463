namespace com.garrarel.coltexpress
{
	public class ObjReceiveBulletFromCharacters : StoryObjective
	{
		public ObjReceiveBulletFromCharacters(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
