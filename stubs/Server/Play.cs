using System;
using System.Collections.Generic;
using System.Threading;
using com.zenmerix.@async;

namespace Server
{
	/// <summary>
	/// A started game to its end: a seat that lets its turn pass the game's turn_timeout, or whose
	/// player is gone, is timed out and played by a robot from then on (the other seat's client
	/// told plays its turns, and is asked again only when a robot's turn passes the turn_timeout);
	/// a player may forfeit or come back; a game with no one left is aborted; the game over keeps
	/// the ordered scores.
	/// </summary>
	public partial class GameServer
	{
		private Timer m_TurnTimer;

		private void WatchTurns()
		{
			if (m_TurnTimer == null)
			{
				m_TurnTimer = new Timer(_ => CheckTurns(), null, 1000, 1000);
			}
		}

		private void CheckTurns()
		{
			lock (m_Online)
			{
				foreach (OnlineGame lGame in m_Games.Values)
				{
					if (lGame.Status != GameStatus.Playing || lGame.Configuration.turn_timeout <= 0 || lGame.NextPlayerIds.Count == 0)
					{
						continue;
					}
					int lSeat = lGame.NextPlayerIds[0];
					// A robot's player plays its turns unasked: an ask on a robot's turn that it has
					// already committed would reach it late, with the order before that turn.
					bool lGone = !lGame.Robots.Contains(lSeat) && SeatConnection(lGame, lSeat) == null;
					if (!lGame.TurnAsked && (lGone || (DateTime.UtcNow - lGame.ActionRequiredAt).TotalSeconds >= lGame.Configuration.turn_timeout))
					{
						lGame.TurnAsked = true;
						TimeOut(lGame, lSeat, PlayerTimeoutRequest.PlayerStatus.TimedOut);
					}
				}
			}
		}

		/// <summary>
		/// The seat becomes a robot; the first other player still there in turn order plays for it,
		/// and the game is aborted when no one is left.
		/// </summary>
		private void TimeOut(OnlineGame aGame, int aSeat, PlayerTimeoutRequest.PlayerStatus aStatus)
		{
			aGame.ActionRequiredAt = DateTime.UtcNow;
			if (aGame.Robots.Add(aSeat))
			{
				Console.WriteLine("Server: seat " + aSeat + " of game " + aGame.Id + " " + aStatus + ", a robot plays for it");
				PlayerReplacedRequest lReplaced = new PlayerReplacedRequest();
				lReplaced.game_id = aGame.Id;
				lReplaced.player_id = aSeat;
				lReplaced.become_robot = true;
				SendToSeats(aGame, lReplaced);
				SendPresence(aGame);
			}
			Connection lPlayer = RobotPlayer(aGame);
			if (lPlayer == null)
			{
				Abort(aGame);
				return;
			}
			PlayerTimeoutRequest lTimeout = new PlayerTimeoutRequest();
			lTimeout.game_id = aGame.Id;
			lTimeout.offender_id = aSeat;
			lTimeout.next_player_ids = new List<int>(aGame.NextPlayerIds);
			lTimeout.status = aStatus;
			lPlayer.Send(lTimeout);
		}

		/// <summary>
		/// The first player still there in turn order, then in seat order.
		/// </summary>
		private Connection RobotPlayer(OnlineGame aGame)
		{
			List<int> lOrder = new List<int>(aGame.NextPlayerIds);
			lOrder.AddRange(aGame.Seats.Keys);
			foreach (int lSeat in lOrder)
			{
				Connection lConnection = aGame.Robots.Contains(lSeat) ? null : SeatConnection(aGame, lSeat);
				if (lConnection != null)
				{
					return lConnection;
				}
			}
			return null;
		}

		private void SendPresence(OnlineGame aGame)
		{
			PlayerPresenceUpdateRequest lPresence = new PlayerPresenceUpdateRequest();
			lPresence.game_id = aGame.Id;
			foreach (int lSeat in aGame.Seats.Keys)
			{
				if (!aGame.Robots.Contains(lSeat) && SeatConnection(aGame, lSeat) != null)
				{
					lPresence.in_game.Add(lSeat);
				}
			}
			SendToSeats(aGame, lPresence);
		}

		private void Abort(OnlineGame aGame)
		{
			Console.WriteLine("Server: game " + aGame.Id + " aborted");
			aGame.Status = GameStatus.Aborted;
			GameAbortedRequest lAborted = new GameAbortedRequest();
			lAborted.game_id = aGame.Id;
			SendToSeats(aGame, lAborted);
		}

		private bool PlayingSeat(Connection aConnection, long aGameId, out OnlineGame aGame, out int aSeat)
		{
			aGame = null;
			aSeat = 0;
			return aConnection.Account != null && m_Games.TryGetValue(aGameId, out aGame) && (aSeat = aGame.SeatOf(aConnection.Account)) != 0;
		}

		/// <summary>
		/// The first sender's result stands: the game is over with the players in score order.
		/// </summary>
		private void GameOver(Connection aConnection, GameOverRequest aRequest)
		{
			lock (m_Online)
			{
				OnlineGame lGame;
				int lSeat;
				if (!PlayingSeat(aConnection, aRequest.game_id, out lGame, out lSeat) || lGame.Status != GameStatus.Playing)
				{
					return;
				}
				lGame.Status = GameStatus.Over;
				lGame.State = aRequest.data;
				lGame.NextPlayerIds = new List<int>();
				List<string> lResults = new List<string>();
				for (int i = 0; i < aRequest.ordered_player_ids.Count; i++)
				{
					Accounts.Account lAccount;
					lGame.Seats.TryGetValue(aRequest.ordered_player_ids[i], out lAccount);
					lResults.Add((lAccount != null ? lAccount.Login : "seat " + aRequest.ordered_player_ids[i]) + " " + aRequest.scores[i]);
				}
				Console.WriteLine("Server: game " + lGame.Id + " over" + (aRequest.rated ? " (rated)" : string.Empty) + ": " + string.Join(", ", lResults));
			}
		}

		private void Forfeit(Connection aConnection, GameForfeitRequest aRequest)
		{
			lock (m_Online)
			{
				OnlineGame lGame;
				int lSeat;
				if (PlayingSeat(aConnection, aRequest.game_id, out lGame, out lSeat) && lGame.Status == GameStatus.Playing)
				{
					lGame.Forfeited.Add(lSeat);
					TimeOut(lGame, lSeat, PlayerTimeoutRequest.PlayerStatus.Left);
				}
			}
		}

		/// <summary>
		/// A player who confirmed the abort leaves the game; the last one removes it.
		/// </summary>
		private void ConfirmAbort(Connection aConnection, GameAbortedConfirmationRequest aRequest)
		{
			lock (m_Online)
			{
				OnlineGame lGame;
				int lSeat;
				if (PlayingSeat(aConnection, aRequest.game_id, out lGame, out lSeat) && lGame.Status == GameStatus.Aborted)
				{
					lGame.Seats.Remove(lSeat);
					if (lGame.Seats.Count == 0)
					{
						m_Games.Remove(lGame.Id);
					}
				}
			}
		}

		/// <summary>
		/// A timed-out player who comes back plays his seat again: he gets the last committed state,
		/// and the others are told.
		/// </summary>
		private void Resume(Connection aConnection, ResumeSyncGameRequest aRequest)
		{
			lock (m_Online)
			{
				OnlineGame lGame;
				int lSeat;
				if (!PlayingSeat(aConnection, aRequest.game_id, out lGame, out lSeat) || lGame.Status != GameStatus.Playing || lGame.Forfeited.Contains(lSeat))
				{
					return;
				}
				if (lGame.Robots.Remove(lSeat))
				{
					PlayerReplacedRequest lReplaced = new PlayerReplacedRequest();
					lReplaced.game_id = lGame.Id;
					lReplaced.player_id = lSeat;
					SendToSeats(lGame, lReplaced);
					SendPresence(lGame);
				}
				if (lGame.State != null)
				{
					ClientDataRequest lData = new ClientDataRequest();
					lData.game_id = lGame.Id;
					lData.player_id = lSeat;
					lData.data = lGame.State;
					aConnection.Send(lData);
				}
				RequireAction(lGame);
			}
		}
	}
}
