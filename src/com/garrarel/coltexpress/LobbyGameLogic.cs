/*
 * Bridges the lobby's server connection and the game UI: it sends lobby requests (create, join,
 * resume, accept, decline, leave) and turns the server's lobby messages into its own public
 * events. Both directions share state kept in Persistence: the current game details, the game
 * type, the list of players who have accepted the invitation, and the connected player's seat id.
 * Init must run before anything else, because it attaches the server handlers. Dispose detaches
 * those same handlers. Handlers for server messages update Persistence first and then hand their
 * event to the EventManager queue rather than invoking it directly.
 */
using System;
using RentaBex.PlayReal.Plugin.Network;
using com.zenmerix;
using com.zenmerix.@async;
using System.Collections.Generic;
using RentaBex.PlayReal.Plugin.Manager.Persistence;
using RentaBex.Common.Plugin.Utils.Extensions;

namespace com.garrarel.coltexpress
{
    /// <summary>
    /// Lobby controller built on LogicBase; it reaches the connection and the stored state through
    /// the inherited ServerConnection and Persistence.
    /// </summary>
    [System.Serializable]
    public class LobbyGameLogic : RentaBex.PlayReal.Plugin.Logic.LogicBase, IDisposable
    {
        /// <summary>
        /// The server-driven events in this group are never invoked directly; each handler passes
        /// them to EventManager.QueueEvent, and only when they have at least one subscriber.
        /// </summary>
        public event System.Action<LobbyGameCreatedRequest> LobbyGameCreatedEvent;

        public event System.Action<GameList> LobbyOpenGameListEvent;

        public event System.Action<System.Collections.Generic.List<StatusReport>> LobbyResumeGameListEvent;

        public event System.Action<com.zenmerix.Player, IGameDetails> InvitationArrivedEvent;

        public event System.Action<com.zenmerix.Player> InvitationAcceptedEvent;

        public event System.Action<com.zenmerix.Player> InvitationRejectedEvent;

        public event System.Action<LobbyNewPlayerRequest> LobbyNewPlayerEvent;

        public event System.Action<com.zenmerix.Player> LobbyPlayerLeftGameEvent;

        public event System.Action<LobbyJoinDeniedRequest> LobbyJoinDeniedEvent;

        /// <summary>
        /// Unlike the events above, these two are invoked synchronously: by ShowGameView and by
        /// LeaveCurrentWaitingGame.
        /// </summary>
        public event System.Action LobbyStartingGame;
        public event System.Action LobbyLeaveWaitingGame;

        /// <summary>
        /// Player ids that OnLobbyCreated sends invitations to. CreateInvitationGame replaces this
        /// with the caller's list after putting the host first.
        /// </summary>
        public List<int> m_invitedPlayersID = new List<int>();
        /// <summary>
        /// Set to WaitingGame when this player creates or accepts an invitation game, and back to
        /// None when LeaveCurrentWaitingGame runs.
        /// </summary>
        private LobbyState _lobbyState;

        public LobbyGameLogic(ServerConnection serverConnection, Persistence persistence)
            : base(serverConnection, persistence)
        {

        }

        /// <summary>
        /// Each call adds one subscription per handler, and Dispose removes one, so the two calls
        /// should be paired.
        /// </summary>
        public void Init()
        {
            ServerConnection.LobbyGameListEvent += ServerConnection_LobbyGameListEvent;
            ServerConnection.GameStatusReportAllEvent += ServerConnection_GameStatusReportAllEvent;
            ServerConnection.GameCreatedEvent += ServerConnection_GameCreatedEvent;
            ServerConnection.LobbyGameCreatedEvent += ServerConnection_LobbyGameCreatedEvent;
            ServerConnection.LobbyNewPlayerEvent += ServerConnection_LobbyNewPlayerEvent;
            ServerConnection.LobbyPlayerLeftGameEvent += ServerConnection_LobbyPlayerLeftGameEvent;
            ServerConnection.LobbyJoinDeniedEvent += ServerConnection_LobbyJoinDeniedEvent;
            ServerConnection.InvitationAnsweredEvent += ServerConnection_InvitationAnsweredEvent;

            // RESET GAME TYPE
            Persistence.GameType = RentaBex.PlayReal.Plugin.Domain.GameConfiguration.GameType.None;

            // Sent after every handler is attached, so any reply that comes back through these
            // events finds a listener.
            ServerConnection.WhatsNewPussycat();
        }

        /// <summary>
        /// create an invitation by sending an invitation to each player in the list
        /// </summary>
        /// <param name="gameConf"></param>
        /// <param name="DoWIds"></param>
        public void CreateInvitationGame(GameConfiguration gameConf, System.Collections.Generic.List<int> DoWIds)
        {
            // The flow is: show the view, hook the one-shot creation callback, create the game on
            // the server, then seed the accepted list with the host alone.
            UnityEngine.Debug.Log("LobbyGameLogic.CreateInvitationGame()");
            ShowGameView();
            // Attached before CreateOnlineGame so the creation callback cannot arrive before the
            // handler exists. OnLobbyCreated removes it again.
            DoWOnlineManager.Instance.Lobby.OnGameCreated += OnLobbyCreated;

			// So that the first player receives the first invitation.
			m_invitedPlayersID = DoWIds;
			// The field holds the caller's list object, so this insert also changes that list. For
			// example, friends [7, 9] and host 3 become [3, 7, 9].
			m_invitedPlayersID.Insert(0, DoWOnlineManager.Instance.Persistence.ConnectedPlayer.w_w_w_id);

            // The host's id is passed as the password argument of CreateOnlineGame.
            ServerConnection.CreateOnlineGame(gameConf, DoWOnlineManager.Instance.Persistence.ConnectedPlayer.w_w_w_id.ToString());
            // ServerConnection_GameCreatedEvent and ServerConnection_LobbyGameCreatedEvent replace
            // this list if their message arrives later.
            Persistence.InvitationAcceptedByPlayers = new System.Collections.Generic.List<int>();
            Persistence.InvitationAcceptedByPlayers.Add(Persistence.ConnectedPlayer.w_w_w_id);
            _lobbyState = LobbyState.WaitingGame;
        }

        /// <summary>
        /// Runs once per invitation game and detaches itself on entry. Invitations go out only when
        /// the InvitationGame option is active; otherwise the game is created with no invites.
        /// </summary>
        void OnLobbyCreated(GameDetails details)
        {
            DoWOnlineManager.Instance.Lobby.OnGameCreated -= OnLobbyCreated;
            if (Game.Instance.Setup.OptionIsActive(EGameOption.InvitationGame))
            {
                DoWOnlineManager.Instance.Lobby.Chat.SendInviteCommand(m_invitedPlayersID, details.game_id);
            }
        }


        public void CreateOnlineGame(GameConfiguration gameConf, string password = "")
        {
            UnityEngine.Debug.Log("LobbyGameLogic.CreateInvitationGame()");
            ShowGameView();

            ServerConnection.CreateOnlineGame(gameConf, password);
        }

        /// <summary>
        /// Stores the details and marks the game Distant before sending the join request. The
        /// character choices kept by the previous game are cleared first, so they do not carry
        /// over.
        /// </summary>
        public void JoinGame(IGameDetails gameDetails, string password = "")
        {
            ShowGameView();

            Persistence.CurrentGameDetails = gameDetails;
            Persistence.GameType = RentaBex.PlayReal.Plugin.Domain.GameConfiguration.GameType.Distant;
            DoWOnlineManager.Instance.Lobby.Gameplay.UnavailableCharacters.Clear();
            ServerConnection.LobbyJoinGameRequest(gameDetails.game_id, password);
        }

        /// <summary>
        /// Here the view is shown after the resume request is sent, which is the reverse of the
        /// order JoinGame uses.
        /// </summary>
        public void ResumeSyncGame(IGameDetails gameDetails)
        {
            Persistence.CurrentGameDetails = gameDetails;
            Persistence.GameType = RentaBex.PlayReal.Plugin.Domain.GameConfiguration.GameType.Distant;
            ServerConnection.ResumeSyncGameRequest(gameDetails.game_id);
            // start the ui view of the game
            ShowGameView();
        }

        public void WhatsNewPussycat()
        {
            ServerConnection.WhatsNewPussycat();
        }

        /// <summary>
        /// Accept an invitation to join a game
        /// </summary>
        public void AcceptInvitation()
        {
            // Needs CurrentGameDetails, normally set when an invitation is reported. Without it
            // the call does nothing. It also relies on InvitationAcceptedByPlayers being a list,
            // as every handler here resets it.
            if (Persistence.CurrentGameDetails != null)
            {
                ShowGameView();

                ServerConnection.AcceptInvitation(Persistence.CurrentGameDetails.game_id);
                Persistence.InvitationAcceptedByPlayers.Add(Persistence.ConnectedPlayer.w_w_w_id);
                _lobbyState = LobbyState.WaitingGame;
            }
        }

        /// <summary>
        /// Refuse the invitation to a game
        /// </summary>
        public void DeclineInvitation()
        {
            if (Persistence.CurrentGameDetails != null)
            {
                // Tells the server first and then clears the invitation state, so a later accept
                // finds no game and is ignored.
                ServerConnection.DeclineInvitation(Persistence.CurrentGameDetails.game_id);
                Persistence.CurrentGameDetails = null;
                Persistence.InvitationAcceptedByPlayers = new System.Collections.Generic.List<int>();
                Persistence.GameType = RentaBex.PlayReal.Plugin.Domain.GameConfiguration.GameType.None;
            }
        }

        public void LeaveCurrentWaitingGame()
        {
            UnityEngine.Debug.Log("LobbyGameLogic::LeaveCurrentWaitingGame() - L220");
            // Listeners of LobbyLeaveWaitingGame run before the leave request is sent and before
            // the details are cleared, so they can still read CurrentGameDetails.
            if (Persistence.CurrentGameDetails != null)
            {
                UnityEngine.Debug.Log("LobbyGameLogic::LeaveCurrentWaitingGame() - L224");
                if (LobbyLeaveWaitingGame != null)
                {
                    LobbyLeaveWaitingGame.Invoke();
                }
                ServerConnection.LobbyLeaveGameRequest(Persistence.CurrentGameDetails.game_id);
                Persistence.CurrentGameDetails = null;
                Persistence.InvitationAcceptedByPlayers = new System.Collections.Generic.List<int>();
                Persistence.GameType = RentaBex.PlayReal.Plugin.Domain.GameConfiguration.GameType.None;
                _lobbyState = LobbyState.None;
            }
        }

        /// <summary>
        /// Display the view of the game
        /// </summary>
        void ShowGameView()
        {
            UnityEngine.Debug.Log("LobbyGameLogic.ShowGameView() : Here Start the Game");
            if (LobbyStartingGame != null)
            {
                UnityEngine.Debug.Log("LobbyGameLogic::ShowGameView() LobbyStartingGame");
                LobbyStartingGame();
            }
        }


        private enum LobbyState
        {
            None,
            WaitingGame
        }

        /// <summary>
        /// Managed the Event when a game is receive with the invitationarrived
        /// </summary>
        /// <param name="gameCreatedRequest"></param>
        private void ServerConnection_GameCreatedEvent(GameCreatedRequest gameCreatedRequest)
        {
            // The seat is taken before the accepted list is reset, so ConnectedPlayer.id is
            // already the seat number when the inviter is looked up.
            Persistence.CurrentGameDetails = gameCreatedRequest.details;
            TakeSeat(gameCreatedRequest.details);
            Persistence.InvitationAcceptedByPlayers = new System.Collections.Generic.List<int>();
            Persistence.GameType = RentaBex.PlayReal.Plugin.Domain.GameConfiguration.GameType.Distant;

            // invited_by holds a seat id, so it is matched against p.id, while the accepted list
            // stores the w_w_w_id.
            com.zenmerix.Player invitedPlayer = gameCreatedRequest.details.players.Find(p => p.id == gameCreatedRequest.invited_by);
            if (invitedPlayer != null)
            {
                Persistence.InvitationAcceptedByPlayers.Add(invitedPlayer.w_w_w_id);
                // The host also receives this message for its own game. The check keeps it from
                // being shown its own invitation; it only gets its id added to the list.
                if (invitedPlayer.w_w_w_id != Persistence.ConnectedPlayer.w_w_w_id && InvitationArrivedEvent != null)
                {
                    RentaBex.Common.Plugin.Manager.Event.EventManager.Instance.QueueEvent<com.zenmerix.Player, IGameDetails>(InvitationArrivedEvent, invitedPlayer, gameCreatedRequest.details);
                }
            }
        }

        private void ServerConnection_LobbyGameCreatedEvent(LobbyGameCreatedRequest lobbyGameCreatedRequest)
        {
            // Same state reset as for a game created through an invitation, but no accepted player
            // is added.
            Persistence.CurrentGameDetails = lobbyGameCreatedRequest.game;
            TakeSeat(lobbyGameCreatedRequest.game);
            Persistence.InvitationAcceptedByPlayers = new System.Collections.Generic.List<int>();
            Persistence.GameType = RentaBex.PlayReal.Plugin.Domain.GameConfiguration.GameType.Distant;

            if (LobbyGameCreatedEvent != null)
            {
                RentaBex.Common.Plugin.Manager.Event.EventManager.Instance.QueueEvent<LobbyGameCreatedRequest>(LobbyGameCreatedEvent, lobbyGameCreatedRequest);
            }
        }

        private void ServerConnection_GameStatusReportAllEvent(System.Collections.Generic.List<StatusReport> statusReports)
        {
            // The full report list is stored on the lobby before any filtering.
            DoWOnlineManager.Instance.Lobby.m_AllGameStatusReport = statusReports;

            if (LobbyResumeGameListEvent != null)
            {
                RentaBex.Common.Plugin.Manager.Event.EventManager.Instance.QueueEvent<System.Collections.Generic.List<StatusReport>>(LobbyResumeGameListEvent, statusReports);
            }

            // Keeps the games waiting for a friend in which this player's seat has not confirmed
            // yet. The seat is found by matching w_w_w_id and then compared by seat id.
            System.Collections.Generic.List<StatusReport> multiplayerGamesInvited = statusReports.FindAll(sr => sr.status == GameStatus.WaitingForAFriend && !sr.invitation.confirmation.Exists(d => d.player_id == sr.players.Find(p => p.w_w_w_id == Persistence.ConnectedPlayer.w_w_w_id).id));

            if (multiplayerGamesInvited.Count > 0 && InvitationArrivedEvent != null)
            {
                // Only one invitation is presented. For example, with pending games A and then B,
                // B becomes the current game and A is not announced.
                StatusReport lastWaitingInvitation = multiplayerGamesInvited.Last();
                com.zenmerix.Player invitedPlayer = lastWaitingInvitation.players.Find(p => p.id == lastWaitingInvitation.invitation.invited_by);
                Persistence.CurrentGameDetails = lastWaitingInvitation;
                // Rebuilds the accepted list from the server's confirmations by turning each
                // confirmed seat id into that player's w_w_w_id.
                Persistence.InvitationAcceptedByPlayers = lastWaitingInvitation.players.FindAll(p => lastWaitingInvitation.invitation.confirmation.Exists(c => c.player_id == p.id)).ConvertAll(p => p.w_w_w_id);
                Persistence.GameType = RentaBex.PlayReal.Plugin.Domain.GameConfiguration.GameType.Distant;
                RentaBex.Common.Plugin.Manager.Event.EventManager.Instance.QueueEvent<com.zenmerix.Player, IGameDetails>(InvitationArrivedEvent, invitedPlayer, Persistence.CurrentGameDetails);
            }
        }

        private void ServerConnection_LobbyGameListEvent(GameList gameList)
        {
            if (LobbyOpenGameListEvent != null)
            {
                RentaBex.Common.Plugin.Manager.Event.EventManager.Instance.QueueEvent<GameList>(LobbyOpenGameListEvent, gameList);
            }
        }

        /// <summary>
        /// Manage the event when a lobby joiun deny arrived
        /// </summary>
        /// <param name="lobbyJoinDeniedRequest"></param>
        private void ServerConnection_LobbyJoinDeniedEvent(LobbyJoinDeniedRequest lobbyJoinDeniedRequest)
        {
            if (LobbyJoinDeniedEvent != null)
            {
                RentaBex.Common.Plugin.Manager.Event.EventManager.Instance.QueueEvent<LobbyJoinDeniedRequest>(LobbyJoinDeniedEvent, lobbyJoinDeniedRequest);
            }
        }

        /// <summary>
        /// Manage the event when invitation answered message arrived
        /// </summary>
        /// <param name="invitationAnsweredRequest"></param>
        private void ServerConnection_InvitationAnsweredEvent(InvitationAnsweredRequest invitationAnsweredRequest)
        {
            // Answers for any game other than the current one are ignored. A rejection only raises
            // the event and leaves the accepted list unchanged.
            if (Persistence.CurrentGameDetails != null && invitationAnsweredRequest.game_id == Persistence.CurrentGameDetails.game_id)
            {
                if (invitationAnsweredRequest.accept)
                {
                    Persistence.InvitationAcceptedByPlayers.Add(invitationAnsweredRequest.invitee.w_w_w_id);
                    if (InvitationAcceptedEvent != null)
                    {
                        RentaBex.Common.Plugin.Manager.Event.EventManager.Instance.QueueEvent<com.zenmerix.Player>(InvitationAcceptedEvent, invitationAnsweredRequest.invitee);
                    }
                }
                else
                {
                    if (InvitationRejectedEvent != null)
                    {
                        RentaBex.Common.Plugin.Manager.Event.EventManager.Instance.QueueEvent<com.zenmerix.Player>(InvitationRejectedEvent, invitationAnsweredRequest.invitee);
                    }
                }
            }
        }

        /// <summary>
        /// Manage the event when a new player arrived
        /// </summary>
        /// <param name="lobbyNewPlayerRequest"></param>
        private void ServerConnection_LobbyNewPlayerEvent(LobbyNewPlayerRequest lobbyNewPlayerRequest)
        {
            // Runs before the game-id check, so the seat is updated from any game in the message
            // that lists this player.
            TakeSeat(lobbyNewPlayerRequest.game);
            // The current game's details follow its players, as the waiting room lists them.
            if (Persistence.CurrentGameDetails != null && lobbyNewPlayerRequest.game.game_id == Persistence.CurrentGameDetails.game_id)
            {
                Persistence.CurrentGameDetails = lobbyNewPlayerRequest.game;
            }
            if (LobbyNewPlayerEvent != null)
            {
                RentaBex.Common.Plugin.Manager.Event.EventManager.Instance.QueueEvent<LobbyNewPlayerRequest>(LobbyNewPlayerEvent, lobbyNewPlayerRequest);
            }
        }

        private void ServerConnection_LobbyPlayerLeftGameEvent(LobbyPlayerLeftGameRequest lobbyPlayerLeftGameRequest)
        {
            // A departure is forwarded only when it concerns the current game. Unlike
            // ServerConnection_LobbyNewPlayerEvent, it does not replace CurrentGameDetails.
            if (LobbyPlayerLeftGameEvent != null && Persistence.CurrentGameDetails != null && lobbyPlayerLeftGameRequest.game.game_id == Persistence.CurrentGameDetails.game_id)
            {
                RentaBex.Common.Plugin.Manager.Event.EventManager.Instance.QueueEvent<com.zenmerix.Player>(LobbyPlayerLeftGameEvent, lobbyPlayerLeftGameRequest.leaving_player);
            }
        }

        /// <summary>
        /// In a game, the connected player's id is his seat (1 to the number of seats), as the
        /// game's players name it; the seat and online logic read it from there.
        /// </summary>
        private void TakeSeat(IGameDetails gameDetails)
        {
            // Returns without changes when there are no details or no connected player. It also
            // changes nothing when the player is not listed in the game.
            if (gameDetails == null || Persistence.ConnectedPlayer == null)
            {
                return;
            }
            com.zenmerix.Player seat = gameDetails.players.Find(p => p.w_w_w_id == Persistence.ConnectedPlayer.w_w_w_id);
            if (seat != null)
            {
                Persistence.ConnectedPlayer.id = seat.id;
            }
        }

        /// <summary>
        /// Removes exactly the eight handlers that Init added. Queued events that are already
        /// pending are not withdrawn here.
        /// </summary>
        public void Dispose()
        {
            ServerConnection.GameStatusReportAllEvent -= ServerConnection_GameStatusReportAllEvent;
            ServerConnection.LobbyGameListEvent -= ServerConnection_LobbyGameListEvent;
            ServerConnection.GameCreatedEvent -= ServerConnection_GameCreatedEvent;
            ServerConnection.LobbyGameCreatedEvent -= ServerConnection_LobbyGameCreatedEvent;
            ServerConnection.LobbyJoinDeniedEvent -= ServerConnection_LobbyJoinDeniedEvent;
            ServerConnection.LobbyNewPlayerEvent -= ServerConnection_LobbyNewPlayerEvent;
            ServerConnection.LobbyPlayerLeftGameEvent -= ServerConnection_LobbyPlayerLeftGameEvent;
            ServerConnection.InvitationAnsweredEvent -= ServerConnection_InvitationAnsweredEvent;
        }
    }
}
