using System;
using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Runs character actions step after step: Append starts a new step, Join adds an action to the
	/// last step, and a step ends when all its actions have reported. Steps appended while the
	/// sequence runs are played too.
	/// </summary>
	public class CharacterActionSequence : CharacterAction
	{
		private List<List<CharacterAction>> m_Steps = new List<List<CharacterAction>>();

		private int m_CurrentStep = -1;

		private int m_PendingActions;

		private bool m_IsRunning;

		public CharacterActionSequence(Action aCallback = null)
		{
			this.Callback = aCallback;
		}

		public CharacterActionSequence Append(CharacterAction aAction, string aDebugName = "")
		{
			if (aAction == null)
			{
				return this;
			}
			SetDebugName(aAction, aDebugName);
			this.m_Steps.Add(new List<CharacterAction> { aAction });
			return this;
		}

		public CharacterActionSequence Join(CharacterAction aAction, string aDebugName = "")
		{
			if (aAction == null)
			{
				return this;
			}
			SetDebugName(aAction, aDebugName);
			if (this.m_Steps.Count == 0)
			{
				return this.Append(aAction);
			}
			int lLastStep = this.m_Steps.Count - 1;
			this.m_Steps[lLastStep].Add(aAction);
			// Joined to the step already playing: it starts at once and the step waits for it.
			if (this.m_IsRunning && lLastStep == this.m_CurrentStep)
			{
				this.m_PendingActions++;
				this.StartAction(aAction, lLastStep);
			}
			return this;
		}

		public override void Execute()
		{
			this.m_CurrentStep = -1;
			this.m_IsRunning = true;
			this.StartNextStep();
		}

		private void StartNextStep()
		{
			this.m_CurrentStep++;
			if (this.m_CurrentStep >= this.m_Steps.Count)
			{
				this.m_IsRunning = false;
				this.RaiseCallback();
				return;
			}
			int lStep = this.m_CurrentStep;
			List<CharacterAction> lActions = new List<CharacterAction>(this.m_Steps[lStep]);
			this.m_PendingActions = lActions.Count;
			for (int i = 0; i < lActions.Count; i++)
			{
				this.StartAction(lActions[i], lStep);
			}
		}

		/// <summary>
		/// The action's own callback runs before the sequence moves on, so steps it appends are
		/// played.
		/// </summary>
		private void StartAction(CharacterAction aAction, int aStep)
		{
			Action lOwnCallback = aAction.Callback;
			aAction.Callback = delegate
			{
				if (lOwnCallback != null)
				{
					lOwnCallback();
				}
				this.OnActionFinished(aStep);
			};
			aAction.Execute();
		}

		private void OnActionFinished(int aStep)
		{
			if (!this.m_IsRunning || aStep != this.m_CurrentStep)
			{
				return;
			}
			this.m_PendingActions--;
			if (this.m_PendingActions == 0)
			{
				this.StartNextStep();
			}
		}

		private static void SetDebugName(CharacterAction aAction, string aDebugName)
		{
			if (!string.IsNullOrEmpty(aDebugName))
			{
				aAction.DebugName = aDebugName;
			}
		}
	}
}
