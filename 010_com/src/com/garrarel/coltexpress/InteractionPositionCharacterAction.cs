using System;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Moves two characters into their face-off slots, the first one on the left.
	/// </summary>
	public class InteractionPositionCharacterAction : CharacterAction
	{
		private BaseController m_LeftController;

		private BaseController m_RightController;

		public InteractionPositionCharacterAction(BaseController aLeftController, BaseController aRightController, Action aCallback = null)
		{
			this.m_LeftController = aLeftController;
			this.m_RightController = aRightController;
			this.Callback = aCallback;
		}

		public override void Execute()
		{
			throw new NotImplementedException();
		}
	}
}
