using System;
using com.garrarel.coltexpress;

public class PassengerRebellionEndOfRoundEvent : GameAction
{
    protected override void SetUpAction()
    {
        RaiseSetupComplete();
    }

    public override void ExecuteAction()
    {
        throw new NotImplementedException();
    }

    public override string GetActionLogInfo()
    {
        return "PassengerRebellionEndOfRoundEvent";
    }
}
