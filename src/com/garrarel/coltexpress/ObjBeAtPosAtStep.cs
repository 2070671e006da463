using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal judged once, when action step intTargets[1] of round intTargets[0] (-1: the next round
	/// playing that step) has been played: succeeds if targetCharacter then stands in wagon
	/// intTargets[2] on floor intTargets[3] (an EWagonHeightLayer; missing or 0 for either floor),
	/// fails otherwise.
	/// </summary>
	public class ObjBeAtPosAtStep : StoryObjective
	{
		private ECharacter m_character;
		private int m_roundIndex;
		private int m_stepIndex;
		private int m_wagonIndex;
		private EWagonHeightLayer m_floor;

		public ObjBeAtPosAtStep(templates.Story.Objective def) : base(def)
		{
			m_character = (ECharacter)def.targetCharacter;
			m_roundIndex = def.intTargets[0];
			m_stepIndex = def.intTargets[1];
			m_wagonIndex = def.intTargets[2];
			m_floor = def.intTargets.Count > 3 ? (EWagonHeightLayer)def.intTargets[3] : EWagonHeightLayer.None;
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

		protected override void OnStepChanged(ERoundStepType stepType)
		{
			Round round = Game.Instance.Logic.CurrentRound;
			if (round.CurrentPhase == ERoundPhase.Action && round.CurrentStepIndex == m_stepIndex + 1)
			{
				Judge();
			}
		}

		private void OnActionPhaseEndedHandler()
		{
			// No step change follows the last step.
			if (Game.Instance.Logic.CurrentStepIndex <= m_stepIndex)
			{
				Judge();
			}
		}

		private void Judge()
		{
			if (m_roundIndex != -1 && m_roundIndex != Game.Instance.Logic.CurrentRoundIndex)
			{
				return;
			}
			BaseController controller = Game.Instance.Logic.Characters.Find(c => c.Character == m_character);
			CharacterPosition position = controller != null ? controller.Position : null;
			bool atPosition = position != null && position.WagonIndex == m_wagonIndex && (m_floor == EWagonHeightLayer.None || position.Floor == m_floor);
			Status = atPosition ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
			RaisedOnObjectiveCompleted();
		}
	}
}
