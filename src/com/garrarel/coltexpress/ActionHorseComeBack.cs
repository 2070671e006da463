/*
 * Setup completes at once through RaiseSetupComplete. Execution frames the train's last wagon and
 * runs a one-step sequence holding the controller's come-back-on-horse action, which then calls
 * RaiseExecuteComplete.
 */
using System.Collections.Generic;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ActionHorseComeBack : GameAction
	{
		public ActionHorseComeBack() 
		{
		}

		protected override void SetUpAction()
		{
			RaiseSetupComplete();
		}

		public override void ExecuteAction()
		{
			List<int> wagonsIndex = new List<int>(){ 
				MonoSingleton<Game>.Instance.Logic.Train.LastWagonIndex
			};

			CameraUtils.GameplayCamera.ShowWagonsOnScreen(wagonsIndex, false, 1);
			CharacterActionSequence actionSequence = new CharacterActionSequence(RaiseExecuteComplete)
				.Append(m_controller.GetComeBackOnHorseAction());

			actionSequence.Execute();
		}

		public override string GetActionLogInfo()
		{
			return Data.Owner.ToString() + " execute action " + Data.ActionType.ToString();
		}
	}
}
