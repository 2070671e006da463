namespace com.garrarel.coltexpress
{
	public class ObjBanditsNeedToReceiveBulletByRound : StoryObjective
	{
		public ObjBanditsNeedToReceiveBulletByRound(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
