namespace RentaBex.PlayReal.Plugin.Logic.Gameplay
{
	using System.Collections.Generic;
	using System.IO;
	using com.zenmerix;
	using com.zenmerix.@async;
	using Domain.GameState;
	using Domain.Message;
	using Domain.Players;
	using Manager.Persistence;
	using Network;

	/// <summary>
	/// The part of a distant game that is the same for every game: it routes the server's game
	/// requests to the logic and keeps the seats in step with the players of the game.
	/// </summary>
	public class DistantGameplayComponent<T, U> where T : GameStateBase where U : IMessage
	{
		private readonly ServerConnection m_ServerConnection;
		private readonly Persistence m_Persistence;
		private readonly IDistantGameplayLogic<T, U> m_Logic;

		public DistantGameplayComponent(ServerConnection aServerConnection, Persistence aPersistence, IDistantGameplayLogic<T, U> aLogic)
		{
			m_ServerConnection = aServerConnection;
			m_Persistence = aPersistence;
			m_Logic = aLogic;
		}

		public void Init()
		{
			m_ServerConnection.ActionRequiredEvent += m_Logic.ActionRequiredRequest;
			m_ServerConnection.PlayerTimeoutEvent += m_Logic.PlayerTimeOutRequest;
			m_ServerConnection.ClientDataEvent += OnClientData;
			m_ServerConnection.PlayerPresenceUpdateEvent += OnPlayerPresenceUpdate;
			m_ServerConnection.PlayerReplacedEvent += OnPlayerReplaced;
			m_ServerConnection.GameAbortedEvent += m_Logic.GameAborted;
		}

		public void Dispose()
		{
			m_ServerConnection.ActionRequiredEvent -= m_Logic.ActionRequiredRequest;
			m_ServerConnection.PlayerTimeoutEvent -= m_Logic.PlayerTimeOutRequest;
			m_ServerConnection.ClientDataEvent -= OnClientData;
			m_ServerConnection.PlayerPresenceUpdateEvent -= OnPlayerPresenceUpdate;
			m_ServerConnection.PlayerReplacedEvent -= OnPlayerReplaced;
			m_ServerConnection.GameAbortedEvent -= m_Logic.GameAborted;
		}

		/// <summary>
		/// Rebuilds the seats from the players of the game: the connected player's seat is local, a
		/// bot or a player listed in aRobotIds is a robot, everyone else is distant.
		/// </summary>
		public void RefreshPlayerSeat(List<Player> aPlayers, List<int> aRobotIds)
		{
			int connectedId = m_Persistence.ConnectedPlayer != null ? m_Persistence.ConnectedPlayer.id : -1;
			List<IPlayerSeat> seats = new List<IPlayerSeat>(aPlayers.Count);
			foreach (Player player in aPlayers)
			{
				if (player.is_bot || aRobotIds.Contains(player.id))
				{
					seats.Add(new RobotPlayerSeat(player.id, player.name));
				}
				else if (player.id == connectedId)
				{
					seats.Add(new LocalPlayerSeat(player.id, player.name));
				}
				else
				{
					seats.Add(new DistantPlayerSeat(player.id, player.name));
				}
			}
			m_Logic.PlayersSeats = seats;
			if (m_Logic.GameState != null)
			{
				m_Logic.GameState.PlayerSeats = new List<IPlayerSeat>(seats);
			}
		}

		/// <summary>
		/// The game's first turn is the step's first player's: the report may already name the
		/// players after cards that still wait in this client's event queue.
		/// </summary>
		public void StartFirstGameTurn(StatusReport aStatusReport)
		{
			m_Logic.GameState.NextPlayers = new List<int>(com.garrarel.coltexpress.Game.Instance.Logic.PlayersPlayingOrder);
			m_Logic.UpdateNextPlayer();
		}

		/// <summary>
		/// Leaving a game being played forfeits it: the server gives the seat to a robot.
		/// </summary>
		public void LeaveGame()
		{
			if (m_Persistence.CurrentGameDetails != null)
			{
				m_ServerConnection.GameForfeitRequest(m_Persistence.CurrentGameDetails.game_id);
			}
			Dispose();
		}

		private void OnClientData(ClientDataRequest aRequest)
		{
			if (m_Persistence.CurrentGameDetails == null || aRequest.game_id != m_Persistence.CurrentGameDetails.game_id)
			{
				return;
			}
			using (MemoryStream stream = new MemoryStream(aRequest.data))
			{
				m_Logic.MessageReceived((U)new PlayRealSerializer().Deserialize(stream, null, typeof(U)));
			}
		}

		/// <summary>
		/// A seat taken over by a robot is played as a robot seat; a player who comes back has his
		/// distant seat again. The screens showing the seat are told.
		/// </summary>
		private void OnPlayerReplaced(PlayerReplacedRequest aRequest)
		{
			int index = m_Logic.PlayersSeats.FindIndex(seat => seat.LocalId == aRequest.player_id);
			if (m_Persistence.CurrentGameDetails == null || aRequest.game_id != m_Persistence.CurrentGameDetails.game_id || index < 0)
			{
				return;
			}
			IPlayerSeat replaced = m_Logic.PlayersSeats[index];
			if (aRequest.become_robot)
			{
				m_Logic.PlayersSeats[index] = new RobotPlayerSeat(replaced.LocalId, replaced.Name);
			}
			else if (replaced.LocalId == m_Persistence.ConnectedPlayer.id)
			{
				m_Logic.PlayersSeats[index] = new LocalPlayerSeat(replaced.LocalId, replaced.Name);
			}
			else
			{
				m_Logic.PlayersSeats[index] = new DistantPlayerSeat(replaced.LocalId, replaced.Name);
			}
			BelmeZa.MonoSingleton<CDCore>.Instance.BroadcastReport(CDDispatchId.PLAYER_REPLACED, aRequest);
		}

		private void OnPlayerPresenceUpdate(PlayerPresenceUpdateRequest aRequest)
		{
			m_Logic.PlayerPresenceUpdated();
		}
	}
}
