namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Base of the goals judged by EvaluateForCompletion at the end of round intTargets[0] (-1, or
	/// a round already past: the round in progress).
	/// </summary>
	public abstract class ObjJudgedAtRoundEnd : StoryObjective
	{
		private int m_roundIndex;

		protected ObjJudgedAtRoundEnd(templates.Story.Objective def) : base(def)
		{
			m_roundIndex = def.intTargets[0];
		}

		protected override void RegisterEvents()
		{
			Game.Instance.Logic.RoundEnded += OnRoundEndedHandler;
		}

		protected override void UnregisterEvents()
		{
			if (Game.Instance.Logic != null)
			{
				Game.Instance.Logic.RoundEnded -= OnRoundEndedHandler;
			}
		}

		private void OnRoundEndedHandler(Round aRound)
		{
			// A round objective is validated and deactivated by the manager earlier in this same
			// RoundEnded call.
			if (IsActive && m_roundIndex <= Game.Instance.Logic.CurrentRoundIndex)
			{
				Status = EvaluateForCompletion();
				RaisedOnObjectiveCompleted();
			}
		}
	}
}
