namespace com.garrarel.coltexpress
{
	public class ObjCharacterGetsHitByFlames : StoryObjective
	{
		public ObjCharacterGetsHitByFlames(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
