namespace com.garrarel.coltexpress
{
	public class ObjCharacterOnTopOfMarshallAtWagon : StoryObjective
	{
		public ObjCharacterOnTopOfMarshallAtWagon(templates.Story.Objective def) : base(def)
		{
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			throw new System.NotImplementedException();
		}
	}
}
