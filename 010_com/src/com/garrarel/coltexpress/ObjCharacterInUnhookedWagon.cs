namespace com.garrarel.coltexpress
{
	public class ObjCharacterInUnhookedWagon : StoryObjective
	{
		public ObjCharacterInUnhookedWagon(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
