namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal met once the selected character has shot down intTargets[0] deputies (missing: one);
	/// fails as soon as too few deputies are left to reach that count.
	/// </summary>
	public class ObjKillXDeputies : StoryObjective
	{
		private int m_killRequired;
		private int m_killCount;

		public ObjKillXDeputies(templates.Story.Objective def) : base(def)
		{
			m_killRequired = def.intTargets.Count > 0 ? def.intTargets[0] : 1;
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			return m_killCount >= m_killRequired ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
		}

		protected override void OnActionCompleted(ActionData data)
		{
			// A deputy hit by a hand gun shot is taken out of the Deputies list during the shot.
			if (data.Owner == Game.Instance.Setup.SelectedCharacter && data.ActionType == EActionType.Shoot && data.TargetControllers.Count > 0)
			{
				DeputyController deputy = data.TargetControllers[0] as DeputyController;
				if (deputy != null && !Game.Instance.Logic.Deputies.Contains(deputy))
				{
					m_killCount++;
				}
			}

			if (m_killCount >= m_killRequired)
			{
				Status = EObjectiveStatus.Success;
				RaisedOnObjectiveCompleted();
			}
			else if (m_killCount + Game.Instance.Logic.Deputies.Count < m_killRequired)
			{
				Status = EObjectiveStatus.Failed;
				RaisedOnObjectiveCompleted();
			}
		}
	}
}
