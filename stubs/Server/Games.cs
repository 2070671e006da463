using System;
using System.Collections.Generic;
using com.zenmerix;
using com.zenmerix.@async;

namespace Server
{
	/// <summary>
	/// The lobby's games: a game has seats (1 to its max_players), is open or has a password, is
	/// listed to every player online while it waits for players, and starts when its seats are
	/// full. Once started, the seats' multicast data is relayed and each commit tells the next
	/// player that an action is required.
	/// </summary>
	public partial class GameServer
	{
		private class OnlineGame
		{
			public long Id;
			public GameConfiguration Configuration;
			public string Password;
			public GameStatus Status = GameStatus.WaitingForPlayers;
			public readonly SortedDictionary<int, Accounts.Account> Seats = new SortedDictionary<int, Accounts.Account>();
			public List<int> NextPlayerIds = new List<int>();
			public byte[] State;
			public DateTime ActionRequiredAt;
			public bool TurnAsked;
			public readonly HashSet<int> Robots = new HashSet<int>();
			public readonly HashSet<int> Forfeited = new HashSet<int>();

			public bool IsFull
			{
				get { return Seats.Count >= Configuration.max_players; }
			}

			/// <summary>
			/// Seats the account in the lowest free seat; that seat.
			/// </summary>
			public int TakeFreeSeat(Accounts.Account aAccount)
			{
				int lSeat = 1;
				while (Seats.ContainsKey(lSeat))
				{
					lSeat++;
				}
				Seats[lSeat] = aAccount;
				return lSeat;
			}

			public int SeatOf(Accounts.Account aAccount)
			{
				foreach (KeyValuePair<int, Accounts.Account> lSeat in Seats)
				{
					if (lSeat.Value == aAccount)
					{
						return lSeat.Key;
					}
				}
				return 0;
			}
		}

		private readonly Dictionary<long, OnlineGame> m_Games = new Dictionary<long, OnlineGame>();
		private long m_LastGameId;

		/// <summary>
		/// Opens a game with the creator in seat 1; a player waits in one game at a time.
		/// </summary>
		private void CreateGame(Connection aConnection, LobbyCreateGameRequest aRequest)
		{
			lock (m_Online)
			{
				Accounts.Account lAccount = aConnection.Account;
				if (lAccount == null || aRequest.configuration == null)
				{
					return;
				}
				LeaveWaitingGames(lAccount);
				OnlineGame lGame = new OnlineGame();
				lGame.Id = ++m_LastGameId;
				lGame.Configuration = aRequest.configuration;
				lGame.Configuration.max_players = Math.Max(1, lGame.Configuration.max_players);
				lGame.Password = string.IsNullOrEmpty(aRequest.password) ? null : aRequest.password;
				if (lGame.Password != null)
				{
					lGame.Configuration.@private = true;
				}
				lGame.Seats[1] = lAccount;
				m_Games[lGame.Id] = lGame;
				Console.WriteLine("Server: " + lAccount.Login + " created game " + lGame.Id + " (" + lGame.Configuration.max_players + " seats" + (lGame.Password != null ? ", password" : string.Empty) + ")");

				LobbyGameCreatedRequest lCreated = new LobbyGameCreatedRequest();
				lCreated.game = Details(lGame);
				aConnection.Send(lCreated);
				StartIfFull(lGame);
				SendGameList();
			}
		}

		/// <summary>
		/// Seats the player in the lowest free seat, or tells him why not; the players of the game
		/// are told who joined.
		/// </summary>
		private void JoinGame(Connection aConnection, LobbyJoinGameRequest aRequest)
		{
			lock (m_Online)
			{
				Accounts.Account lAccount = aConnection.Account;
				if (lAccount == null)
				{
					return;
				}
				OnlineGame lGame;
				LobbyJoinDeniedRequest.JoinError? lDenied = null;
				if (!m_Games.TryGetValue(aRequest.game_id, out lGame))
				{
					lDenied = LobbyJoinDeniedRequest.JoinError.GameNotFound;
				}
				else if (lGame.SeatOf(lAccount) == 0)
				{
					if (lGame.Status != GameStatus.WaitingForPlayers)
					{
						lDenied = LobbyJoinDeniedRequest.JoinError.GameStarted;
					}
					else if (lGame.IsFull)
					{
						lDenied = LobbyJoinDeniedRequest.JoinError.GameFull;
					}
					else if (lGame.Password != null && lGame.Password != aRequest.password)
					{
						lDenied = LobbyJoinDeniedRequest.JoinError.WrongPassword;
					}
				}
				if (lDenied.HasValue)
				{
					LobbyJoinDeniedRequest lDenial = new LobbyJoinDeniedRequest();
					lDenial.game_id = aRequest.game_id;
					lDenial.cause = lDenied.Value;
					aConnection.Send(lDenial);
					Console.WriteLine("Server: " + lAccount.Login + " denied game " + aRequest.game_id + ": " + lDenied.Value);
					return;
				}
				int lSeat = lGame.SeatOf(lAccount);
				if (lSeat == 0)
				{
					LeaveWaitingGames(lAccount);
					lSeat = lGame.TakeFreeSeat(lAccount);
					Console.WriteLine("Server: " + lAccount.Login + " joined game " + lGame.Id + " in seat " + lSeat);
				}
				AnnounceSeat(lGame, lSeat, lAccount);
				StartIfFull(lGame);
				SendGameList();
			}
		}

		/// <summary>
		/// Tells the game's seats who sits in aSeat.
		/// </summary>
		private void AnnounceSeat(OnlineGame aGame, int aSeat, Accounts.Account aAccount)
		{
			LobbyNewPlayerRequest lNewPlayer = new LobbyNewPlayerRequest();
			lNewPlayer.game = Details(aGame);
			lNewPlayer.player = SeatPlayer(aSeat, aAccount);
			SendToSeats(aGame, lNewPlayer);
		}

		/// <summary>
		/// A player leaving a game that waits for players frees his seat; an empty game is closed.
		/// A started game is not left this way.
		/// </summary>
		private void LeaveGame(Connection aConnection, long aGameId)
		{
			lock (m_Online)
			{
				OnlineGame lGame;
				if (aConnection.Account != null && m_Games.TryGetValue(aGameId, out lGame) && lGame.Status == GameStatus.WaitingForPlayers && LeaveSeat(lGame, aConnection.Account))
				{
					SendGameList();
				}
			}
		}

		/// <summary>
		/// Takes the account out of every game that waits for players (under m_Online's lock); true
		/// when it was seated in one.
		/// </summary>
		private bool LeaveWaitingGames(Accounts.Account aAccount)
		{
			bool lLeft = false;
			foreach (OnlineGame lGame in new List<OnlineGame>(m_Games.Values))
			{
				if (lGame.Status == GameStatus.WaitingForPlayers && LeaveSeat(lGame, aAccount))
				{
					lLeft = true;
				}
			}
			return lLeft;
		}

		private bool LeaveSeat(OnlineGame aGame, Accounts.Account aAccount)
		{
			int lSeat = aGame.SeatOf(aAccount);
			if (lSeat == 0)
			{
				return false;
			}
			aGame.Seats.Remove(lSeat);
			Console.WriteLine("Server: " + aAccount.Login + " left game " + aGame.Id + ", seat " + lSeat + " free");
			if (aGame.Seats.Count == 0)
			{
				m_Games.Remove(aGame.Id);
				return true;
			}
			LobbyPlayerLeftGameRequest lLeft = new LobbyPlayerLeftGameRequest();
			lLeft.game = Details(aGame);
			lLeft.leaving_player = SeatPlayer(lSeat, aAccount);
			SendToSeats(aGame, lLeft);
			return true;
		}

		/// <summary>
		/// A full game starts: every player is told the game was created, and the first of the
		/// players in seat order that an action is required.
		/// </summary>
		private void StartIfFull(OnlineGame aGame)
		{
			if (aGame.Status != GameStatus.WaitingForPlayers || !aGame.IsFull)
			{
				return;
			}
			aGame.Status = GameStatus.Playing;
			aGame.NextPlayerIds = new List<int>(aGame.Seats.Keys);
			Console.WriteLine("Server: game " + aGame.Id + " started");
			GameCreatedRequest lCreated = new GameCreatedRequest();
			lCreated.details = Details(aGame);
			SendToSeats(aGame, lCreated);
			RequireAction(aGame);
			WatchTurns();
		}

		/// <summary>
		/// Without a game id, the player's games and the games open in the lobby; with one, that
		/// game's report.
		/// </summary>
		private void WhatsNew(Connection aConnection, WhatsNewPussycatRequest aRequest)
		{
			lock (m_Online)
			{
				Accounts.Account lAccount = aConnection.Account;
				if (lAccount == null)
				{
					return;
				}
				GameStatusReportRequest lReports = new GameStatusReportRequest();
				lReports.game_id = aRequest.game_id;
				foreach (OnlineGame lGame in m_Games.Values)
				{
					if (aRequest.game_id.HasValue ? lGame.Id == aRequest.game_id.Value : lGame.SeatOf(lAccount) != 0)
					{
						lReports.reports.Add(Report(lGame));
					}
				}
				aConnection.Send(lReports);
				if (!aRequest.game_id.HasValue)
				{
					aConnection.Send(GameList());
				}
			}
		}

		/// <summary>
		/// Relays a seat's data to the listed seats of its game.
		/// </summary>
		private void Multicast(Connection aConnection, MulticastDataRequest aRequest)
		{
			lock (m_Online)
			{
				OnlineGame lGame;
				int lSender;
				if (aConnection.Account == null || !m_Games.TryGetValue(aRequest.game_id, out lGame) || (lSender = lGame.SeatOf(aConnection.Account)) == 0)
				{
					return;
				}
				ClientDataRequest lData = new ClientDataRequest();
				lData.game_id = lGame.Id;
				lData.player_id = lSender;
				lData.data = aRequest.data;
				foreach (int lSeat in aRequest.player_ids)
				{
					Connection lTarget = SeatConnection(lGame, lSeat);
					if (lTarget != null)
					{
						lTarget.Send(lData);
					}
				}
			}
		}

		/// <summary>
		/// Keeps the committed state and the order of the next players, and tells the next one.
		/// </summary>
		private void Commit(Connection aConnection, CommitActionRequest aRequest)
		{
			lock (m_Online)
			{
				OnlineGame lGame;
				if (aConnection.Account == null || !m_Games.TryGetValue(aRequest.game_id, out lGame) || lGame.SeatOf(aConnection.Account) == 0 || aRequest.next_player_ids.Count == 0)
				{
					return;
				}
				lGame.State = aRequest.data;
				lGame.NextPlayerIds = new List<int>(aRequest.next_player_ids);
				RequireAction(lGame);
			}
		}

		private void RequireAction(OnlineGame aGame)
		{
			aGame.ActionRequiredAt = DateTime.UtcNow;
			aGame.TurnAsked = false;
			Connection lNext = aGame.NextPlayerIds.Count > 0 ? SeatConnection(aGame, aGame.NextPlayerIds[0]) : null;
			if (lNext == null)
			{
				return;
			}
			ActionRequiredRequest lRequired = new ActionRequiredRequest();
			lRequired.game_id = aGame.Id;
			lRequired.next_player_ids = new List<int>(aGame.NextPlayerIds);
			lNext.Send(lRequired);
		}

		/// <summary>
		/// Lists the games waiting for players to every player online.
		/// </summary>
		private void SendGameList()
		{
			LobbyGameListRequest lList = GameList();
			foreach (Connection lConnection in m_Online.Values)
			{
				lConnection.Send(lList);
			}
		}

		private LobbyGameListRequest GameList()
		{
			LobbyGameListRequest lList = new LobbyGameListRequest();
			lList.list = new GameList();
			foreach (OnlineGame lGame in m_Games.Values)
			{
				if (lGame.Status == GameStatus.WaitingForPlayers)
				{
					lList.list.games.Add(Details(lGame));
				}
			}
			return lList;
		}

		private void SendToSeats(OnlineGame aGame, object aRequest)
		{
			foreach (int lSeat in aGame.Seats.Keys)
			{
				Connection lConnection = SeatConnection(aGame, lSeat);
				if (lConnection != null)
				{
					lConnection.Send(aRequest);
				}
			}
		}

		private Connection SeatConnection(OnlineGame aGame, int aSeat)
		{
			Accounts.Account lAccount;
			Connection lConnection;
			return aGame.Seats.TryGetValue(aSeat, out lAccount) && m_Online.TryGetValue(lAccount.Id, out lConnection) ? lConnection : null;
		}

		private static Player SeatPlayer(int aSeat, Accounts.Account aAccount)
		{
			Player lPlayer = new Player();
			lPlayer.id = aSeat;
			lPlayer.w_w_w_id = aAccount.Id;
			lPlayer.name = aAccount.Login;
			return lPlayer;
		}

		private static List<Player> SeatPlayers(OnlineGame aGame)
		{
			List<Player> lPlayers = new List<Player>();
			foreach (KeyValuePair<int, Accounts.Account> lSeat in aGame.Seats)
			{
				lPlayers.Add(SeatPlayer(lSeat.Key, lSeat.Value));
			}
			return lPlayers;
		}

		private static GameDetails Details(OnlineGame aGame)
		{
			GameDetails lDetails = new GameDetails();
			lDetails.game_id = aGame.Id;
			lDetails.configuration = aGame.Configuration;
			lDetails.players = SeatPlayers(aGame);
			return lDetails;
		}

		private static StatusReport Report(OnlineGame aGame)
		{
			StatusReport lReport = new StatusReport();
			lReport.game_id = aGame.Id;
			lReport.configuration = aGame.Configuration;
			lReport.players = SeatPlayers(aGame);
			lReport.status = aGame.Status;
			lReport.next_player_ids = new List<int>(aGame.NextPlayerIds);
			return lReport;
		}
	}
}
