using System;
using System.Collections.Generic;
using com.zenmerix;
using com.zenmerix.@async;
using com.zenmerix.game.push;
using RentaBex.PlayReal.Plugin.Domain.GameState;
using RentaBex.PlayReal.Plugin.Domain.Message;

namespace RentaBex.PlayReal.Plugin.Network
{
	/// <summary>
	/// The client side of the game server protocol: requests go out as the com.zenmerix.async
	/// request objects, and each request the server sends back is raised as the matching event.
	/// </summary>
	public class ServerConnection
	{
		#region Connection

		public event Action ConnectedToServerEvent;
		public event Action DisconnectedFromServerEvent;
		public event Action CantReconnectToServerEvent;
		public event Action<AsyncConnectedRequest> AsyncConnectedEvent;
		public event Action<AsyncConnectionErrorRequest> AsyncConnectionErrorEvent;
		public event Action<ErrorRequest> ErrorEvent;

		#endregion

		#region Lobby

		public event Action<LobbyEnteredRequest> LobbyEnteredEvent;
		public event Action<List<SmallPlayer>> LobbyPlayerListEvent;
		public event Action<LobbyPlayerInfoRequest> LobbyPlayerInfoEvent;
		public event Action<GameList> LobbyGameListEvent;
		public event Action<LobbyGameCreatedRequest> LobbyGameCreatedEvent;
		public event Action<LobbyNewPlayerRequest> LobbyNewPlayerEvent;
		public event Action<LobbyJoinDeniedRequest> LobbyJoinDeniedEvent;
		public event Action<LobbyPlayerLeftGameRequest> LobbyPlayerLeftGameEvent;
		public event Action<GameCreatedRequest> GameCreatedEvent;
		public event Action<InvitationAnsweredRequest> InvitationAnsweredEvent;
		public event Action<List<StatusReport>> GameStatusReportAllEvent;
		public event Action<StatusReport> GameStatusReportEvent;

		#endregion

		#region Buddies and ignores

		public event Action<AsyncBuddyListContentRequest> AsyncBuddyListContentEvent;
		public event Action<AsyncBuddyAddedRequest> AsyncBuddyAddedEvent;
		public event Action<AsyncBuddyRemovedRequest> AsyncBuddyRemovedEvent;
		public event Action<AsyncIgnoreListContentRequest> AsyncIgnoreListContentEvent;
		public event Action<AsyncIgnoreAddedRequest> AsyncIgnoreAddedEvent;
		public event Action<AsyncIgnoreRemovedRequest> AsyncIgnoreRemovedEvent;

		#endregion

		#region Chat

		public event Action<ClientChatRequest> ClientChatEvent;
		public event Action<ClientChatBlockedRequest> ClientChatBlockedEvent;
		public event Action<ClientChatHistoryRequest> ClientChatHistoryEvent;

		#endregion

		#region Game

		public event Action<ActionRequiredRequest> ActionRequiredEvent;
		public event Action<ClientDataRequest> ClientDataEvent;
		public event Action<PlayerTimeoutRequest> PlayerTimeoutEvent;
		public event Action<PlayerReplacedRequest> PlayerReplacedEvent;
		public event Action<PlayerPresenceUpdateRequest> PlayerPresenceUpdateEvent;
		public event Action<GameAbortedRequest> GameAbortedEvent;

		#endregion

		public ConnectionState ConnectionState { get; private set; }

		public string Host { get; private set; }

		public int Port { get; private set; }

		public ServerConnection(string aHost, int aPort)
		{
			Host = aHost;
			Port = aPort;
			ConnectionState = ConnectionState.Disconnected;
		}

		#region Requests

		public void Connect(bool aAutoReconnect)
		{
			throw new NotImplementedException();
		}

		public void Disconnect()
		{
			throw new NotImplementedException();
		}

		public void DuplicateSession(bool aKeepThisSession)
		{
			throw new NotImplementedException();
		}

		public void AuthenticateUser(string aLogin, string aPassword, Session aSession, Devices.Type aDeviceType, PartnerToken aPartnerToken)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Without a signed-in connection there is no lobby to enter: the request is dropped (a
		/// solo game's result screen asks for it on its way back to the menu).
		/// </summary>
		public void EnterLobbyRequest()
		{
			if (ConnectionState < ConnectionState.Authenticated)
			{
				return;
			}
			throw new NotImplementedException();
		}

		public void ExitLobbyRequest()
		{
			throw new NotImplementedException();
		}

		public void WhatsNewPussycat(long? aGameId = null)
		{
			throw new NotImplementedException();
		}

		public void AskPlayerInfoRequest(int aWwwId)
		{
			throw new NotImplementedException();
		}

		public void AsyncBuddyListRequest()
		{
			throw new NotImplementedException();
		}

		public void AsyncIgnoreListRequest()
		{
			throw new NotImplementedException();
		}

		public void AddBuddy(int aWwwId)
		{
			throw new NotImplementedException();
		}

		public void RemoveBuddy(int aWwwId)
		{
			throw new NotImplementedException();
		}

		public void AddToIgnore(int aWwwId)
		{
			throw new NotImplementedException();
		}

		public void RemoveFromIgnore(int aWwwId)
		{
			throw new NotImplementedException();
		}

		public void CreateOnlineGame(GameConfiguration aConfiguration, string aPassword)
		{
			throw new NotImplementedException();
		}

		public void LobbyJoinGameRequest(long aGameId, string aPassword)
		{
			throw new NotImplementedException();
		}

		public void LobbyLeaveGameRequest(long aGameId)
		{
			throw new NotImplementedException();
		}

		public void ResumeSyncGameRequest(long aGameId)
		{
			throw new NotImplementedException();
		}

		public void AcceptInvitation(long aGameId)
		{
			throw new NotImplementedException();
		}

		public void DeclineInvitation(long aGameId)
		{
			throw new NotImplementedException();
		}

		public void GetChatHistoryRequest(long? aGameId)
		{
			throw new NotImplementedException();
		}

		public void MultiCastChatRequest(string aText, long? aGameId)
		{
			throw new NotImplementedException();
		}

		public void MultiCastDataRequest(long aGameId, List<int> aPlayerIds, IMessage aMessage)
		{
			throw new NotImplementedException();
		}

		public void CommitAction(long aGameId, int aPlayerId, List<int> aNextPlayerIds, GameStateBase aGameState)
		{
			throw new NotImplementedException();
		}

		public void GameOverRequest(long aGameId, List<Tuple<int, int>> aOrderedPlayersAndScore, GameStateBase aGameState, bool aRated)
		{
			throw new NotImplementedException();
		}

		public void GameForfeitRequest(long aGameId)
		{
			throw new NotImplementedException();
		}

		public void GameAbortedConfirmationRequest(long aGameId, int aPlayerId)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
