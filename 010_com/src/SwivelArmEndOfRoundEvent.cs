using System;
using com.garrarel.coltexpress;

public class SwivelArmEndOfRoundEvent : GameAction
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
        return "SwivelArmEndOfRoundEvent";
    }
}
