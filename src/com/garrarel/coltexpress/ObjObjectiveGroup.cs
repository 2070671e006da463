using System.Collections.Generic;
using com.garrarel.coltexpress.templates.Story;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Stands for every objective sharing one GroupIndex; it takes its texts from the first
	/// objective added. It activates its members itself, succeeds once every member has reported
	/// success and fails as soon as one fails, showing that member's failed text; the members'
	/// follow-up objectives become its own.
	/// </summary>
	public class ObjObjectiveGroup : StoryObjective
	{
		private List<StoryObjective> m_objectives = new List<StoryObjective>();
		private bool m_isActivatingMember;

		public ObjObjectiveGroup(StoryObjective objective) : base(CreateDefinition(objective))
		{
			Description = objective.Description;
			FailedText = objective.FailedText;
			AddObjective(objective);
		}

		public void AddObjective(StoryObjective objective)
		{
			m_objectives.Add(objective);
			NextObjectives.AddRange(objective.NextObjectives);
			if (IsActive)
			{
				ActivateMember(objective);
			}
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			bool allSucceeded = true;
			for (int i = 0; i < m_objectives.Count; i++)
			{
				StoryObjective member = m_objectives[i];
				if (member.Status == EObjectiveStatus.Incomplete)
				{
					member.EvaluateObjectiveStatus();
				}
				if (member.Status == EObjectiveStatus.Failed)
				{
					TakeFailedText(member);
					return EObjectiveStatus.Failed;
				}
				allSucceeded &= member.Status == EObjectiveStatus.Success;
			}
			return allSucceeded ? EObjectiveStatus.Success : EObjectiveStatus.Incomplete;
		}

		protected override void RegisterEvents()
		{
			for (int i = 0; i < m_objectives.Count && IsActive; i++)
			{
				ActivateMember(m_objectives[i]);
			}
		}

		protected override void UnregisterEvents()
		{
			for (int i = 0; i < m_objectives.Count; i++)
			{
				m_objectives[i].OnCompleted -= OnMemberCompleted;
				m_objectives[i].Deactivate();
			}
		}

		protected override void OnActionCompleted(ActionData data)
		{
			CheckAllSucceeded();
		}

		protected override void OnStepChanged(ERoundStepType stepType)
		{
			CheckAllSucceeded();
		}

		protected override void OnRoundBegin(Round round)
		{
			CheckAllSucceeded();
		}

		private void ActivateMember(StoryObjective aObjective)
		{
			aObjective.OnCompleted += OnMemberCompleted;
			m_isActivatingMember = true;
			aObjective.Activate();
			m_isActivatingMember = false;
		}

		private void OnMemberCompleted(EObjectiveStatus aStatus, StoryObjective aObjective)
		{
			if (Status != EObjectiveStatus.Incomplete || aStatus == EObjectiveStatus.Incomplete)
			{
				return;
			}
			aObjective.OnCompleted -= OnMemberCompleted;
			aObjective.Deactivate();

			if (aStatus == EObjectiveStatus.Failed)
			{
				TakeFailedText(aObjective);
				Status = EObjectiveStatus.Failed;
				RaisedOnObjectiveCompleted();
			}
			// The manager adds the members of one list one by one, so a success raised while a
			// member is activated is weighed at the next game event, once all of them are in.
			else if (!m_isActivatingMember)
			{
				CheckAllSucceeded();
			}
		}

		private void CheckAllSucceeded()
		{
			// A member still active has not reported yet, even if it succeeds by default.
			if (Status == EObjectiveStatus.Incomplete && m_objectives.TrueForAll(o => o.Status == EObjectiveStatus.Success && !o.IsActive))
			{
				Status = EObjectiveStatus.Success;
				RaisedOnObjectiveCompleted();
			}
		}

		private void TakeFailedText(StoryObjective aObjective)
		{
			if (string.IsNullOrEmpty(aObjective.FailedText) == false)
			{
				FailedText = aObjective.FailedText;
			}
		}

		private static Objective CreateDefinition(StoryObjective objective)
		{
			Objective definition = new Objective();
			definition.objectiveType = (int)objective.ID;
			definition.groupIndex = objective.GroupIndex;
			definition.descriptionID = string.Empty;
			definition.failedTextID = string.Empty;
			return definition;
		}
	}
}
