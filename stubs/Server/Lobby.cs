using System;
using System.Collections.Generic;
using com.zenmerix;
using com.zenmerix.@async;

namespace Server
{
	/// <summary>
	/// The game server's lobby: who is in it, each account's buddies and ignores, the chat relayed
	/// to the lobby or to a game's seats with its history, and the answers to game invitations.
	/// Everything is kept under m_Online's lock.
	/// </summary>
	public partial class GameServer
	{
		/// <summary>
		/// More chat lines than this within ChatFloodSeconds and the sender is muted until they age.
		/// </summary>
		private const int ChatFloodLines = 5;
		private const double ChatFloodSeconds = 10;

		private readonly HashSet<int> m_InLobby = new HashSet<int>();
		private readonly Dictionary<int, List<int>> m_Buddies = new Dictionary<int, List<int>>();
		private readonly Dictionary<int, List<int>> m_Ignores = new Dictionary<int, List<int>>();

		/// <summary>
		/// The chat lines said, by game id (0 for the lobby).
		/// </summary>
		private readonly Dictionary<long, List<ChatHistoryEntry>> m_ChatHistory = new Dictionary<long, List<ChatHistoryEntry>>();
		private readonly Dictionary<int, Queue<DateTime>> m_ChatTimes = new Dictionary<int, Queue<DateTime>>();

		private void EnterLobby(Connection aConnection)
		{
			lock (m_Online)
			{
				if (aConnection.Account == null)
				{
					return;
				}
				m_InLobby.Add(aConnection.Account.Id);
				aConnection.Send(new LobbyEnteredRequest());
				SendLobbyPlayers();
			}
		}

		private void ExitLobby(Connection aConnection)
		{
			lock (m_Online)
			{
				if (aConnection.Account != null && m_InLobby.Remove(aConnection.Account.Id))
				{
					SendLobbyPlayers();
				}
			}
		}

		/// <summary>
		/// An account of the lobby gone offline, or back online, is told to the lobby; with its
		/// session ended it leaves the lobby.
		/// </summary>
		private void PresenceChanged(int aAccountId, bool aEndSession)
		{
			if (m_InLobby.Contains(aAccountId))
			{
				if (aEndSession)
				{
					m_InLobby.Remove(aAccountId);
				}
				SendLobbyPlayers();
			}
		}

		/// <summary>
		/// Tells everyone in the lobby who is in it, online.
		/// </summary>
		private void SendLobbyPlayers()
		{
			LobbyPlayerListRequest lList = new LobbyPlayerListRequest();
			foreach (Connection lConnection in InLobby())
			{
				lList.players.Add(SmallPlayerOf(lConnection.Account));
			}
			foreach (Connection lConnection in InLobby())
			{
				lConnection.Send(lList);
			}
		}

		private List<Connection> InLobby()
		{
			List<Connection> lConnections = new List<Connection>();
			foreach (int lId in m_InLobby)
			{
				Connection lConnection;
				if (m_Online.TryGetValue(lId, out lConnection))
				{
					lConnections.Add(lConnection);
				}
			}
			return lConnections;
		}

		private void AskPlayerInfo(Connection aConnection, AskPlayerInfoRequest aRequest)
		{
			Accounts.Account lAccount = m_Accounts.All().Find(aOther => aOther.Id == aRequest.w_w_w_id);
			if (lAccount != null)
			{
				LobbyPlayerInfoRequest lInfo = new LobbyPlayerInfoRequest();
				lInfo.player = PlayerOf(lAccount);
				aConnection.Send(lInfo);
			}
		}

		private void SendBuddies(Connection aConnection)
		{
			AsyncBuddyListContentRequest lContent = new AsyncBuddyListContentRequest();
			lContent.buddies = new AsyncBuddyList();
			lock (m_Online)
			{
				if (aConnection.Account == null)
				{
					return;
				}
				lContent.buddies.player = SmallPlayersOf(ListOf(m_Buddies, aConnection.Account.Id));
			}
			aConnection.Send(lContent);
		}

		private void SendIgnores(Connection aConnection)
		{
			AsyncIgnoreListContentRequest lContent = new AsyncIgnoreListContentRequest();
			lContent.ignores = new AsyncIgnoreList();
			lock (m_Online)
			{
				if (aConnection.Account == null)
				{
					return;
				}
				lContent.ignores.player = SmallPlayersOf(ListOf(m_Ignores, aConnection.Account.Id));
			}
			aConnection.Send(lContent);
		}

		private void ManageBuddy(Connection aConnection, AsyncBuddyManagementRequest aRequest)
		{
			Accounts.Account lOther = Change(aConnection, m_Buddies, aRequest.player_id, aRequest.operation == AsyncBuddyManagementRequest.Operation.Add);
			if (lOther == null)
			{
				return;
			}
			if (aRequest.operation == AsyncBuddyManagementRequest.Operation.Add)
			{
				AsyncBuddyAddedRequest lAdded = new AsyncBuddyAddedRequest();
				lAdded.added_buddy = SmallPlayerOf(lOther);
				aConnection.Send(lAdded);
			}
			else
			{
				AsyncBuddyRemovedRequest lRemoved = new AsyncBuddyRemovedRequest();
				lRemoved.removed_buddy = new AsyncBuddy();
				lRemoved.removed_buddy.player_id = lOther.Id;
				aConnection.Send(lRemoved);
			}
		}

		private void ManageIgnore(Connection aConnection, AsyncIgnoreManagementRequest aRequest)
		{
			Accounts.Account lOther = Change(aConnection, m_Ignores, aRequest.player_id, aRequest.operation == AsyncIgnoreManagementRequest.Operation.Add);
			if (lOther == null)
			{
				return;
			}
			if (aRequest.operation == AsyncIgnoreManagementRequest.Operation.Add)
			{
				AsyncIgnoreAddedRequest lAdded = new AsyncIgnoreAddedRequest();
				lAdded.added_ignore = SmallPlayerOf(lOther);
				aConnection.Send(lAdded);
			}
			else
			{
				AsyncIgnoreRemovedRequest lRemoved = new AsyncIgnoreRemovedRequest();
				lRemoved.removed_ignore = new AsyncIgnore();
				lRemoved.removed_ignore.player_id = lOther.Id;
				aConnection.Send(lRemoved);
			}
		}

		/// <summary>
		/// Adds the other account to the signed-in account's list, or takes it off; null (and no
		/// change) when there is no such other account, or it is the account itself.
		/// </summary>
		private Accounts.Account Change(Connection aConnection, Dictionary<int, List<int>> aLists, int aOtherId, bool aAdd)
		{
			Accounts.Account lOther = m_Accounts.All().Find(aAccount => aAccount.Id == aOtherId);
			lock (m_Online)
			{
				if (aConnection.Account == null || lOther == null || lOther.Id == aConnection.Account.Id)
				{
					return null;
				}
				List<int> lList = ListOf(aLists, aConnection.Account.Id);
				lList.Remove(aOtherId);
				if (aAdd)
				{
					lList.Add(aOtherId);
				}
			}
			return lOther;
		}

		/// <summary>
		/// Relays the line to the lobby, or to the game's seats, but not to those who ignore the
		/// sender, and keeps it in the history; a sender who floods is muted instead, and told.
		/// </summary>
		private void Chat(Connection aConnection, MulticastChatRequest aRequest)
		{
			lock (m_Online)
			{
				Accounts.Account lSender = aConnection.Account;
				if (lSender == null)
				{
					return;
				}
				if (Flooding(lSender.Id))
				{
					ClientChatBlockedRequest lBlocked = new ClientChatBlockedRequest();
					lBlocked.sender = PlayerOf(lSender);
					aConnection.Send(lBlocked);
					return;
				}
				long lGameId = aRequest.game_id ?? 0;
				ChatHistoryEntry lEntry = new ChatHistoryEntry();
				lEntry.player_id = lSender.Id;
				lEntry.@from = lSender.Login;
				lEntry.text = aRequest.text;
				lEntry.timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
				ListOf(m_ChatHistory, lGameId).Add(lEntry);
				ClientChatRequest lChat = new ClientChatRequest();
				lChat.game_id = lGameId;
				lChat.sender = PlayerOf(lSender);
				lChat.text = aRequest.text;
				foreach (Connection lConnection in aRequest.game_id == null ? InLobby() : Seated(lGameId))
				{
					if (!ListOf(m_Ignores, lConnection.Account.Id).Contains(lSender.Id))
					{
						lConnection.Send(lChat);
					}
				}
			}
		}

		private bool Flooding(int aSenderId)
		{
			Queue<DateTime> lTimes;
			if (!m_ChatTimes.TryGetValue(aSenderId, out lTimes))
			{
				lTimes = m_ChatTimes[aSenderId] = new Queue<DateTime>();
			}
			DateTime lNow = DateTime.UtcNow;
			while (lTimes.Count > 0 && (lNow - lTimes.Peek()).TotalSeconds > ChatFloodSeconds)
			{
				lTimes.Dequeue();
			}
			if (lTimes.Count >= ChatFloodLines)
			{
				return true;
			}
			lTimes.Enqueue(lNow);
			return false;
		}

		/// <summary>
		/// The lobby's or the game's history, without the lines of those the asker ignores.
		/// </summary>
		private void SendChatHistory(Connection aConnection, GetChatHistoryRequest aRequest)
		{
			ClientChatHistoryRequest lHistory = new ClientChatHistoryRequest();
			lock (m_Online)
			{
				if (aConnection.Account == null)
				{
					return;
				}
				List<int> lIgnored = ListOf(m_Ignores, aConnection.Account.Id);
				lHistory.entry = ListOf(m_ChatHistory, aRequest.game_id ?? 0).FindAll(aEntry => !lIgnored.Contains(aEntry.player_id));
			}
			aConnection.Send(lHistory);
		}

		/// <summary>
		/// An invited player's answer: accepting seats him at the game; the game's other players are
		/// told either way.
		/// </summary>
		private void AnswerInvitation(Connection aConnection, AnswerInvitationRequest aRequest)
		{
			lock (m_Online)
			{
				if (aConnection.Account == null)
				{
					return;
				}
				if (aRequest.accept)
				{
					Seat(aRequest.game_id, aConnection.Account);
				}
				InvitationAnsweredRequest lAnswered = new InvitationAnsweredRequest();
				lAnswered.game_id = aRequest.game_id;
				lAnswered.invitee = PlayerOf(aConnection.Account);
				lAnswered.accept = aRequest.accept;
				foreach (Connection lConnection in Seated(aRequest.game_id))
				{
					if (lConnection != aConnection)
					{
						lConnection.Send(lAnswered);
					}
				}
			}
		}

		/// <summary>
		/// Seats the account in the lowest free seat of the game while it waits for players, once,
		/// and tells the game's seats.
		/// </summary>
		private void Seat(long aGameId, Accounts.Account aAccount)
		{
			OnlineGame lGame;
			if (m_Games.TryGetValue(aGameId, out lGame) && lGame.Status == GameStatus.WaitingForPlayers && !lGame.IsFull && lGame.SeatOf(aAccount) == 0)
			{
				AnnounceSeat(lGame, lGame.TakeFreeSeat(aAccount), aAccount);
			}
		}

		/// <summary>
		/// The connections of the game's seated players who are online.
		/// </summary>
		private List<Connection> Seated(long aGameId)
		{
			List<Connection> lConnections = new List<Connection>();
			OnlineGame lGame;
			if (m_Games.TryGetValue(aGameId, out lGame))
			{
				foreach (Accounts.Account lAccount in lGame.Seats.Values)
				{
					Connection lConnection;
					if (m_Online.TryGetValue(lAccount.Id, out lConnection))
					{
						lConnections.Add(lConnection);
					}
				}
			}
			return lConnections;
		}

		private static List<TValue> ListOf<TKey, TValue>(Dictionary<TKey, List<TValue>> aLists, TKey aKey)
		{
			List<TValue> lList;
			if (!aLists.TryGetValue(aKey, out lList))
			{
				lList = aLists[aKey] = new List<TValue>();
			}
			return lList;
		}

		private List<SmallPlayer> SmallPlayersOf(List<int> aIds)
		{
			List<Accounts.Account> lAccounts = m_Accounts.All();
			return aIds.ConvertAll(aId => SmallPlayerOf(lAccounts.Find(aAccount => aAccount.Id == aId)));
		}

		private static SmallPlayer SmallPlayerOf(Accounts.Account aAccount)
		{
			SmallPlayer lPlayer = new SmallPlayer();
			lPlayer.id = aAccount.Id;
			lPlayer.w_w_w_id = aAccount.Id;
			lPlayer.name = aAccount.Login;
			return lPlayer;
		}

		private static Player PlayerOf(Accounts.Account aAccount)
		{
			Player lPlayer = new Player();
			lPlayer.id = aAccount.Id;
			lPlayer.w_w_w_id = aAccount.Id;
			lPlayer.name = aAccount.Login;
			lPlayer.avatar = new Avatar();
			return lPlayer;
		}
	}
}
