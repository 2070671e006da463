namespace com.garrarel.coltexpress
{
	public class ObjCharacterKnockedOffTrain : StoryObjective
	{
		public ObjCharacterKnockedOffTrain(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
