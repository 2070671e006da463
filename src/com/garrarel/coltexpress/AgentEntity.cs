/*
 * Base for agents that choose cards on behalf of a Player. Subclasses implement card selection,
 * action setup and discarding, and report each chosen card through RaiseOnCardSelected. In online
 * games that method sends the card to the lobby unless the agent is exactly an AgentOnline, then
 * notifies local OnCardSelected subscribers.
 */
using System;
using System.Collections.Generic;
using BelmeZa;
using Game_Base_Scripts.Online;

namespace com.garrarel.coltexpress
{
    public abstract class AgentEntity
    {
        protected Player m_player;

        public event Action<ActionData> OnCardSelected;


        public AgentEntity(Player player)
        {
            m_player = player;

            // Each agent gets its own OnlineMessage bound to its player.
            OnlineMessage = new OnlineMessage(player);
        }

        public OnlineMessage OnlineMessage { get; private set; }

        public abstract void SelectCardToPlay(int numberOfCards);

        public virtual void Destroy() { }

        public abstract void SetupAction(GameAction action, Action callback);

        public abstract void DiscardCards(int cardsToKeep, Action<List<ActionData>> callback);

        /// <summary>
        /// The network send happens before local subscribers are notified. The type check is an
        /// exact match, so a subclass of AgentOnline would still send.
        /// </summary>
        protected void RaiseOnCardSelected(ActionData card)
        {
            Debug.Log("AgentEntity::RaiseOnCardSelected " + card.ActionType);
            if (MonoSingleton<Game>.Instance.Setup.IsOnline)
            {
                // Dont send when we play from an online message
                if (GetType() != typeof(AgentOnline))
                {
                    // The lobby message takes a list, so the single card is wrapped in one.
                    List<EActionType> cards = new List<EActionType>();
                    cards.Add(card.ActionType);

                    MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.SendPlayedCardMessage(m_player.PlayerLocalId, card.Owner, cards);
                }
            }

            // The event is null when nobody has subscribed.
            if (OnCardSelected != null)
            {
                Debug.Log("AgentEntity::RaiseOnCardSelected OnCardSelected != null");
                OnCardSelected.Invoke(card);
            }
        }
    }
}
