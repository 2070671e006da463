namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal met when, after the start-of-round events or at the end of a round (when wagons get
	/// unhooked), targetCharacter stands in a wagon unhooked from the train. It never fails by
	/// itself; judged at the end, it succeeds only if the character is in such a wagon then.
	/// </summary>
	public class ObjCharacterInUnhookedWagon : StoryObjective
	{
		private ECharacter m_character;

		public ObjCharacterInUnhookedWagon(templates.Story.Objective def) : base(def)
		{
			m_character = (ECharacter)def.targetCharacter;
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			return IsInUnhookedWagon() ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
		}

		protected override void RegisterEvents()
		{
			Game.Instance.Logic.OnStartOfRoundEventPhaseCompleted += OnRoundEventDoneHandler;
			Game.Instance.Logic.RoundEnded += OnRoundEventDoneHandler;
		}

		protected override void UnregisterEvents()
		{
			if (Game.Instance.Logic != null)
			{
				Game.Instance.Logic.OnStartOfRoundEventPhaseCompleted -= OnRoundEventDoneHandler;
				Game.Instance.Logic.RoundEnded -= OnRoundEventDoneHandler;
			}
		}

		private void OnRoundEventDoneHandler(Round aRound)
		{
			// A round objective is validated and deactivated by the manager earlier in the same
			// RoundEnded call.
			if (IsActive && IsInUnhookedWagon())
			{
				Status = EObjectiveStatus.Success;
				RaisedOnObjectiveCompleted();
			}
		}

		private bool IsInUnhookedWagon()
		{
			BaseController controller = Game.Instance.Logic.Characters.Find(c => c.Character == m_character);
			return controller != null && controller.Position != null && Game.Instance.Logic.Train.Wagons[controller.Position.WagonIndex].IsDetached;
		}
	}
}
