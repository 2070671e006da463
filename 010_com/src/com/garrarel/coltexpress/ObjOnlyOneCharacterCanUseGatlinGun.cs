namespace com.garrarel.coltexpress
{
	public class ObjOnlyOneCharacterCanUseGatlinGun : StoryObjective
	{
		public ObjOnlyOneCharacterCanUseGatlinGun(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
