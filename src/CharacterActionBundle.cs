/*
 * Starts a group of character actions together and fires the bundle's own callback once all of
 * them have finished. Each action gets a step prepended to its callback that removes it from the
 * pending list, and the list emptying triggers the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class CharacterActionBundle : CharacterAction
{
    private List<CharacterAction> mActionBundle;

    public CharacterActionBundle(Action aCallback = null)
    {
        mActionBundle = new List<CharacterAction>();
        Callback = aCallback;
    }

    public CharacterActionBundle Add(CharacterAction aActionToAdd)
    {
        // Duplicates are ignored, so each action is executed and removed only once.
        if (!mActionBundle.Contains(aActionToAdd))
        {
            mActionBundle.Add(aActionToAdd);
        }
        return this;
    }

    public override void Execute()
    {
        if (mActionBundle.Count == 0)
        {
            RaiseCallback();
            return;
        }
        // The loop walks a copy because finished actions are removed from mActionBundle, possibly
        // while this loop is still running.
        var lActionList = mActionBundle.Select(lAction => lAction).ToList();
        for (int lIt = 0; lIt < lActionList.Count; lIt++)
        {
            var lCurrentAction = lActionList[lIt];
            lCurrentAction.PrependActionToCallback(() => OnCharacterActionFinished(lCurrentAction));
            lCurrentAction.Execute();
        }
    }

    private void OnCharacterActionFinished(CharacterAction aFinishedAction)
    {
        if (DebugName == "Flatalatapouette")
        {
            Debug.Log("This is flatalatapouette reporting");
        }
        mActionBundle.Remove(aFinishedAction);
        if (mActionBundle.Count == 0)
        {
            if (Callback != null)
            {
                Callback();
            }
        }
    }
}
