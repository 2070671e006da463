namespace com.garrarel.coltexpress
{
	public class ObjCharacterShootNumberOfTargetsWithGatlinGun : StoryObjective
	{
		public ObjCharacterShootNumberOfTargetsWithGatlinGun(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
