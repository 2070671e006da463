namespace com.garrarel.coltexpress
{
	public class ObjCharacterGetLootAmount : StoryObjective
	{
		public ObjCharacterGetLootAmount(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
