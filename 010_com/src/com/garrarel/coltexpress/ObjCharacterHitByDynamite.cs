namespace com.garrarel.coltexpress
{
	public class ObjCharacterHitByDynamite : StoryObjective
	{
		public ObjCharacterHitByDynamite(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
