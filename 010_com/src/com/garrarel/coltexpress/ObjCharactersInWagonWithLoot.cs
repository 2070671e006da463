namespace com.garrarel.coltexpress
{
	public class ObjCharactersInWagonWithLoot : StoryObjective
	{
		public ObjCharactersInWagonWithLoot(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
