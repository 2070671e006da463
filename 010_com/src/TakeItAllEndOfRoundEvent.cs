using System;
using com.garrarel.coltexpress;

public class TakeItAllEndOfRoundEvent : GameAction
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
        return "TakeItAllEndOfRoundEvent";
    }
}
