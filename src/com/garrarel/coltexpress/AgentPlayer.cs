using System;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Base of the agents that set up each kind of action on their own: SetupAction keeps the
	/// action and its callback, then hands the action to the matching Setup method.
	/// </summary>
	public abstract class AgentPlayer : AgentEntity
	{
		protected GameAction m_currentAction;

		protected Action m_setupCallback;

		public AgentPlayer(Player player) : base(player)
		{
		}

		/// <summary>
		/// An action kind with no Setup method needs no choice, so its callback runs at once.
		/// </summary>
		public override void SetupAction(GameAction action, Action callback)
		{
			m_currentAction = action;
			m_setupCallback = callback;

			if (action is ActionPunch)
			{
				SetupPunchAction((ActionPunch)action);
			}
			else if (action is ActionShootHandGun)
			{
				SetupShootAction((ActionShootHandGun)action);
			}
			else if (action is ActionShootVolleyGun)
			{
				SetupShootVolleyGunAction((ActionShootVolleyGun)action);
			}
			else if (action is ActionShootGatlingGun)
			{
				SetupShootGatlingGunAction((ActionShootGatlingGun)action);
			}
			else if (action is ActionMove)
			{
				SetupMoveAction((ActionMove)action);
			}
			else if (action is ActionClimb)
			{
				SetupClimbAction((ActionClimb)action);
			}
			else if (action is ActionMoveSheriff)
			{
				SetupSheriffAction((ActionMoveSheriff)action);
			}
			else if (action is ActionLoot)
			{
				SetupLootAction((ActionLoot)action);
			}
			else if (callback != null)
			{
				callback();
			}
		}

		protected abstract void SetupPunchAction(ActionPunch action);

		protected abstract void SetupShootAction(ActionShootHandGun action);

		protected abstract void SetupShootVolleyGunAction(ActionShootVolleyGun action);

		protected abstract void SetupShootGatlingGunAction(ActionShootGatlingGun action);

		protected abstract void SetupMoveAction(ActionMove action);

		protected abstract void SetupClimbAction(ActionClimb action);

		protected abstract void SetupSheriffAction(ActionMoveSheriff action);

		protected abstract void SetupLootAction(ActionLoot action);
	}
}
