namespace com.garrarel.coltexpress
{
	public class ObjHaveLootAmountInTargetWagon : StoryObjective
	{
		public ObjHaveLootAmountInTargetWagon(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
