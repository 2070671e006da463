/*
 * Runs one step of a round, in which each player in turn order picks action cards. Execute builds
 * the turn order from the round's starting player. Offline, it starts the first turn directly.
 * Online, it waits for the online gameplay layer's local, other and robot turn events, and each of
 * these leads into ExecuteTurn. ExecuteTurn waits one frame, subscribes to the current player's
 * card selection and calls the subclass's PlayCard. OnCardSelected stores the cards, then either
 * rotates the order through ChangePlayer or, once the last player in the order has played, calls
 * FinishStep to hand every collected card to OnStepEnded. Game.Instance.Logic.State is written at
 * each stage and checked to reject out-of-order turns and selections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BelmeZa;
using UnityEngine;

namespace com.garrarel.coltexpress
{
    public abstract class Step
    {
        #region Fields

        /// <summary>
        /// Local id of the player at the tail of the order when the step starts; a card selection
        /// by this player ends the step.
        /// </summary>
        private int m_lastPlayerId;
        /// <summary>
        /// Id stored by ExecuteTurn and read one frame later by ExecuteTurnAfterBuffer, so a second
        /// ExecuteTurn in the same frame overwrites the first id.
        /// </summary>
        private int m_lastPlayerIdPlayedOnExecuteTurn;
        /// <summary>
        /// Set once a turn has really started; the turn handlers and ChangePlayer reset it. While
        /// it is true, a deferred turn is not started and is flagged for Resume instead.
        /// </summary>
        private bool m_TurnIsOngoing;

        /// <summary>
        /// Player whose OnCardSelected this step is subscribed to for the current turn.
        /// </summary>
        private Player m_Player;
        private bool m_StateLock;

        /// <summary>
        /// Cards from every player in this step, in play order; handed to OnStepEnded and then
        /// cleared.
        /// </summary>
        protected List<ActionData> m_playedCard;
        /// <summary>
        /// Set when a deferred turn could not start because the game was paused or a turn was still
        /// running; Resume reads it to restart the turn.
        /// </summary>
        public bool m_stepResumeNeeded = false;
        #endregion Fields

        #region Abstract method & properties

        public abstract ERoundStepType Type { get; }

        /// <summary>
        /// Affect the state : wait for the player turn. Handle the first card data.
        /// </summary>
        protected abstract void PlayCard();

        #endregion Abstract method & properties

        #region ctor

        /// <summary>
        /// Creating a step resets the shared logic state to NotInGame, so construction has to come
        /// before Execute moves the state forward.
        /// </summary>
        public Step()
        {
            Debug.Log("Step::Step");
            m_playedCard = new List<ActionData>();
			Game.Instance.Logic.State = States.NotInGame;
			Debug.Log ("Step::Step STATE is now States.NotInGame");
        }

        #endregion ctor

        #region Event

        /// <summary>
        /// Raised with the character whose turn starts, before the subclass's PlayCard runs.
        /// </summary>
        public event Action<ECharacter> OnPlayerTurn;
        /// <summary>
        /// Raised by FinishStep with the step's own list, which is cleared as soon as the handlers
        /// return, so a handler that needs the cards later must copy them.
        /// </summary>
        public event Action<List<ActionData>> OnStepEnded;
		

        #endregion Event

        #region Method

        /// <summary>
        /// Maps each of the four step types to its subclass; any other value gives null.
        /// </summary>
        public static Step GetStep(ERoundStepType type)
        {
            switch (type)
            {
            case ERoundStepType.Normal:
                return new NormalStep();
            case ERoundStepType.Tunnel:
                return new TunnelStep();
            case ERoundStepType.DoubleCard:
                return new DoubleCardStep();
            case ERoundStepType.Reverse:
                return new ReverseStep();
            }

            return null;
        }

        private void RaiseOnPlayerTurn(ECharacter character)
        {
            Debug.Log("Step::RaiseOnPlayerTurn");
            if (OnPlayerTurn != null)
            {
                Debug.Log("Step::RaiseOnPlayerTurn OnPlayerTurn != null");
                OnPlayerTurn(character);
            }
        }

        /// <summary>
        /// Removes the three online turn handlers; removing a handler that was never added has no
        /// effect.
        /// </summary>
        public void Clear()
        {
            Debug.Log("Step::Clear");

            DoWOnlineManager.Instance.Lobby.Gameplay.LocalPlayerTurnEvent -= OnLocalPlayerTurn;
            DoWOnlineManager.Instance.Lobby.Gameplay.OtherPlayerTurnEvent -= OtherPlayerTurnEvent;
            DoWOnlineManager.Instance.Lobby.Gameplay.RobotPlayerTurnEvent -= RobotPlayerTurnEvent; 
        }

        /// <summary>
        /// The order must be set up before either branch, because both go on to read the head of
        /// PlayersPlayingOrder.
        /// </summary>
        public void Execute()
        {
            Debug.Log("Step::Execute");
            SetupPlayersOrder(); //Setting PlayerPlaying Order

            if(Game.Instance.Setup.IsOnline)
            {
                // Handlers are attached before anything can trigger a turn event for this step.
                DoWOnlineManager.Instance.Lobby.Gameplay.LocalPlayerTurnEvent += OnLocalPlayerTurn;
                DoWOnlineManager.Instance.Lobby.Gameplay.OtherPlayerTurnEvent += OtherPlayerTurnEvent;
                DoWOnlineManager.Instance.Lobby.Gameplay.RobotPlayerTurnEvent += RobotPlayerTurnEvent; 

                // Only the first step of the first round asks the server for the game status, and
                // the first turn starts from that report. Later steps call ChangePlayer(false),
                // which announces the current order to the online layer without rotating it.
                if(   Game.Instance.Logic.CurrentRoundIndex == 0
                   && Game.Instance.Logic.CurrentStepIndex == 0 )
                {
                    #region plugin Dl
                    if(DoWOnlineManager.Instance.Lobby.Gameplay.GameState.NextPlayers != null
                       && DoWOnlineManager.Instance.Lobby.Gameplay.GameState.NextPlayers.Count > 0)
                    {
                        Debug.Log("Step::Execute NP[0] " + DoWOnlineManager.Instance.Lobby.Gameplay.GameState.NextPlayers[0]);
                    }

                    Debug.Log("Step::Execute connectedPlayer " + DoWOnlineManager.Instance.Persistence.ConnectedPlayer.id);
                    Debug.Log("Step::Execute onlineStartingId " + Game.Instance.Setup.OnlineStartingPlayerId);

                    if(   Game.Instance.Logic.PlayersPlayingOrder != null
                       && Game.Instance.Logic.PlayersPlayingOrder.Count > 0)
                    {
                        Debug.Log("Step::Execute PlayersPlayingOrder " + Game.Instance.Logic.PlayersPlayingOrder[0]);
                    }
                    // Subscribed before the request so the report cannot arrive unheard; the
                    // handler removes itself after one report.
                    DoWOnlineManager.Instance.ServerConnection.GameStatusReportEvent += ServerConnection_GameStatusReportEvent;
                    DoWOnlineManager.Instance.ServerConnection.WhatsNewPussycat(DoWOnlineManager.Instance.Persistence.CurrentGameDetails.game_id);
                    #endregion
                }
                else
                {
                    ChangePlayer(false);
                }
            }
            else
            {
                // Offline play starts the head of the order at once.
                PrepareNextPlayer();
            }
        }
        /// <summary>
        /// Logs the reported next player ids, unsubscribes so only one first turn is started, then
        /// passes the report to the distant gameplay component, which drives the online turn
        /// events.
        /// </summary>
        private void  ServerConnection_GameStatusReportEvent (com.zenmerix.async.StatusReport statusReport)
        {
            Debug.Log("Step::ServerConnection_GameStatusReportEvent() GameID:" + statusReport.game_id);
            string debugString = "Step::ServerConnection_GameStatusReportEvent() statusReport.next_player_ids = ";
            if(statusReport.next_player_ids != null)
            {
                for(int i = 0; i < statusReport.next_player_ids.Count; ++i)
                {
                    debugString += statusReport.next_player_ids[i].ToString() + ", ";
                }
            }
            Debug.Log(debugString);
            DoWOnlineManager.Instance.ServerConnection.GameStatusReportEvent -= ServerConnection_GameStatusReportEvent;
            DoWOnlineManager.Instance.Lobby.Gameplay.DistantGameplayComponent.StartFirstGameTurn(statusReport);
        }

        /// <summary>
        /// Does nothing while paused. Otherwise, a turn that was deferred is restarted through
        /// ChangePlayer(false), which keeps the order, so the same player gets the turn again.
        /// </summary>
        public void Resume()
        {
            Debug.Log("Step::Resume");
            if(Game.Instance.Logic.m_GameIsPaused)
            {
                return;
            }

            if (m_stepResumeNeeded)
            {
				Game.Instance.Logic.State = States.WaitingOtherPlayers;
				Debug.Log ("Step::Resume STATE is now States.WaitingOtherPlayers");
            	ChangePlayer(false);
            }
        }

        /// <summary>
        /// Once the order is rebuilt, its last entry becomes the step-ending player and the current
        /// index points at its first entry. For example, the order [2,3,0,1] gives m_lastPlayerId 1
        /// and current player 2.
        /// </summary>
        private void SetupPlayersOrder()
        {
            Debug.Log("Step::SetupPlayersOrder");
            UpdatePlayersOrderList();

            m_lastPlayerId = Game.Instance.Logic.PlayersPlayingOrder.Last();
            Game.Instance.Logic.CurrentPlayerIndex = Game.Instance.Logic.GetIndexOfPlayerWithId(Game.Instance.Logic.PlayersPlayingOrder[0]);
        }

        /// <summary>
        /// Offline only: online turns start from the turn events instead. It always starts whoever
        /// is at the head of the order, which ChangePlayer may have rotated.
        /// </summary>
        private void PrepareNextPlayer()
        {
            //Setup
            Debug.Log("Step::PrepareNextPlayer");

            if(Game.Instance.Setup.IsOnline)
            {
                Debug.Log("Step::PrepareNextPlayer Game.Instance.Setup.IsOnline");
                return;
            }

            Game.Instance.Logic.State = States.StartPlaying;
			Debug.Log ("Step::PrepareNextPlayer STATE is now States.StartPlaying");
            
            m_TurnIsOngoing = false;
            ExecuteTurn(Game.Instance.Logic.PlayersPlayingOrder[0]);
        }

        private void OnLocalPlayerTurn(RentaBex.PlayReal.Plugin.Domain.Players.LocalPlayerSeat seat)
        {
            Debug.Log("Step::OnLocalPlayerTurn");
            #region Check valid player turn
            // A seat mismatch is only logged; the turn still goes to the head of the order, not to
            // the seat.
            if(seat.LocalId != Game.Instance.Logic.PlayersPlayingOrder[0])
            {
                Debug.LogError("PlayerSeat: " + seat.LocalId + " instead of " + Game.Instance.Logic.PlayersPlayingOrder[0]);
            }
            #endregion

            PlayerEntity currentPlayer = Game.Instance.Logic.GetPlayerWithId(seat.LocalId);
            // The local seat's player is treated as human from here on.
            if(currentPlayer.IntelligenceLevel != EPlayerIntelligenceLevel.Human)
            {
                currentPlayer.IntelligenceLevel = EPlayerIntelligenceLevel.Human;
            }

            //Setup
            Game.Instance.Logic.State = States.StartPlaying;
			Debug.Log ("Step::OnLocalPlayerTurn STATE is now States.StartPlaying");
            
            m_TurnIsOngoing = false;
            ExecuteTurn(Game.Instance.Logic.PlayersPlayingOrder[0]);
        }

        /// <summary>
        /// Handles a remote player's turn in the same way as the local handler, marking that player
        /// as Online.
        /// </summary>
        private void OtherPlayerTurnEvent(RentaBex.PlayReal.Plugin.Domain.Players.IPlayerSeat seat)
        {
            Debug.Log("Step::OtherPlayerTurnEvent");
            #region Check valid player turn
            if(seat.LocalId != Game.Instance.Logic.PlayersPlayingOrder[0])
            {
                Debug.LogError("PlayerSeat: " + seat.LocalId + " instead of " + Game.Instance.Logic.PlayersPlayingOrder[0]);
            }
            #endregion

            PlayerEntity currentPlayer = Game.Instance.Logic.GetPlayerWithId(seat.LocalId);
            if(currentPlayer.IntelligenceLevel != EPlayerIntelligenceLevel.Online)
            {
                currentPlayer.IntelligenceLevel = EPlayerIntelligenceLevel.Online;
            }

            //Setup
            Game.Instance.Logic.State = States.StartPlaying;
			Debug.Log ("Step::OtherPlayerTurnEvent STATE is now States.StartPlaying");
            
            m_TurnIsOngoing = false;
            ExecuteTurn(Game.Instance.Logic.PlayersPlayingOrder[0]);
        }
        /// <summary>
        /// Unlike the other two handlers, this one sets the current index from the seat and plays
        /// the seat's id, not the head of the order. A player that is not AI is switched to
        /// AI_Hard.
        /// </summary>
        private void RobotPlayerTurnEvent(RentaBex.PlayReal.Plugin.Domain.Players.IPlayerSeat aPlayerSeat)
        {
            Debug.Log("Step::RobotPlayerTurnEvent");
            if(aPlayerSeat.LocalId != Game.Instance.Logic.PlayersPlayingOrder[0])
            {
                Debug.LogError("RobotPlayerTurnEvent - PlayerSeat: " + aPlayerSeat.LocalId + " instead of " + Game.Instance.Logic.PlayersPlayingOrder[0]);
            }
            //Setup
            Game.Instance.Logic.State = States.StartPlaying;
			Debug.Log ("Step::RobotPlayerTurnEvent STATE is now States.StartPlaying");
            m_TurnIsOngoing = false;
            Game.Instance.Logic.CurrentPlayerIndex = Game.Instance.Logic.GetIndexOfPlayerWithId(aPlayerSeat.LocalId);

            PlayerEntity currentPlayer = Game.Instance.Logic.GetPlayerWithId(aPlayerSeat.LocalId);

            if(!currentPlayer.IsAI)
            {
                
                Debug.Log("Step::RobotPlayerTurnEvent intelligenceLevelChange is now AI_Hard");
                currentPlayer.IntelligenceLevel = EPlayerIntelligenceLevel.AI_Hard;
            }
            ExecuteTurn(aPlayerSeat.LocalId);
        }

        /// <summary>
        /// Rebuilds the order as a rotation of Players that starts at RoundStartingPlayerIndex,
        /// with -1 treated as 0. For example, 4 players starting at 2 give the indices 2,3,0,1.
        /// Subclasses may override it to supply another order.
        /// </summary>
        protected virtual void UpdatePlayersOrderList()
        {
            Debug.Log("Step::UpdatePlayersOrderList");

            int numberOfPlayers = Game.Instance.Logic.GetNumberOfPlayers();

            Game.Instance.Logic.PlayersPlayingOrder.Clear();
            int startingPlayer = Game.Instance.Logic.RoundStartingPlayerIndex;
            if(startingPlayer == -1)
            {
                startingPlayer = 0;
            }
            for(int i = 0; i < numberOfPlayers; i++)
            {
                int index = i + startingPlayer;
                // A single subtraction wraps correctly only while the starting index is below the
                // player count.
                if(index >= numberOfPlayers)
                {
                    index -= numberOfPlayers;
                }
                Debug.Log("PlayersPlayingOrder >> adding " + Game.Instance.Logic.Players[index].PlayerLocalId + " at last position");
                Game.Instance.Logic.PlayersPlayingOrder.Add(Game.Instance.Logic.Players[index].PlayerLocalId);
            }

        }

        /// <summary>
        /// A turn starts only in StartPlaying, which each caller sets just before the call; in any
        /// other state it logs an error and no turn starts. The coroutine runs on Logic because
        /// Step itself is not a component.
        /// </summary>
        private void ExecuteTurn(int playerLocalId)
        {
            Debug.Log("Step::ExecuteTurn(playerLocalId=" + playerLocalId + ")");

            if(Game.Instance.Logic.State == States.StartPlaying)
            {
                Debug.Log("Step::ExecuteTurn State == States.StartPlaying");
                
                m_lastPlayerIdPlayedOnExecuteTurn = playerLocalId;
                Game.Instance.Logic.StartCoroutine(ExecuteTurnBuffer());
            }
            else
            {
                Debug.LogError("ExecuteTurn: State = " + Game.Instance.Logic.State);
            }
        }

        private IEnumerator ExecuteTurnBuffer()
        {
            Debug.Log("Step::ExecuteTurnBuffer");
            // Waiting for the end of the frame lets the current frame's handling finish before the
            // turn begins.
            yield return new WaitForEndOfFrame();
            ExecuteTurnAfterBuffer();
        }

        private void ExecuteTurnAfterBuffer()
        {
            Debug.Log("Step::ExecuteTurnAfterBuffer");
            // A turn that cannot start now is remembered so Resume can restart it.
            if(Game.Instance.Logic.m_GameIsPaused || m_TurnIsOngoing)
            {
                m_stepResumeNeeded = true;
                return;
            }

            // WaitingPlayerCard is the only state in which OnCardSelected accepts a selection.
            Game.Instance.Logic.State = States.WaitingPlayerCard;
			Debug.Log ("Step::ExecuteTurnAfterBuffer STATE is now States.WaitingPlayerCard");
            
            m_TurnIsOngoing = true;
            m_stepResumeNeeded = false;

            Game.Instance.Logic.CurrentPlayerIndex = 
                Game.Instance.Logic.GetIndexOfPlayerWithId(m_lastPlayerIdPlayedOnExecuteTurn);

            m_Player = Game.Instance.Logic.GetPlayerAtIndex( Game.Instance.Logic.CurrentPlayerIndex );
            // Unsubscribed again in OnCardSelected, so each turn has exactly one subscription.
            m_Player.OnCardSelected += OnCardSelected;


            // The camera follows the player only if it is the locally selected character or is
            // Charmed.
            if (m_Player.Data.Character == Game.Instance.Setup.SelectedCharacter
                || m_Player.Controller.AttributeSystem.HasAttribute( ECharacterAttribute.Charmed ) )
            {
                CameraUtils.GameplayCamera.ForceCameraFocus( m_Player.Controller.Position.WagonIndex );

            }


            // Listeners hear about the turn before the subclass asks the player for a card.
            RaiseOnPlayerTurn( m_Player.Controller.Character );
            PlayCard();

        }

        private void OnCardSelected(List<ActionData> card, ECharacter character)
        {
            Debug.Log("Step::OnCardSelected");
            // Selections outside WaitingPlayerCard are dropped, including a second one in the same
            // turn.
            if(Game.Instance.Logic.State != States.WaitingPlayerCard)
            {
                Debug.LogWarning("OnCardSelected: State = " + Game.Instance.Logic.State);
                return;
            }

            PlayerEntity player = Game.Instance.Logic.GetPlayerWithCharacter(character);
            // A selection from a player other than the current one unsubscribes that player and is
            // discarded.
            if(player != m_Player)
            {
                Debug.LogWarning("OnCardSelected: Trying to remove callback from a wrong player! " + character + " vs " + m_Player.Controller.Character);
                player.OnCardSelected -= OnCardSelected;

                return;
            }
            //to avoid to play twice
            Game.Instance.Logic.State = States.PlayedCard;
			Debug.Log ("Step::OnCardSelected STATE is now States.PlayedCard");
            player.OnCardSelected -= OnCardSelected;
            AddPlayedCards(card);
            // The last card of this player's selection is flagged as ending that character's part
            // of the step; an empty selection flags nothing.
            if(card.Count > 0)
            {
                card[card.Count - 1].IsLastCardCharacterStep = true;
            }

            Messenger.Broadcast(EventMessages.OnPlayerTurnEndedSchemingPhase, Game.Instance.Logic.CurrentPlayer.Controller.Character);

            #region Step change
            // The step ends when the recorded tail player has played. The final collected card is
            // flagged, and online play then frees the event queue. Any other player's selection
            // rotates the order instead.
            if(m_lastPlayerId == player.PlayerLocalId)
            {
                if(m_playedCard.Count > 0)
                {
                    //le dernier à avoir joué finit le step (end Of Round obligatoirement)
                    m_playedCard[m_playedCard.Count - 1].LastActionInStep = true;
                }
                FinishStep();

                if(Game.Instance.Setup.IsOnline)
                {
                    DoWOnlineManager.Instance.Lobby.Gameplay.SetEventQueueAvailable();
                    Debug.Log("Step::OnCardSelected OnlineHackEventReady is now ready");
                }
            }
            #endregion
            else
            {
                ChangePlayer(true);
            }
        }

        /// <summary>
        /// With swapPlayer true, the head moves to the tail, so [2,3,0,1] becomes [3,0,1,2]; false
        /// keeps the order. Online, the order goes to the online layer, which raises the next turn
        /// event. Offline, the state passes to StartPlaying and PrepareNextPlayer starts the new
        /// head directly.
        /// </summary>
        private void ChangePlayer(bool swapPlayer)
        {
            int current = Game.Instance.Logic.PlayersPlayingOrder.First();
            Debug.Log("Step.ChangePlayer(PlayersPlayingOrder.First()=" + current + ", swapPlayer=" + swapPlayer + ")");

            string before = "Step::ChangePlayer PlayersPlayingOrder Before ";

            for(int i = 0; i < Game.Instance.Logic.PlayersPlayingOrder.Count; ++i)
            {
                before += Game.Instance.Logic.PlayersPlayingOrder[i] + ", ";
            }
            Debug.Log(before);

            if(swapPlayer)
            {
                Game.Instance.Logic.PlayersPlayingOrder.RemoveAt(0);
                Game.Instance.Logic.PlayersPlayingOrder.Add(current);
            }

            Debug.Log("Step.ChangePlayer swap is done if required");

            m_StateLock = false;

            
            Game.Instance.Logic.State = States.WaitingOtherPlayers;
			Debug.Log ("Step::ChangePlayer STATE is now States.WaitingOtherPlayers");
            
            if(Game.Instance.Setup.IsOnline)
            {
                DoWOnlineManager.Instance.Lobby.Gameplay.NextPlayer(Game.Instance.Logic.PlayersPlayingOrder, true);
                DoWOnlineManager.Instance.Lobby.Gameplay.SetEventQueueAvailable();
                Debug.Log("Step::ChangePlayer OnlineHackEventReady is now ready");
            }
            else    //OFFLINE
            {
                // ExecuteTurn requires StartPlaying, so the offline path has to set it before
                // calling PrepareNextPlayer.
                Game.Instance.Logic.State = States.StartPlaying;
                Debug.Log ("Step::ChangePlayer STATE is now States.StartPlaying");
                
                m_TurnIsOngoing = false;
                PrepareNextPlayer();
            }
        }

        /// <summary>
        /// Affect the state
        /// </summary>
        protected void FinishStep()
        {
            // Online handlers are removed first so that no further turn events reach this step.
            // The collected cards then go to OnStepEnded before the list is cleared and the state
            // returns to InGame.
            Debug.Log("Step.FinishStep()");
            if(Game.Instance.Setup.IsOnline)
            {
                DoWOnlineManager.Instance.Lobby.Gameplay.LocalPlayerTurnEvent -= OnLocalPlayerTurn;
                DoWOnlineManager.Instance.Lobby.Gameplay.OtherPlayerTurnEvent -= OtherPlayerTurnEvent;
                DoWOnlineManager.Instance.Lobby.Gameplay.RobotPlayerTurnEvent -= RobotPlayerTurnEvent;
            }

            if(OnStepEnded != null)
            {
                Debug.Log("Step.FinishStep() OnStepEnded != null m_playedCard.Count" + m_playedCard.Count);
                OnStepEnded(m_playedCard);
            }
            else
            {
                Debug.Log("Step.FinishStep() OnStepEnded == null");
            }

            m_playedCard.Clear();
            m_StateLock = false;

			Game.Instance.Logic.State = States.InGame;
			Debug.Log ("Step::FinishStep STATE is now States.InGame");
        }

        protected void AddPlayedCards(IEnumerable<ActionData> cards)
        {
            // The same cards go both into this step's list and to the game replayer.
            Debug.Log("Step::AddPlayedCards");
            m_playedCard.AddRange(cards);
            Game.Instance.Logic.GameReplayer.AddNewAction(cards);
        }

        #endregion
    }


    /// <summary>
    /// Differs from the base only in its type and in the arguments it passes to BeginTurn for the
    /// current player.
    /// </summary>
    public class TunnelStep : Step
    {
        public TunnelStep()
        {
        }

        public override ERoundStepType Type
        {
            get
            {
                return ERoundStepType.Tunnel;
            }
        }

        protected override void PlayCard()
        {
            Debug.Log("TunnelStep::PlayCard");
            Game.Instance.Logic.GetPlayerAtIndex( Game.Instance.Logic.CurrentPlayerIndex ).BeginTurn(1, true);
        }
    }
}
