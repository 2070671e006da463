/*
 * Keeps the client's lobby view of other players: the online list plus the buddy and ignore lists,
 * all filled from server events. Init subscribes the handlers and then asks the server to enter
 * the lobby and send both lists. Dispose leaves the lobby and unsubscribes the same handlers, so
 * the two must be paired. Handlers replace or patch the cached lists and queue
 * RefreshLobbyPlayerListEvent through the EventManager rather than raising it directly. Query
 * methods read the caches, and the add and remove methods log an analytics event and forward the
 * request to the server.
 */
using System;
using System.Collections.Generic;
using com.zenmerix.async;
using BelmeZa;
using com.zenmerix;
using UnityEngine;
using RentaBex.PlayReal.Plugin.Logic;
using RentaBex.PlayReal.Plugin.Network;


namespace com.garrarel.coltexpress
{

	[System.Serializable]
	public class LobbyPlayersLogic : LogicBase, System.IDisposable
	{
		/// <summary>
		/// Last buddy list received from the server. It is null until the first
		/// AsyncBuddyListContentEvent, and the added and removed handlers patch it in place.
		/// </summary>
		AsyncBuddyListContentRequest _asyncBuddyListContentRequest;
		AsyncIgnoreListContentRequest _asyncIgnoreListContentRequest;
		/// <summary>
		/// Replaced as a whole by each lobby player list event, and null until the first one
		/// arrives.
		/// </summary>
		List<SmallPlayer> _onlinePlayers;
		
		public event System.Action RefreshLobbyPlayerListEvent;
		public event System.Action< LobbyPlayerInfoRequest > LobbyPlayerInfoEvent;
		
		/// <summary>
		/// Mirrors the size of the last lobby list and stays 0 until one arrives.
		/// </summary>
		public int OnlinePlayerCount { get; private set; }
		
		
		public LobbyPlayersLogic(ServerConnection serverConnection, RentaBex.PlayReal.Plugin.Manager.Persistence.Persistence persistence ) : base(serverConnection, persistence)
		{
			
		}
		
		public void Init( )
		{
			// The handlers are hooked up before the three requests below are sent, so the replies
			// to those requests have somewhere to land.
			ServerConnection.LobbyPlayerListEvent += ServerConnection_LobbyPlayerListEvent;
			ServerConnection.AsyncBuddyListContentEvent += ServerConnection_AsyncBuddyListContentEvent;
			ServerConnection.AsyncIgnoreListContentEvent += ServerConnection_AsyncIgnoreListContentEvent;
			ServerConnection.AsyncIgnoreAddedEvent += ServerConnection_AsyncIgnoreAddedEvent;
			ServerConnection.AsyncIgnoreRemovedEvent += ServerConnection_AsyncIgnoreRemovedEvent;
			ServerConnection.AsyncBuddyAddedEvent += ServerConnection_AsyncBuddyAddedEvent;
			ServerConnection.AsyncBuddyRemovedEvent += ServerConnection_AsyncBuddyRemovedEvent;
			ServerConnection.LobbyPlayerInfoEvent += ServerConnection_LobbyPlayerInfoEvent;
			
			ServerConnection.EnterLobbyRequest( );
			ServerConnection.AsyncBuddyListRequest( );
			ServerConnection.AsyncIgnoreListRequest( );
		}
		
		/// <summary>
		/// Searches the online players first, then buddies, then ignores, and returns the first
		/// match or null. It dereferences all three caches, so it expects the lobby, buddy and
		/// ignore lists to have been received.
		/// </summary>
		public IPlayer GetBuddy( int DoWId )
		{
			IPlayer buddy = null;
			buddy = _onlinePlayers.Find( p => p.w_w_w_id == DoWId );
			if( buddy == null )
			{
				buddy = _asyncBuddyListContentRequest.buddies.player.Find( p => p.w_w_w_id == DoWId );
			}
			
			if( buddy == null )
			{
				buddy = _asyncIgnoreListContentRequest.ignores.player.Find( p => p.w_w_w_id == DoWId );
			}
			return buddy;
		}
		
		/// <summary>
		/// Linear scan by w_w_w_id. It returns false while no lobby list has arrived yet.
		/// </summary>
		public bool isPlayerOnline( int aId )
		{
			if(_onlinePlayers != null)
			{
				for (int i = 0; i < _onlinePlayers.Count; i++) 
				{
					if (_onlinePlayers [i].w_w_w_id == aId) 
					{
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// ConvertAll builds a new list, so callers can change the result without touching the
		/// cache. It returns an empty list before the first lobby list.
		/// </summary>
		public List<IPlayer> GetOnlinePlayers( )
		{
			if(_onlinePlayers != null)
			{
				return  _onlinePlayers.ConvertAll<IPlayer>(p => (IPlayer)p);
			}
			return new List<IPlayer>();
		}
		
		/// <summary>
		/// Returns an empty list until the ignore list has arrived.
		/// </summary>
		public List<IPlayer> GetIgnoredPlayers( )
		{
			if(_asyncIgnoreListContentRequest != null && _asyncIgnoreListContentRequest.ignores != null)
			{
				return  _asyncIgnoreListContentRequest.ignores.player.ConvertAll<IPlayer>(p => (IPlayer)p);
			}
			return new List<IPlayer>();
		}
		
		public List<IPlayer> GetFriendsPlayers( )
		{
			if(_asyncBuddyListContentRequest != null && _asyncBuddyListContentRequest.buddies != null)
			{
				return  _asyncBuddyListContentRequest.buddies.player.ConvertAll<IPlayer>(p => (IPlayer)p);
			}
			return new List<IPlayer>();
		}

		/// <summary>
		/// GetFriendsPlayers yields an empty list before the buddy list arrives, so the count is 0
		/// then.
		/// </summary>
		public int GetFriendsPlayersCount( )
		{
			List<IPlayer> friends = GetFriendsPlayers ();
			 
			if (friends == null) {
				return 0;
			}

			return friends.Count;
		}
		
		/// <summary>
		/// Buddy membership is tested first, so an id present in both lists reports Friend. Both
		/// lists must already have been received.
		/// </summary>
		public BuddyStatus GetBuddyStatus( int DoWId )
		{
			if(_asyncBuddyListContentRequest.buddies.player.Exists(p => p.w_w_w_id == DoWId))
			{
				return BuddyStatus.Friend;
			}
			if(_asyncIgnoreListContentRequest.ignores.player.Exists(p => p.w_w_w_id == DoWId))
			{
				return BuddyStatus.Ignored;
			}
			return BuddyStatus.None;
		}
		
		/// <summary>
		/// friend_count is read before the server request is sent, so it records the count before
		/// this change. For example, with 3 buddies, adding a fourth logs "3".
		/// </summary>
		public void AddToBuddyList( int DoWId )
		{
			Dictionary<string, string> map = new Dictionary<string, string>();
			{
				map["Action"] = "AddFriend";
				map["friend_count"] = GetFriendsPlayersCount().ToString();
			}
			MonoSingleton<AmplitudeManager>.Instance.LogEvent(AmplitudeEvent.FriendManagement,map);
			ServerConnection.AddBuddy( DoWId );
		}
		
		public void AddToIgnoreList( int DoWId )
		{
			Dictionary<string, string> map = new Dictionary<string, string>();
			{
				map["Action"] = "AddIgnore";
				map["friend_count"] = GetFriendsPlayersCount().ToString();
			}
			MonoSingleton<AmplitudeManager>.Instance.LogEvent(AmplitudeEvent.FriendManagement,map);
			ServerConnection.AddToIgnore( DoWId );
		}
		
		public void RemoveFromBuddyList( int DoWId )
		{
			Dictionary<string, string> map = new Dictionary<string, string>();
			{
				map["Action"] = "RemoveFriend";
				map["friend_count"] = GetFriendsPlayersCount().ToString();
			}
			MonoSingleton<AmplitudeManager>.Instance.LogEvent(AmplitudeEvent.FriendManagement,map);
			ServerConnection.RemoveBuddy( DoWId );
		}
		
		public void RemoveFromIgnoreList( int DoWId )
		{
			Dictionary<string, string> map = new Dictionary<string, string>();
			{
				map["Action"] = "RemoveIgnore";
				map["friend_count"] = GetFriendsPlayersCount().ToString();
			}
			MonoSingleton<AmplitudeManager>.Instance.LogEvent(AmplitudeEvent.FriendManagement,map);
			ServerConnection.RemoveFromIgnore( DoWId );
		}
		
		public void AskPlayerInfos( int DoWId )
		{
			ServerConnection.AskPlayerInfoRequest( DoWId );
		}

		/// <summary>
		/// The list is queued to listeners only when someone is subscribed. Queuing defers the
		/// callback to the EventManager instead of running it inside the network handler.
		/// </summary>
		void ServerConnection_LobbyPlayerListEvent(List<SmallPlayer> players)
		{
			_onlinePlayers = players;
			OnlinePlayerCount = _onlinePlayers.Count;
			if(RefreshLobbyPlayerListEvent != null)
			{
				RentaBex.Common.Plugin.Manager.Event.EventManager.Instance.QueueEvent(RefreshLobbyPlayerListEvent);
			}
		}
		
		/// <summary>
		/// The local add skips ids already cached, so a repeated notification cannot create a
		/// duplicate. The full list is then requested again, and its reply replaces the cache
		/// through ServerConnection_AsyncBuddyListContentEvent.
		/// </summary>
		void ServerConnection_AsyncBuddyAddedEvent(AsyncBuddyAddedRequest request)
		{
			if(_asyncBuddyListContentRequest.buddies.player.Find(x => (x.w_w_w_id == request.added_buddy.w_w_w_id)) == null)
			{
				_asyncBuddyListContentRequest.buddies.player.Add(request.added_buddy);
			}
			ServerConnection.AsyncBuddyListRequest( );
		}

		/// <summary>
		/// The removal notice matches on removed_buddy.player_id. FindIndex gives -1 when the id
		/// isn't cached, and then nothing is removed before the list is requested again.
		/// </summary>
		void ServerConnection_AsyncBuddyRemovedEvent(AsyncBuddyRemovedRequest request)
		{
			int id = _asyncBuddyListContentRequest.buddies.player.FindIndex(x => x.w_w_w_id == request.removed_buddy.player_id);
			if(id >= 0)
			{
				_asyncBuddyListContentRequest.buddies.player.RemoveAt(id);
			}
			ServerConnection.AsyncBuddyListRequest( );
		}
		
		/// <summary>
		/// The server's list becomes the cache as a whole, dropping any local patches made since
		/// the last reply.
		/// </summary>
		void ServerConnection_AsyncBuddyListContentEvent(AsyncBuddyListContentRequest asyncBuddyListContentRequest)
		{
			_asyncBuddyListContentRequest = asyncBuddyListContentRequest;
			if(RefreshLobbyPlayerListEvent != null)
			{
				RentaBex.Common.Plugin.Manager.Event.EventManager.Instance.QueueEvent(RefreshLobbyPlayerListEvent);
			}
		}

		/// <summary>
		/// Same pattern as buddy additions: a guarded local insert, then a fresh request for the
		/// full ignore list.
		/// </summary>
		void ServerConnection_AsyncIgnoreAddedEvent(AsyncIgnoreAddedRequest request)
		{
			if(_asyncIgnoreListContentRequest.ignores.player.Find(x => (x.w_w_w_id == request.added_ignore.w_w_w_id)) == null)
			{
				_asyncIgnoreListContentRequest.ignores.player.Add(request.added_ignore);
			}
			ServerConnection.AsyncIgnoreListRequest( );
		}
		
		/// <summary>
		/// FindIndex gives -1 for an id not in the cache, which leaves the list untouched. The full
		/// list is still requested.
		/// </summary>
		void ServerConnection_AsyncIgnoreRemovedEvent(AsyncIgnoreRemovedRequest request)
		{
			int id = _asyncIgnoreListContentRequest.ignores.player.FindIndex(x => x.w_w_w_id == request.removed_ignore.player_id);
			if(id >= 0)
			{
				_asyncIgnoreListContentRequest.ignores.player.RemoveAt(id);
			}
			ServerConnection.AsyncIgnoreListRequest( );
		}
		
		void ServerConnection_AsyncIgnoreListContentEvent(AsyncIgnoreListContentRequest asyncIgnoreListContentRequest)
		{
			_asyncIgnoreListContentRequest = asyncIgnoreListContentRequest;
			if(RefreshLobbyPlayerListEvent != null)
			{
				RentaBex.Common.Plugin.Manager.Event.EventManager.Instance.QueueEvent(RefreshLobbyPlayerListEvent);
			}
		}
		
		/// <summary>
		/// Passes the server's player info payload to subscribers through the event queue.
		/// </summary>
		void ServerConnection_LobbyPlayerInfoEvent(LobbyPlayerInfoRequest lobbyPlayerInfoRequest)
		{
			if(LobbyPlayerInfoEvent != null)
			{
				RentaBex.Common.Plugin.Manager.Event.EventManager.Instance.QueueEvent<LobbyPlayerInfoRequest>(LobbyPlayerInfoEvent, lobbyPlayerInfoRequest);
			}
		}

#region IDisposable

		/// <summary>
		/// ExitLobbyRequest is sent only while a session exists. The unsubscriptions mirror Init
		/// one for one.
		/// </summary>
		public void Dispose()
		{
			if(Persistence.Session != null)
			{
				ServerConnection.ExitLobbyRequest();
			}
			
			ServerConnection.LobbyPlayerListEvent -= ServerConnection_LobbyPlayerListEvent;
			ServerConnection.AsyncBuddyListContentEvent -= ServerConnection_AsyncBuddyListContentEvent;
			ServerConnection.AsyncIgnoreListContentEvent -= ServerConnection_AsyncIgnoreListContentEvent;
			ServerConnection.AsyncIgnoreAddedEvent -= ServerConnection_AsyncIgnoreAddedEvent;
			ServerConnection.AsyncIgnoreRemovedEvent -= ServerConnection_AsyncIgnoreRemovedEvent;
			ServerConnection.AsyncBuddyAddedEvent -= ServerConnection_AsyncBuddyAddedEvent;
			ServerConnection.AsyncBuddyRemovedEvent -= ServerConnection_AsyncBuddyRemovedEvent;
			ServerConnection.LobbyPlayerInfoEvent -= ServerConnection_LobbyPlayerInfoEvent;
		}

#endregion
	}
}
