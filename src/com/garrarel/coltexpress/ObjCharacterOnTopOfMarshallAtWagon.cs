namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal met as soon as targetCharacter stands on the roof of the wagon the Marshal is inside,
	/// that wagon being intTargets[0] (missing or -1: any wagon); checked after every action and at
	/// the start of every round. It never fails by itself.
	/// </summary>
	public class ObjCharacterOnTopOfMarshallAtWagon : StoryObjective
	{
		private ECharacter m_character;
		private int m_wagonIndex;

		public ObjCharacterOnTopOfMarshallAtWagon(templates.Story.Objective def) : base(def)
		{
			m_character = (ECharacter)def.targetCharacter;
			m_wagonIndex = def.intTargets.Count > 0 ? def.intTargets[0] : -1;
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			return IsOnTopOfMarshal() ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
		}

		protected override void OnActionCompleted(ActionData data)
		{
			CheckPosition();
		}

		protected override void OnRoundBegin(Round round)
		{
			CheckPosition();
		}

		private void CheckPosition()
		{
			if (IsOnTopOfMarshal())
			{
				Status = EObjectiveStatus.Success;
				RaisedOnObjectiveCompleted();
			}
		}

		private bool IsOnTopOfMarshal()
		{
			MarshalController marshal = Game.Instance.Logic.Marshal;
			BaseController controller = Game.Instance.Logic.Characters.Find(c => c.Character == m_character);
			if (marshal == null || marshal.Position == null || controller == null || controller.Position == null)
			{
				return false;
			}
			return controller.Position.IsOnTop && !marshal.Position.IsOnTop
				&& controller.Position.WagonIndex == marshal.Position.WagonIndex
				&& (m_wagonIndex == -1 || marshal.Position.WagonIndex == m_wagonIndex);
		}
	}
}
