using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal met when targetCharacter completes an action of type intTargets[2] (an EActionType)
	/// during action step intTargets[1] of round intTargets[0] (-1: the next round playing that
	/// step); fails once that step is over without it.
	/// </summary>
	public class ObjCharDoActionAtStep : StoryObjective
	{
		private ECharacter m_character;
		private int m_roundIndex;
		private int m_stepIndex;
		private EActionType m_actionType;

		public ObjCharDoActionAtStep(templates.Story.Objective def) : base(def)
		{
			m_character = (ECharacter)def.targetCharacter;
			m_roundIndex = def.intTargets[0];
			m_stepIndex = def.intTargets[1];
			m_actionType = (EActionType)def.intTargets[2];
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			// Still undecided means the step was not played while the goal was active.
			return EObjectiveStatus.Failed;
		}

		protected override void RegisterEvents()
		{
			Messenger.AddListener(EventMessages.OnActionPhaseEnded, OnActionPhaseEndedHandler);
		}

		protected override void UnregisterEvents()
		{
			Messenger.RemoveListener(EventMessages.OnActionPhaseEnded, OnActionPhaseEndedHandler);
		}

		protected override void OnActionCompleted(ActionData data)
		{
			if (data.Owner == m_character && data.ActionType == m_actionType && IsWatchedRound() && Game.Instance.Logic.CurrentStepIndex == m_stepIndex)
			{
				Status = EObjectiveStatus.Success;
				RaisedOnObjectiveCompleted();
			}
		}

		protected override void OnStepChanged(ERoundStepType stepType)
		{
			Round round = Game.Instance.Logic.CurrentRound;
			if (round.CurrentPhase == ERoundPhase.Action && round.CurrentStepIndex == m_stepIndex + 1)
			{
				FailIfWatchedRound();
			}
		}

		private void OnActionPhaseEndedHandler()
		{
			// No step change follows the last step.
			if (Game.Instance.Logic.CurrentStepIndex <= m_stepIndex)
			{
				FailIfWatchedRound();
			}
		}

		private void FailIfWatchedRound()
		{
			if (IsWatchedRound())
			{
				Status = EObjectiveStatus.Failed;
				RaisedOnObjectiveCompleted();
			}
		}

		private bool IsWatchedRound()
		{
			return m_roundIndex == -1 || m_roundIndex == Game.Instance.Logic.CurrentRoundIndex;
		}
	}
}
