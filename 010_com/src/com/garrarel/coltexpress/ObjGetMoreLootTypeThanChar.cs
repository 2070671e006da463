namespace com.garrarel.coltexpress
{
	public class ObjGetMoreLootTypeThanChar : StoryObjective
	{
		public ObjGetMoreLootTypeThanChar(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
