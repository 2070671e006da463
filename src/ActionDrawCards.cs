/*
 * Setup finishes straight away through WaitAndRaiseSetupCompleted, and executing only passes the
 * owner's controller to HitCharactersOnFire, with RaiseExecuteComplete as its continuation.
 */
using System.Collections.Generic;
using com.garrarel.coltexpress;

public class ActionDrawCards : GameAction
{
	public ActionDrawCards() 
	{
	}

	public override void ExecuteAction()
	{			
		HitCharactersOnFire(new List<BaseController>(){ m_controller }, RaiseExecuteComplete);
	}

	public override string GetActionLogInfo()
	{
		return Data.Owner.ToString() + " execute action " + Data.ActionType.ToString();
	}

	protected override void SetUpAction()
	{
		WaitAndRaiseSetupCompleted();
	}
}
