using System;

/// <summary>
/// One step of a character's on-screen play: Execute starts it, and it reports its end once
/// through Callback.
/// </summary>
public abstract class CharacterAction
{
	public Action Callback { get; set; }

	public string DebugName { get; set; }

	public abstract void Execute();

	public void SetCallback(Action aCallback)
	{
		this.Callback = aCallback;
	}

	/// <summary>
	/// The given action runs before the callback already set.
	/// </summary>
	public void PrependActionToCallback(Action aAction)
	{
		Action lPreviousCallback = this.Callback;
		this.Callback = delegate
		{
			aAction();
			if (lPreviousCallback != null)
			{
				lPreviousCallback();
			}
		};
	}

	protected void RaiseCallback()
	{
		if (this.Callback != null)
		{
			this.Callback();
		}
	}
}
