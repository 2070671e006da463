/*
 * Connects server chat traffic to the game's chat UI events, and carries lobby invitation commands
 * inside ordinary chat messages. Init subscribes to the server's history, live and blocked chat
 * events and requests the history. Dispose removes those subscriptions. Outgoing invitation,
 * response and leave-lobby commands are serialised as JSON, Base64-encoded and multicast as lobby
 * chat. Incoming text that decodes back to a JSON object is treated as a command rather than
 * shown. A command that lists the local player is queued, each listed player's lobby info is
 * fetched one at a time, and only once all are filled is the matching typed event queued.
 */
using AmplitudeNS.MiniJSON;
using RentaBex.Common.Plugin.Manager.Event;
using RentaBex.Common.Plugin.Utils.Extensions;
using RentaBex.PlayReal.Plugin.Logic;
using RentaBex.PlayReal.Plugin.Manager.Event;
using RentaBex.PlayReal.Plugin.Manager.Persistence;
using RentaBex.PlayReal.Plugin.Network;
using com.zenmerix;
using com.zenmerix.async;
using BelmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using FrimaGameType = RentaBex.PlayReal.Plugin.Domain.GameConfiguration.GameType;

namespace com.garrarel.coltexpress
{
    public class ChatLogic : LogicBase, IDisposable
    {
        // const for hashtable
        private const string HASH_GAMEID = "gameId";

        /// <summary>
        /// The send methods write these keys and MessageReceived reads them, so a key must change
        /// on both sides. The receiver indexes the dictionary directly and throws
        /// KeyNotFoundException when a key is absent.
        /// </summary>
        private const string HASH_HOST = "host";
        private const string HASH_PLAYERS = "players";
        private const string HASH_RESPONSE = "response";
        private const string HASH_INVITEE = "invitee";
        private const string HASH_MESSAGE = "message";
        private const string HASH_TEXT = "text";
        /// <summary>
        /// Shared by history and live entries so a date header appears only after a gap. It starts
        /// at MinValue, so the first entry always gets ShowDate.
        /// </summary>
        private DateTime _dateTimeLastChatEntry = DateTime.MinValue;

        /// <summary>
        /// Members travel as their integer value in the message field, so their order is part of
        /// the format shared by sender and receiver.
        /// </summary>
        public enum ChatCommandMessage
        {
            Text,
            SendInvitation,
            InvitationResponse,
            InvitationPlayerLeaveLobby,
        }
        /// <summary>
        /// Payload common to decoded commands. Keys of players are the listed player ids, and every
        /// value stays null until Players_LobbyPlayerInfoEvent fills it.
        /// </summary>
        public class IChatCommandEvent
        {
            public long gameId;
            public int host;
            public Dictionary<int, IPlayer> players;
        }

        public class ChatSendCommandEvent : IChatCommandEvent
        {

        }

        public class ChatInviteLeaveLobbyCommandEvent:IChatCommandEvent
        {
            public int player;
        }
        /// <summary>
        /// Derives from the leave-lobby type, so Players_LobbyPlayerInfoEvent must test for this
        /// type before the base type.
        /// </summary>
        public class ChatResponseCommandEvent : ChatInviteLeaveLobbyCommandEvent
        {
            public bool Accepted;
        }

        #region Events
        public event Action<ChatEntry> ClientChatEvent;
        public event Action<ChatSendCommandEvent> ClientSendCommandChatEvent;
        public event Action<ChatResponseCommandEvent> ClientResponseCommandChatEvent;
        public event Action<ChatInviteLeaveLobbyCommandEvent> ClientLeaveLobbyCommandChatEvent;
        #endregion
        /// <summary>
        /// Commands waiting for lobby player info, in arrival order. Only the head is resolved, and
        /// it stays queued until all its players are filled.
        /// </summary>
        private Queue<IChatCommandEvent> m_CommandQueue = new Queue<IChatCommandEvent>();
        public ChatLogic(ServerConnection serverConnection, Persistence persistence) : base(serverConnection, persistence)
        {

        }

        /// <summary>
        /// Call once before chat is expected, since the handlers are attached here. History is
        /// requested for the current game if one is set, otherwise with a null id.
        /// </summary>
        public void Init()
        {

            ServerConnection.ClientChatHistoryEvent += ServerConnection_ClientChatHistoryEvent;
            ServerConnection.ClientChatEvent += ServerConnection_ClientChatEvent;
            ServerConnection.ClientChatBlockedEvent += ServerConnection_ClientChatBlockedEvent;

            if (Persistence.CurrentGameDetails != null)
            {
                ServerConnection.GetChatHistoryRequest(Persistence.CurrentGameDetails.game_id);
            }
            else
            {
                ServerConnection.GetChatHistoryRequest(null);
            }
        }

        /// <summary>
        /// A null gameId addresses the lobby; all command messages go this way.
        /// </summary>
        private void SendChat(string chat, Nullable<long> gameId)
        {
            ServerConnection.MultiCastChatRequest(chat, gameId);
        }

        private void GetChat(ChatHistoryEntry chatHistoryEntry)
        {
            if (!string.IsNullOrEmpty(chatHistoryEntry.text))
            {
                // Any exception while decoding, such as FormatException for non-Base64 text, is
                // swallowed so the entry falls through to display. Text that decodes but is not a
                // JSON object is shown in its raw, still-encoded form.
                try
                {
                    //first try to extract server data message
                    byte[] decodedBytes = Convert.FromBase64String(chatHistoryEntry.text);
                    string decodedString = Encoding.UTF8.GetString(decodedBytes);
                    var jsonDict = Json.Deserialize(decodedString) as Dictionary<string, object>;
                    if (jsonDict != null) // if json object, we do not want history print of invite/join/etc command
                    {
                        return;
                    }
                }
                catch (Exception)
                {
                }
                {
                    // Runs whenever no command object was found above, so history shows plain chat
                    // only.
                    ChatEntry chatEntry = new ChatEntry();
                    chatEntry.PlayerName = chatHistoryEntry.from;
                    chatEntry.Text = chatHistoryEntry.text;
                    chatEntry.DateTime = DateTimeExtension.UnixTimeStampToDateTime(DateTime.Now, chatHistoryEntry.timestamp);
                    chatEntry.PlayerId = chatHistoryEntry.player_id;

                    // Elapsed time, not a calendar-day change, decides the header. For example, an
                    // entry at 10:00 followed by one at 09:00 the next day is 23 hours later and
                    // gets no date.
                    if (chatEntry.DateTime.Subtract(_dateTimeLastChatEntry).TotalDays >= 1)
                    {
                        chatEntry.ShowDate = true;
                    }
                    _dateTimeLastChatEntry = chatEntry.DateTime;

                    // In Demo the history player_id is compared directly with the connected id.
                    // Otherwise it is a game player id that must be mapped through the current
                    // game's players to its w_w_w_id.
                    if (Persistence.GameType == FrimaGameType.Demo)
                    {
                        chatEntry.IsLocalPlayer = Persistence.ConnectedPlayer.w_w_w_id == chatHistoryEntry.player_id;
                    }
                    else
                    {
                        var foundPlayer = Persistence.CurrentGameDetails.players.Find(p => p.id == chatHistoryEntry.player_id);
                        // A player_id absent from the game's list yields null from Find and is
                        // treated as not local. Outside Demo this path reads CurrentGameDetails
                        // without a null check.
                        chatEntry.IsLocalPlayer = foundPlayer != null && Persistence.ConnectedPlayer.w_w_w_id == foundPlayer.w_w_w_id;
                    }

                    if (ClientChatEvent != null)
                    {
                        RentaBex.Common.Plugin.Manager.Event.EventManager.Instance.QueueEvent(ClientChatEvent, chatEntry);
                    }
                }
            }
        }

        /// <summary>
        /// Only FormatException falls back to plain text here. Other exceptions from deserialising
        /// or from MessageReceived, such as a missing key or a bad cast, leave this method.
        /// </summary>
        private void GetChat(ClientChatRequest clientChatRequest)
        {
            if (!string.IsNullOrEmpty(clientChatRequest.text))
            {
                try
                {
                    //first try to extract server data message
                    byte[] decodedBytes = Convert.FromBase64String(clientChatRequest.text);
                    string decodedString = Encoding.UTF8.GetString(decodedBytes);
                    var jsonDict = Json.Deserialize(decodedString) as Dictionary<string, object>;
                    if (jsonDict != null)
                    {
                        MessageReceived(clientChatRequest, jsonDict);
                    }
                    else
                    {
                        ProcessChatText(clientChatRequest);
                    }
                }
                catch (FormatException)
                {
                    ProcessChatText(clientChatRequest);
                }
            }
        }

        /// <summary>
        /// Fills the queued head command one player per lobby info reply. It asks for the next
        /// missing player until none is null, then releases the command as its typed event.
        /// </summary>
        private void Players_LobbyPlayerInfoEvent(LobbyPlayerInfoRequest info)
        {
            //we get info player, we update it
            //In case of invitation, we need to take it from the queue, do something and remove from the queue

            if (m_CommandQueue.Count == 0)
            {
                Debug.LogError("Players_LobbyPlayerInfoEvent: m_CommandQueue is empty!");
                return;
            }

            // Peek rather than Dequeue, because the command must remain at the head across several
            // replies.
            IChatCommandEvent commandEvent = m_CommandQueue.Peek();

            // Info for a player the head command does not list is logged and ignored; the command
            // stays pending.
            if (!commandEvent.players.ContainsKey(info.player.w_w_w_id))
            {
                Debug.LogError("Players_LobbyPlayerInfoEvent");
                return;
            }

            commandEvent.players[info.player.w_w_w_id] = info.player;

            // Requests the first still-null player and waits for its reply. For example, with
            // players {7, 9}, info for 7 leaves 9 null, so 9 is requested. The reply for 9 leaves
            // none null, so the loop finishes and the command is released.
            foreach (var pair in commandEvent.players)
            {
                if (pair.Value == null)
                {
                    //if there are still get the next player information

                    DoWOnlineManager.Instance.Lobby.Players.AskPlayerInfos(pair.Key);
                    //get out of loop
                    return;
                }
            }


            // Unsubscribes and dequeues only after every player has info, so the next queued
            // command becomes the head.
            DoWOnlineManager.Instance.Lobby.Players.LobbyPlayerInfoEvent -= Players_LobbyPlayerInfoEvent;
            m_CommandQueue.Dequeue();

            if (commandEvent is ChatSendCommandEvent)
            {
                if (ClientSendCommandChatEvent != null)
                {
                    ChatSendCommandEvent sendInvitationEvent = (ChatSendCommandEvent)commandEvent;
                    RentaBex.Common.Plugin.Manager.Event.EventManager.Instance.QueueEvent(ClientSendCommandChatEvent, sendInvitationEvent);
                }

            }
            else if (commandEvent is ChatResponseCommandEvent)
            {
                if (ClientResponseCommandChatEvent != null)
                {
                    ChatResponseCommandEvent invitationResponseCommandEvent = (ChatResponseCommandEvent)commandEvent;
                    RentaBex.Common.Plugin.Manager.Event.EventManager.Instance.QueueEvent(ClientResponseCommandChatEvent, invitationResponseCommandEvent);
                }
            }
            else if (commandEvent is ChatInviteLeaveLobbyCommandEvent)
            {
                if (ClientLeaveLobbyCommandChatEvent != null)
                {
                    ChatInviteLeaveLobbyCommandEvent invitationCommandEvent = (ChatInviteLeaveLobbyCommandEvent)commandEvent;
                    RentaBex.Common.Plugin.Manager.Event.EventManager.Instance.QueueEvent(ClientLeaveLobbyCommandChatEvent, invitationCommandEvent);
                }
            }
            else
            {
                Debug.LogError("Unknown command");
            }


        }

        /// <summary>
        /// Demo shows only lobby chat (game_id 0), other game types only game chat. Text for the
        /// other scope is dropped.
        /// </summary>
        private void ProcessChatText(ClientChatRequest clientChatRequest)
        {
            if ((clientChatRequest.game_id == 0 && Persistence.GameType != FrimaGameType.Demo) ||
                (clientChatRequest.game_id != 0 && Persistence.GameType == FrimaGameType.Demo))
            {
                return;
            }

            ChatEntry chatEntry = new ChatEntry();
            chatEntry.PlayerName = clientChatRequest.sender.name;
            chatEntry.Text = clientChatRequest.text;
            // Live entries use the local receive time, while history entries use the server
            // timestamp.
            chatEntry.DateTime = DateTime.Now;
            chatEntry.IsLocalPlayer = Persistence.ConnectedPlayer.w_w_w_id == clientChatRequest.sender.w_w_w_id;
            chatEntry.PlayerId = clientChatRequest.sender.w_w_w_id;

            if (chatEntry.DateTime.Subtract(_dateTimeLastChatEntry).TotalDays >= 1)
            {
                chatEntry.ShowDate = true;
            }
            
            _dateTimeLastChatEntry = chatEntry.DateTime;

            if (ClientChatEvent != null)
            {
                RentaBex.Common.Plugin.Manager.Event.EventManager.Instance.QueueEvent(ClientChatEvent, chatEntry);
            }
        }

        /// <summary>
        /// The host is the first id of the sender's list. The host gets no invitation, and neither
        /// does anyone not listed.
        /// </summary>
        private void ProcessSendInvitation(ClientChatRequest clientChatRequest, ChatSendCommandEvent commandEvent)
        {

            if (commandEvent.host == MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.w_w_w_id)
            {//not the recipient 
                return;
            }

            if(!commandEvent.players.ContainsKey(MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.w_w_w_id))
            {
                return;// not for us
            }

            m_CommandQueue.Enqueue(commandEvent);

            // Players_LobbyPlayerInfoEvent handles the replies and unsubscribes once the head
            // command is complete.
            MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.LobbyPlayerInfoEvent += Players_LobbyPlayerInfoEvent;


            // Keys are copied first, because assigning through the dictionary while enumerating
            // its Keys throws InvalidOperationException.
            List<int> indices = new List<int>(commandEvent.players.Keys);
            foreach (int index in indices)
            {
                commandEvent.players[index] = null;
            }

            // The dictionary cannot be empty here, since the ContainsKey check above passed.
            MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.AskPlayerInfos(commandEvent.players.Keys.ElementAt(0));
        }

        /// <summary>
        /// Queued only when the local player is listed. Unlike invitations, the host is not
        /// excluded.
        /// </summary>
        private void ProcessInvitationLeaveLobby(ClientChatRequest clientChatRequest, ChatInviteLeaveLobbyCommandEvent commandEvent)
        {
            if(commandEvent.players.ContainsKey(MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.w_w_w_id))
            {
                m_CommandQueue.Enqueue(commandEvent);

                MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.LobbyPlayerInfoEvent += Players_LobbyPlayerInfoEvent;

                List<int> indices = new List<int>(commandEvent.players.Keys);
                foreach (int index in indices)
                {
                    commandEvent.players[index] = null;
                }

                MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.AskPlayerInfos(commandEvent.players.Keys.ElementAt(0));
            }
            
        }

        /// <summary>
        /// Same filtering and player-info fetch as the leave-lobby case, for accept or refuse
        /// replies.
        /// </summary>
        private void ProcessInvitationResponse(ClientChatRequest clientChatRequest, ChatResponseCommandEvent commandEvent)
        {
            if(commandEvent.players.ContainsKey(MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.w_w_w_id))
            {
                m_CommandQueue.Enqueue(commandEvent);

                MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.LobbyPlayerInfoEvent += Players_LobbyPlayerInfoEvent;
                List<int> indices = new List<int>(commandEvent.players.Keys);
                foreach (int index in indices)
                {
                    commandEvent.players[index] = null;
                }

                MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.AskPlayerInfos(commandEvent.players.Keys.ElementAt(0));
            }
            
        }

        /// <summary>
        /// Turns a decoded command dictionary into a typed command. A missing key or wrong value
        /// type throws, and that exception reaches the caller.
        /// </summary>
        private void MessageReceived(ClientChatRequest clientChatRequest, Dictionary<string, object> data)
        {

            
            // Convert.ToInt32 accepts whatever boxed numeric type the parser produced. Casting to
            // the enum does not validate, so undefined values reach the default branch.
            ChatCommandMessage message = (ChatCommandMessage)Convert.ToInt32(data[HASH_MESSAGE]);
            switch (message)
            {
                default:
                    Debug.LogError("ChatLogic.MessageReceived - Unknown message!!!!");
                    break;

                case ChatCommandMessage.Text:
                    {
                        // An embedded text replaces the encoded text on the request before normal
                        // display filtering.
                        string text = (string)data[HASH_TEXT];
                        clientChatRequest.text = text;
                        ProcessChatText(clientChatRequest);

                        break;
                    }

                case ChatCommandMessage.SendInvitation:
                    {

                        ChatSendCommandEvent commandEvent = new ChatSendCommandEvent();
                        // The sender writes the id as a string, so it is parsed back to a long
                        // here.
                        commandEvent.gameId = long.Parse((string)data[HASH_GAMEID]);
                        commandEvent.host = Convert.ToInt32(data[HASH_HOST]);
                        // The JSON array arrives as a list of objects and is converted to int ids.
                        // Every value starts null, marking info as not yet fetched.
                        List<int> players = ((List<object>)data[HASH_PLAYERS]).Select(o => Convert.ToInt32(o)).ToList();
                        commandEvent.players = new Dictionary<int, IPlayer>(players.Count);
                        foreach (int player in players)
                        {
                            commandEvent.players[player] = null;
                        }
                        ProcessSendInvitation(clientChatRequest, commandEvent);

                        break;
                    }
                case ChatCommandMessage.InvitationResponse:
                    {
                        ChatResponseCommandEvent commandEvent = new ChatResponseCommandEvent();
                        commandEvent.gameId = long.Parse((string)data[HASH_GAMEID]);
                        commandEvent.host = Convert.ToInt32(data[HASH_HOST]);
                        commandEvent.player = Convert.ToInt32(data[HASH_INVITEE]);
                        // The response field must deserialise as a JSON boolean for this cast to
                        // succeed.
                        commandEvent.Accepted = (bool)data[HASH_RESPONSE];

                        List<int> players = ((List<object>)data[HASH_PLAYERS]).Select(o => Convert.ToInt32(o)).ToList();
                        commandEvent.players = new Dictionary<int, IPlayer>(players.Count);
                        foreach (int player in players)
                        {
                            commandEvent.players[player] = null;
                        }

                        ProcessInvitationResponse(clientChatRequest, commandEvent);
                        break;
                    }
                case ChatCommandMessage.InvitationPlayerLeaveLobby:
                    {
                        ChatInviteLeaveLobbyCommandEvent commandEvent = new ChatInviteLeaveLobbyCommandEvent();
                        commandEvent.gameId = long.Parse((string)data[HASH_GAMEID]);
                        commandEvent.host = Convert.ToInt32(data[HASH_HOST]);
                        commandEvent.player = Convert.ToInt32(data[HASH_INVITEE]);

                        List<int> players = ((List<object>)data[HASH_PLAYERS]).Select(o => Convert.ToInt32(o)).ToList();
                        commandEvent.players = new Dictionary<int, IPlayer>(players.Count);
                        foreach (int player in players)
                        {
                            commandEvent.players[player] = null;
                        }

                        ProcessInvitationLeaveLobby(clientChatRequest, commandEvent);
                        break;
                    }

            }
         }



        public void SendChatToLobby(string chat)
        {
            SendChat(chat, null);
        }

        /// <summary>
        /// Needs CurrentGameDetails to be set; it is read without a null check.
        /// </summary>
        public void SendChatToCurrentGame(string chat)
        {
            SendChat(chat, Persistence.CurrentGameDetails.game_id);
        }

        /// <summary>
        /// The first player id becomes the host, so the list must be non-empty. Receivers skip the
        /// host and anyone not listed.
        /// </summary>
        public void SendInviteCommand(List<int> players, long gameId = 0)
        {
            System.Collections.Hashtable ht = new System.Collections.Hashtable();

            ht[HASH_MESSAGE] = (int)ChatCommandMessage.SendInvitation;
            // Written as a string so MessageReceived can parse it back with long.Parse.
            ht[HASH_GAMEID] = gameId.ToString();
            ht[HASH_HOST] = players[0];
            ht[HASH_PLAYERS] = players;

            string json = AmplitudeNS.MiniJSON.Json.Serialize(ht);
            byte[] toEncodeAsBytes = System.Text.Encoding.UTF8.GetBytes(json);
            string returnValue = System.Convert.ToBase64String(toEncodeAsBytes);
            // Sent as lobby chat whatever the gameId; the game id travels inside the payload.
            SendChat(returnValue, null);
        }

        /// <summary>
        /// players[0] is sent as host, and invitee names the responding player. Receivers listed in
        /// players fetch info and then raise ClientResponseCommandChatEvent.
        /// </summary>
        public void SendInvitationResponseCommand(long gameId, List<int> players, int invitee, bool response)
        {
            System.Collections.Hashtable ht = new System.Collections.Hashtable();

            ht[HASH_MESSAGE] = (int)ChatCommandMessage.InvitationResponse;
            ht[HASH_GAMEID] = gameId.ToString();
            ht[HASH_HOST] = players[0];
            ht[HASH_PLAYERS] = players;
            ht[HASH_INVITEE] = invitee;
            ht[HASH_RESPONSE] = response;

            string json = AmplitudeNS.MiniJSON.Json.Serialize(ht);
            byte[] toEncodeAsBytes = System.Text.Encoding.UTF8.GetBytes(json);
            string returnValue = System.Convert.ToBase64String(toEncodeAsBytes);
            SendChat(returnValue, null);
        }

        /// <summary>
        /// Same encoding as the other commands, without a response field; receivers raise
        /// ClientLeaveLobbyCommandChatEvent once player info is filled.
        /// </summary>
        public void SendInvitationLeaveLobbyCommand(long gameId, List<int> players, int invitee)
        {
            System.Collections.Hashtable ht = new System.Collections.Hashtable();

            ht[HASH_MESSAGE] = (int)ChatCommandMessage.InvitationPlayerLeaveLobby;
            ht[HASH_GAMEID] = gameId.ToString();
            ht[HASH_HOST] = players[0];
            ht[HASH_PLAYERS] = players;
            ht[HASH_INVITEE] = invitee;

            string json = AmplitudeNS.MiniJSON.Json.Serialize(ht);
            byte[] toEncodeAsBytes = System.Text.Encoding.UTF8.GetBytes(json);
            string returnValue = System.Convert.ToBase64String(toEncodeAsBytes);
            SendChat(returnValue, null);
        }

        #region ServerConnection Listeners
        /// <summary>
        /// Entries are handled in list order, each advancing the shared timestamp used for date
        /// headers.
        /// </summary>
        private void ServerConnection_ClientChatHistoryEvent(ClientChatHistoryRequest clientChatHistoryRequest)
        {
            foreach (ChatHistoryEntry entry in clientChatHistoryRequest.entry)
            {
                GetChat(entry);
            }
        }

        private void ServerConnection_ClientChatEvent(ClientChatRequest clientChatRequest)
        {
            GetChat(clientChatRequest);
        }

        /// <summary>
        /// Only the blocked local sender gets the censored notice. It does not touch the shared
        /// timestamp, so date headers are unaffected.
        /// </summary>
        private void ServerConnection_ClientChatBlockedEvent(ClientChatBlockedRequest clientChatBlockedRequest)
        {
            if (clientChatBlockedRequest.sender.w_w_w_id == Persistence.ConnectedPlayer.w_w_w_id)
            {
                ChatEntry chatEntry = new ChatEntry();
                chatEntry.PlayerName = "Big brother";
                chatEntry.Text = "I'm sure you do not want to say this, however I decided to mute you for a while";
                chatEntry.DateTime = DateTime.Now;
                chatEntry.IsLocalPlayer = false;
                chatEntry.IsCensored = true;

                if (ClientChatEvent != null)
                {
                    RentaBex.Common.Plugin.Manager.Event.EventManager.Instance.QueueEvent(ClientChatEvent, chatEntry);
                }
            }
        }
        #endregion

        /// <summary>
        /// Leaves the lobby only while a session exists, then detaches the three handlers attached
        /// in Init.
        /// </summary>
        public void Dispose()
        {
            if (Persistence.Session != null)
            {
                ServerConnection.ExitLobbyRequest();
            }

            ServerConnection.ClientChatHistoryEvent -= ServerConnection_ClientChatHistoryEvent;
            ServerConnection.ClientChatEvent -= ServerConnection_ClientChatEvent;
            ServerConnection.ClientChatBlockedEvent -= ServerConnection_ClientChatBlockedEvent;
        }
    }
}
