using System;
using System.Collections.Generic;
using RentaBex.PlayReal.ColtExpress.Domain.GameState.Events;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Stands for a player on another device: its cards and action choices come from the network.
	/// A card or action that arrives before it is asked for is kept until then.
	/// </summary>
	public class AgentOnline : AgentEntity
	{
		private PlayedCard m_PlayedCard;
		private PlayedAction m_PlayedAction;
		private bool m_IsSelectingCard;
		private GameAction m_CurrentAction;
		private Action m_SetupCallback;

		/// <summary>
		/// The action still waiting for its choice from the network, and its callback.
		/// </summary>
		public GameAction PendingAction
		{
			get { return m_CurrentAction; }
		}

		public Action PendingCallback
		{
			get { return m_SetupCallback; }
		}

		public AgentOnline(Player player) : base(player)
		{
			MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.OnPlayedCard += OnPlayedCard;
			MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.OnPlayedAction += OnPlayedAction;
		}

		public override void Destroy()
		{
			if (!MonoSingleton<DoWOnlineManager>.IsInstantiated)
				return;
			MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.OnPlayedCard -= OnPlayedCard;
			MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.OnPlayedAction -= OnPlayedAction;
		}

		/// <summary>
		/// The event queue is opened so the player's card can come in; a card already here is
		/// played with the queue kept closed, so the events after it wait for the step to take it.
		/// </summary>
		public override void SelectCardToPlay(int numberOfCards)
		{
			m_IsSelectingCard = true;
			if (HandToRobot())
				return;
			if (m_PlayedCard == null)
				MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.SetEventQueueAvailable();
			PlayReceivedCard();
		}

		/// <summary>
		/// Only the kinds that AgentPlayer sets up send a choice; the others go on at once, as
		/// there.
		/// </summary>
		public override void SetupAction(GameAction action, Action callback)
		{
			if (!(action is ActionPunch || action is ActionShootHandGun || action is ActionShootVolleyGun || action is ActionShootGatlingGun
			      || action is ActionMove || action is ActionClimb || action is ActionMoveSheriff || action is ActionLoot)) {
				callback();
				return;
			}
			m_CurrentAction = action;
			m_SetupCallback = callback;
			if (HandToRobot())
				return;
			SetupReceivedAction();
		}

		/// <summary>
		/// A seat that this client plays for since its player timed out is handed to the robot,
		/// even when its turn had begun as a distant player's.
		/// </summary>
		private bool HandToRobot()
		{
			if (!MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.PlaysFor(m_player.PlayerLocalId))
				return false;
			((PlayerEntity)m_player).SwapToAI();
			return true;
		}

		public override void DiscardCards(int cardsToKeep, Action<List<ActionData>> callback)
		{
			callback(m_player.Hand.DiscardHand());
		}

		private void OnPlayedCard(int aPlayerLocalId, PlayedCard aPlayedCard)
		{
			if (aPlayerLocalId != m_player.PlayerLocalId)
				return;
			m_PlayedCard = aPlayedCard;
			PlayReceivedCard();
		}

		private void OnPlayedAction(int aPlayerLocalId, PlayedAction aPlayedAction)
		{
			if (aPlayerLocalId != m_player.PlayerLocalId)
				return;
			m_PlayedAction = aPlayedAction;
			SetupReceivedAction();
		}

		/// <summary>
		/// A drawn card is not in the hand: it is made as the deck click makes it.
		/// </summary>
		private void PlayReceivedCard()
		{
			if (!m_IsSelectingCard || m_PlayedCard == null)
				return;
			m_IsSelectingCard = false;
			EActionType lType = (EActionType)m_PlayedCard.PlayedCardList[0];
			m_PlayedCard = null;
			ActionData lCard;
			if (lType == EActionType.DrawCards) {
				lCard = new ActionData();
				lCard.ActionType = EActionType.DrawCards;
				lCard.Owner = m_player.Controller.Character;
			} else {
				lCard = m_player.Hand.RemoveCard(m_player.Hand.GetCardID(lType));
			}
			RaiseOnCardSelected(lCard);
		}

		/// <summary>
		/// Reads the parameters in the sender's push order into the action's data, as the sender's
		/// agent set them.
		/// </summary>
		private void SetupReceivedAction()
		{
			if (m_CurrentAction == null || m_PlayedAction == null)
				return;
			ActionData lData = m_CurrentAction.Data;
			foreach (ActionParam lParam in m_PlayedAction.PlayedActionList) {
				switch ((EParamType)lParam.ParamType) {
				case EParamType.ECHARACTER:
					ECharacter lCharacter = (ECharacter)lParam.ParamValues[0];
					if (m_CurrentAction is ActionShootHandGun) {
						lData.TargetCharacters.Clear();
						lData.TargetControllers.Clear();
						lData.TargetControllers.Add(MonoSingleton<Game>.Instance.Logic.Desperados[lCharacter]);
					} else if (m_CurrentAction is ActionShootVolleyGun) {
						lData.TargetCharacters.Add(lCharacter);
					} else {
						lData.TargetCharacters.Clear();
						lData.TargetCharacters.Add(lCharacter);
					}
					break;
				case EParamType.ELOOT_TYPE:
					lData.TargetLoot = (ELootType)lParam.ParamValues[0];
					break;
				case EParamType.LOOT_PARAM:
					lData.GiveAmulet = lParam.ParamValues[0] != 0;
					break;
				case EParamType.CHARACTER_POSITION:
					CharacterPosition lPosition = new CharacterPosition(lParam.ParamValues[0], (EWagonHeightLayer)lParam.ParamValues[1], (EWagonDepthLayer)lParam.ParamValues[2]);
					lPosition.Rotation = (ESide)lParam.ParamValues[3];
					if (m_CurrentAction is ActionPunch) {
						lData.TargetCharacterPosition = lPosition;
					} else {
						lData.TargetPosition = lPosition;
					}
					break;
				}
			}
			Action lCallback = m_SetupCallback;
			m_CurrentAction = null;
			m_PlayedAction = null;
			m_SetupCallback = null;
			lCallback();
		}
	}
}
