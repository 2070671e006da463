namespace com.garrarel.coltexpress
{
	public class ObjCharacterGetShotByGatlinGun : StoryObjective
	{
		public ObjCharacterGetShotByGatlinGun(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
