/*
 * Runs the networked side of a game session. Local moves such as character picks, played cards,
 * played actions and turn hand-offs become events appended to the shared GameState, and the whole
 * state is multicast to the game's players. Each received message replaces GameState.
 * MessageReceived then either sets the game up from a GameInitialized event or hands off to
 * ProcessEventQueue, which reads events by a running index and passes them to ExecuteEvent. A
 * single ready flag makes each event finish before the next is read; it is released by
 * SetEventQueueAvailable, by counters that match cards and actions this client sent, or by
 * coroutines that resume a deferred turn hand-off. The class also tracks timed-out players this
 * client plays for, and sends lobby, forfeit and leave requests to the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RentaBex.Common.Plugin.Manager.Event;
using RentaBex.Common.Plugin.Utils;
using RentaBex.Common.Plugin.Utils.Extensions;
using RentaBex.PlayReal.ColtExpress.Domain.GameState.Events;
using RentaBex.PlayReal.ColtExpress.Domain.Message;
using RentaBex.PlayReal.Plugin.Domain.GameConfiguration;
using RentaBex.PlayReal.Plugin.Domain.GameState;
using RentaBex.PlayReal.Plugin.Domain.Players;
using RentaBex.PlayReal.Plugin.Logic.Gameplay;
using RentaBex.PlayReal.Plugin.Manager.Persistence;
using RentaBex.PlayReal.Plugin.Network;
using com.zenmerix.async;
using BelmeZa;
using UnityEngine;
using CharacterSelectionEvent = RentaBex.PlayReal.ColtExpress.Domain.GameState.Events.CharacterSelection;
using Message = RentaBex.PlayReal.ColtExpress.Domain.Message.Message;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Client-side session logic built on GameplayLogicBase, which provides GameState,
	/// PlayersSeats, State, ServerConnection and Persistence used throughout.
	/// </summary>
	[Serializable]
	public class DistantGameplayLogic : GameplayLogicBase, IDistantGameplayLogic<GameStateBase, Message>
	{
		#region Variables

		/// <summary>
		/// Created in the constructor; Init, LeaveGame and Dispose forward to it.
		/// </summary>
		public DistantGameplayComponent<GameStateBase, Message> DistantGameplayComponent { get; set; }

		/// <summary>
		/// Last card received from another player. WaitGoodPlayerAndPlayCard reads this field
		/// rather than a copy of its own, so a later card replacing it changes what that coroutine
		/// queues.
		/// </summary>
		private PlayedCard        m_PlayedCard;
		/// <summary>
		/// Last action received from another player; WaitGoodPlayerAndPlayAction reads this field,
		/// with the same effect as the card field when it is replaced before the coroutine runs.
		/// </summary>
		private PlayedAction      m_PlayedAction;
		/// <summary>
		/// Seat ids whose turns this client plays after a timeout. Duplicates are kept, and
		/// ActionCommited removes one entry per call.
		/// </summary>
		private List<int>         mTimedOutPlayerIdsWeShouldPlayFor  = new List<int>();
		/// <summary>
		/// Queue lock: ProcessEventQueue reads a new event only while this is true.
		/// </summary>
		private bool              mEventQueueReady                   = true;
		/// <summary>
		/// Set while a NextPlayerTurn is deferred. A ContinueQueueExecution that is already waiting
		/// then stops without reading, so only the coroutine started by ContinueNextPlayerTurnEvent
		/// resumes the queue.
		/// </summary>
		private bool              mEventQueueBlockedByNextPlayerTurn;
		/// <summary>
		/// Set from outside this class; NextPlayerTurn events wait for it unless the
		/// random-characters option is on.
		/// </summary>
		public  bool              mOnlineHackCharacterScreenReady;
		/// <summary>
		/// Count of PlayedCard events this client sent and has not yet met in the queue. While it
		/// is positive, the next PlayedCard read is taken as this client's own and is not
		/// dispatched.
		/// </summary>
		private int               mOnlineHackNumberOfCardsISent;
		private int               mOnlineHackNumberOfActionsISent;
		/// <summary>
		/// Index of the last event read from Events; -1 makes the first GetNextEvent read index 0.
		/// It survives MessageReceived replacing GameState, so reading continues at the same
		/// position in the new list.
		/// </summary>
		private int               m_CurrentGameEventIndex            = -1;
		/// <summary>
		/// Turn type from the last NextPlayerTurn read. ChooseCharacter changes whether the queue
		/// locks and how SetNextPlayerReady orders players.
		/// </summary>
		private TurnType          mCurrentPhase;
		public  bool              GameIsInitialized { get; set; }
		public  bool              InQuickMatchLobby { get; set; }
		public  bool              InCharacterSelection { get; set; }

		/// <summary>
		/// Characters already picked in this session. GetRandomCharacter skips them, and the list
		/// is cleared once every player has picked.
		/// </summary>
		public  List<ECharacter>  UnavailableCharacters              = new List<ECharacter>();
		/// <summary>
		/// Weak so this object does not keep the selection screen alive; IsAlive is checked before
		/// portraits are updated.
		/// </summary>
		public  WeakReference     CharacterSelectionScreenWeakReference;

		public event Action                                                   PlayerPresenceUpdatedEvent;
		public event Action                                                   RefreshGameStatusEvent;
		public event Action<GameAbortedRequest>                               GameAbortedEvent;
		public event Action<IPlayerSeat, PlayerTimeoutRequest.PlayerStatus>   LocalPlayerQuitGameEvent;
		public event Action<IPlayerSeat, PlayerTimeoutRequest.PlayerStatus>   OtherPlayerQuitGameEvent;
		public event Action<IPlayerSeat>                                      PlayerJoinGameEvent;
		public event Action<int, PlayedCard>                                  OnPlayedCard;
		public event Action<int, PlayedAction>                                OnPlayedAction;
		public event Action<List<int>>                                        OnNextPlayers;
		public event Action                                                   OnGameStarted;
		public event Action                                                   OnRoundStarted;
		public event Action                                                   OnRoundEnded;
		public event Action                                                   OnSchemingPhaseStarted;
		public event Action                                                   OnSchemingPhaseEnded;
		public event Action                                                   OnActionPhaseStarted;
		public event Action                                                   OnActionPhaseEnded;
		public event Action                                                   OnStepStarted;
		public event Action                                                   OnStepEnded;

		/// <summary>
		/// Reads through the current GameState, so it points to a new list whenever MessageReceived
		/// replaces that state.
		/// </summary>
		private List<IEvent> Events
		{
			get { return GameState.Events; }
		}

		/// <summary>
		/// Builds a new list of every seat's LocalId on each access.
		/// </summary>
		private List<int> GetPlayersIds
		{
			get { return PlayersSeats.ConvertAll(ps => ps.LocalId); }
		}

		/// <summary>
		/// Every seat id except the connected player's; used so sent cards and actions are not
		/// multicast back to this client.
		/// </summary>
		private List<int> GetPlayersIdsExceptSelf
		{
			get
			{
				return PlayersSeats.FindAll(ps => ps.LocalId != DoWOnlineManager.Instance.Persistence.ConnectedPlayer.id)
				                   .ConvertAll(ps => ps.LocalId);
			}
		}

		#endregion


		#region Life cycle

		/// <summary>
		/// Builds the component with the same connection and persistence, and passes this instance
		/// to it.
		/// </summary>
		public DistantGameplayLogic(ServerConnection srvCnx, Persistence persistence) : base(srvCnx, persistence)
		{
			DistantGameplayComponent = new DistantGameplayComponent<GameStateBase, Message>(srvCnx, persistence, this);
		}


		/// <summary>
		/// Resets all per-session state after the base reset and the component's own Init.
		/// UnavailableCharacters and the timed-out list get new list objects instead of being
		/// cleared, and the event index goes back to -1.
		/// </summary>
		public override void Init()
		{
			Debug.Log("DistantGamePlayLogic::Init()");
			base.Init();

			DistantGameplayComponent.Init();

			UnavailableCharacters                    = new List<ECharacter>();
			CharacterSelectionScreenWeakReference    = null;
			mOnlineHackNumberOfCardsISent            = 0;
			mEventQueueReady                         = true;
			mEventQueueBlockedByNextPlayerTurn       = false;
			mOnlineHackNumberOfCardsISent            = 0;
			mOnlineHackNumberOfActionsISent          = 0;
			mOnlineHackCharacterScreenReady          = false;
			m_CurrentGameEventIndex                  = -1;
			m_PlayedCard                             = null;
			m_PlayedAction                           = null;
			GameIsInitialized                        = false;
			mTimedOutPlayerIdsWeShouldPlayFor        = new List<int>();
		}


		/// <summary>
		/// Only frees the lock. Reading resumes when a waiting ContinueQueueExecution sees the flag
		/// or when the next message arrives.
		/// </summary>
		public void SetEventQueueAvailable()
		{
			mEventQueueReady = true;
		}


		/// <summary>
		/// A turn prompt can arrive before InitializeGame has finished; it is then held by a
		/// coroutine until GameIsInitialized is set.
		/// </summary>
		public override void ActionRequiredRequest(ActionRequiredRequest request)
		{
			Debug.Log("DistantGameplayLogic::ActionRequiredRequest " + GameIsInitialized + " " + Game.Instance.MatchMaking.m_State);

			if (!GameIsInitialized)
			{
				ScreenManager.Instance.StartCoroutine(WaitForGameInit(request));
			}
			else
			{
				SetNextPlayerReady(request);
			}
		}


		/// <summary>
		/// Polls once per frame. If InitializeGame failed, GameIsInitialized stays false and this
		/// keeps waiting. With the random-characters option, the request is dropped after the wait
		/// because InitializeGame has already assigned characters. Otherwise the order is forced to
		/// start at the starting player and a ChooseCharacter turn is broadcast.
		/// </summary>
		private IEnumerator WaitForGameInit(ActionRequiredRequest request)
		{
			Debug.Log("DistantGameplayLogic::WaitForGameInit");
			while (!GameIsInitialized)
			{
				yield return new WaitForEndOfFrame();
			}
			Debug.Log("DistantGameplayLogic::WaitForGameInit we continue");

			if (!Game.Instance.Setup.OptionIsActive(EGameOption.RandomCharacters))
			{
				SetNextPlayerReady(request, true);
				SendNextPlayerTurnEvent(TurnType.ChooseCharacter);
			}
		}


		/// <summary>
		/// During character choice, or when forced, the server's order is rotated to start at the
		/// online starting player; otherwise it is used as sent. The log reads next_player_ids[0],
		/// so the list is expected to be non-empty.
		/// </summary>
		private void SetNextPlayerReady(ActionRequiredRequest request, bool aForcePlayingOrder = false)
		{
			Debug.Log("<color=cyan>DistantGameplayLogic::SetNextPlayerReady 1 - Starting player turn (" + request.next_player_ids[0] + ") </color>");
			if (mCurrentPhase == TurnType.ChooseCharacter || aForcePlayingOrder)
			{
				GameState.NextPlayers = GetPlayingOrder(request.next_player_ids);
			}
			else
			{
				GameState.NextPlayers = request.next_player_ids;
			}

			string lNextPlayersLog = "DistantGameplayLogic::SetNextPlayerReady() Nextplayers = ";
			if (GameState.NextPlayers != null)
			{
				for (int i = 0; i < GameState.NextPlayers.Count; i++)
				{
					lNextPlayersLog += GameState.NextPlayers[i] + ", ";
				}
			}
			Debug.Log(lNextPlayersLog);
		}


		/// <summary>
		/// Rotates the given list in place and returns that same list, so the request's own list
		/// changes too. For [2, 3, 4, 1] with starting player 4, two rotations give [3, 4, 1, 2]
		/// and then [4, 1, 2, 3].
		/// </summary>
		private List<int> GetPlayingOrder(List<int> aCurrentOrder)
		{
			while (aCurrentOrder[0] != Game.Instance.Setup.OnlineStartingPlayerId)
			{
				var lFirstPlayerId = aCurrentOrder.First();

				aCurrentOrder.RemoveAt(0);
				aCurrentOrder.Add(lFirstPlayerId);
			}

			return aCurrentOrder;
		}


		/// <summary>
		/// Handles a server timeout notice. Outside a game it does nothing. If the offender is the
		/// current player, they get an AI agent. Otherwise the next players are reconciled: when
		/// the local order's first entry differs from the server's, the local order is committed;
		/// when they agree, the server's list is adopted and the offender is recorded for this
		/// client to play.
		/// </summary>
		public override void PlayerTimeOutRequest(PlayerTimeoutRequest request)
		{
			var lPlayerTimeoutRequestLogString = "DistantGameplayLogic::PlayerTimeOutRequest ";


			lPlayerTimeoutRequestLogString += "Offender ID : " + request.offender_id + " ";
			// The order logs are built only when a current player exists; Aggregate needs each
			// list to hold at least one entry.
			if (Game.Instance.Logic != null && Game.Instance.Logic.CurrentPlayer != null)
			{
				lPlayerTimeoutRequestLogString += "CurrentPlayerID " + Game.Instance.Logic.CurrentPlayer.PlayerLocalId + " ";
				lPlayerTimeoutRequestLogString += "Request players order " + request.next_player_ids.Select(e => e.ToString()).Aggregate((s1, s2) => s1 + ", " + s2) + " ";
				lPlayerTimeoutRequestLogString += "Game players order " + Game.Instance.Logic.PlayersPlayingOrder.Select(e => e.ToString()).Aggregate((s1, s2) => s1 + ", " + s2) + " ";
			}

			Debug.Log(string.Empty + lPlayerTimeoutRequestLogString +
			          " PlayerStatus: " + request.status);


			if (Game.Instance.Logic == null)
			{
				return;
			}

			if (Game.Instance.Logic.State == States.NotInGame)
			{
				return;
			}

			// When the current player of a running game timed out, that seat gets an AI agent, and
			// this client plays the offender's turns from then on.
			if (SwapAgentIfNeeded(request.offender_id, true))
			{
				mTimedOutPlayerIdsWeShouldPlayFor.Add(request.offender_id);
				return;
			}

			// The local and server orders disagree on who plays next, so the local order is
			// committed again instead of adopting the server's.
			if (Game.Instance.Logic.PlayersPlayingOrder[0] != request.next_player_ids[0])
			{
				Debug.Log("DistantGameplayLogic::PlayerTimeOutRequest What's up coconut.");
				CommitAction(Game.Instance.Logic.PlayersPlayingOrder);
				return;
			}

			// The server's list becomes the shared next-player list.
			GameState.NextPlayers = request.next_player_ids;
			var lNextPlayersLog = "DistantGameplayLogic::PlayerTimeOutRequest() Nextplayers = ";

			if (GameState.NextPlayers != null)
			{
				for (var lNextPlayerIndex = 0; lNextPlayerIndex < GameState.NextPlayers.Count; lNextPlayerIndex++)
				{
					lNextPlayersLog += GameState.NextPlayers[lNextPlayerIndex] + ", ";
				}
			}
			Debug.Log(lNextPlayersLog);

			mTimedOutPlayerIdsWeShouldPlayFor.Add(request.offender_id);
		}


		/// <summary>
		/// Changes the agent only for the current player of a running game that is past waiting for
		/// players. Passing true gives AI_Hard and false gives Online; the only call in this class
		/// passes true. Setting IsLocalPlayer lets NextPlayer commit actions from this client.
		/// </summary>
		private bool SwapAgentIfNeeded(int aPlayerLocalID, bool aPlayerBecomingRobot)
		{
			Debug.Log("DistantGameplayLogic::SwapAgentIfNeeded " + aPlayerLocalID);
			if (!Game.Instance.GameIsRunning)
			{
				return false;
			}
			if (Game.Instance.Logic.CurrentPlayer.PlayerLocalId != aPlayerLocalID)
			{
				return false;
			}
			if (Game.Instance.Logic.State == States.WaitingOtherPlayers || Game.Instance.Logic.State == States.NotInGame)
			{
				return false;
			}
			// If the lookup returns null, no swap happens and the result is false.
			PlayerEntity playerEntity = (PlayerEntity)Game.Instance.Logic.GetPlayerWithId(aPlayerLocalID);
			if (playerEntity == null)
			{
				return false;
			}
			if (aPlayerBecomingRobot)
			{
				playerEntity.SwapAgent(EPlayerIntelligenceLevel.AI_Hard, isChangingLogic: true);
			}
			else
			{
				playerEntity.SwapAgent(EPlayerIntelligenceLevel.Online, isChangingLogic: true);
			}
			IsLocalPlayer = true;
			Debug.Log("DistantGameplayLogic::SwapAgentIfNeeded Agent " + aPlayerLocalID + " was swapped for AI");
			return true;
		}


		/// <summary>
		/// Drops every subscriber of every event except OnGameStarted.
		/// </summary>
		public void ClearGameEvents()
		{
			OnRoundStarted            = null;
			OnRoundEnded              = null;
			OnSchemingPhaseStarted    = null;
			OnSchemingPhaseEnded      = null;
			OnActionPhaseStarted      = null;
			OnActionPhaseEnded        = null;
			OnStepStarted             = null;
			OnStepEnded               = null;
			OnPlayedCard              = null;
			OnPlayedAction            = null;
			OnNextPlayers             = null;
			PlayerJoinGameEvent       = null;
			OtherPlayerQuitGameEvent  = null;
			LocalPlayerQuitGameEvent  = null;
			GameAbortedEvent          = null;
			RefreshGameStatusEvent    = null;
			PlayerPresenceUpdatedEvent = null;
		}


		/// <summary>
		/// Dispatch goes through EventManager's queue rather than invoking the delegate here. With
		/// no subscriber, nothing is queued.
		/// </summary>
		public void RefreshGameStatus()
		{
			Debug.Log("DistantGameplayLogic.RefreshGameStatus()");
			if (RefreshGameStatusEvent != null)
			{
				EventManager.Instance.QueueEvent(RefreshGameStatusEvent);
			}
		}


		/// <summary>
		/// Queued through EventManager like RefreshGameStatus; with no subscriber, nothing is
		/// queued.
		/// </summary>
		public void PlayerPresenceUpdated()
		{
			Debug.Log("DistantGameplayLogic.PlayerPresenceUpdated()");
			if (PlayerPresenceUpdatedEvent != null)
			{
				EventManager.Instance.QueueEvent(PlayerPresenceUpdatedEvent);
			}
		}

		#endregion


		#region Networking

		// on the host machine only
		public void StartGame(int nbPlayers)
		{
			// Sends GameInitialized, carrying the host's id, the configuration bytes and the
			// player count, to every seat including the host's own, so each client initializes
			// from the same received message.
			Debug.Log("DistantGameplayLogic.StartGame(nbPlayers=" + nbPlayers + ")");
			Debug.Log("DistantGameplayLogic.StartGame DoWOnlineManager.Instance.Persistence.ConnectedPlayer.id " + DoWOnlineManager.Instance.Persistence.ConnectedPlayer.id);
			Debug.Log("DistantGameplayLogic.StartGame DoWOnlineManager.Instance.Persistence.CurrentGameDetails.configuration.data " + DoWOnlineManager.Instance.Persistence.CurrentGameDetails.configuration.data);
			GameInitialized gameInitialized = new GameInitialized(DoWOnlineManager.Instance.Persistence.ConnectedPlayer.id, DoWOnlineManager.Instance.Persistence.CurrentGameDetails.configuration.data, nbPlayers);
			GameState.Events.Add((IEvent)(object)gameInitialized);
			Message msgToSend = new Message(GameState, MessageType.GameInitialized);
			Debug.Log("Sending start games to following player ids:" + GetPlayersIds);
			ServerConnection.MultiCastDataRequest(Persistence.CurrentGameDetails.game_id, GetPlayersIds, msgToSend);
		}


		/// <summary>
		/// Seat id just before the starting player, wrapping to NumberOfPlayers. Starting player 1
		/// in a 4-player game gives 4; starting player 3 gives 2.
		/// </summary>
		private int GetLastPlayerToSelect()
		{
			var lPreviousPlayer = Game.Instance.Setup.OnlineStartingPlayerId - 1;
			if (lPreviousPlayer <= 0)
			{
				lPreviousPlayer = Game.Instance.Setup.NumberOfPlayers;
			}

			return lPreviousPlayer;
		}


		/// <summary>
		/// A negative characterId means the connected player is picking. The pick goes to every
		/// seat, this one included, and is only applied when read back through ExecuteEvent. Unless
		/// the picker is the last in order, the turn passes on with a ChooseCharacter
		/// NextPlayerTurn.
		/// </summary>
		public void SelectCharacter(ECharacter aECharacter, int skin, int characterId = -1)
		{
			Debug.Log("DistantGameplayLogic.SelectCharacter(aECharacter=" + aECharacter + ")");

			if (characterId < 0)
			{
				characterId = DoWOnlineManager.Instance.Persistence.ConnectedPlayer.id;
			}

			CharacterSelectionEvent charSelect = new CharacterSelectionEvent(characterId, (int)aECharacter, skin, GameState.NextPlayers);
			GameState.Events.Add((IEvent)(object)charSelect);
			Message msgToSend = new Message(GameState, MessageType.SelectCharacter);
			ServerConnection.MultiCastDataRequest(Persistence.CurrentGameDetails.game_id, GetPlayersIds, msgToSend);

			Debug.Log("DistantGameplayLogic.SelectCharacter ---- characterid==" + characterId + " ------ FirstPlayer==" + Game.Instance.Setup.OnlineStartingPlayerId + " ------ LastPlayer==" + GetLastPlayerToSelect());
			if (characterId != GetLastPlayerToSelect())
			{
				SendNextPlayerTurnEvent(TurnType.ChooseCharacter);
			}
		}


		/// <summary>
		/// Records a NextPlayerTurn carrying the current GameState.NextPlayers and sends the whole
		/// state to every seat, so callers set NextPlayers before calling.
		/// </summary>
		public void SendNextPlayerTurnEvent(TurnType aTurnType)
		{
			Debug.Log("DistantGameplayLogic::SendNextPlayerTurnEvent(aTurnType=" + aTurnType + ")");

			string lNextPlayersLog = "DistantGamePlayComponent::SendNextPlayerTurnEvent() Nextplayers = ";
			if (GameState.NextPlayers != null)
			{
				for (int i = 0; i < GameState.NextPlayers.Count; i++)
				{
					lNextPlayersLog += GameState.NextPlayers[i] + ", ";
				}
			}
			Debug.Log(lNextPlayersLog);

			NextPlayerTurn nextPlayerTurn = new NextPlayerTurn(DoWOnlineManager.Instance.Persistence.ConnectedPlayer.id, (int)aTurnType, DoWOnlineManager.Instance.Persistence.ConnectedPlayer.name, GameState.NextPlayers);
			GameState.Events.Add((IEvent)(object)nextPlayerTurn);
			Message msgToSend = new Message(GameState, MessageType.NextPlayerTurn);
			ServerConnection.MultiCastDataRequest(Persistence.CurrentGameDetails.game_id, GetPlayersIds, msgToSend);
		}


		/// <summary>
		/// State is set before the handlers are queued, so a later ShowLobbyView sends the abort
		/// confirmation.
		/// </summary>
		public void GameAborted(GameAbortedRequest gameAbortedRequest)
		{
			Debug.Log("DistantGameplayLogic.GameAborted(" + gameAbortedRequest.game_id + ")");
			State = States.GameAborted;
			if (GameAbortedEvent != null)
			{
				EventManager.Instance.QueueEvent(GameAbortedEvent, gameAbortedRequest);
			}
		}


		/// <summary>
		/// Queued through EventManager; with no subscriber, nothing happens.
		/// </summary>
		public void LocalPlayerQuitGame(IPlayerSeat playerSeat, PlayerTimeoutRequest.PlayerStatus playerStatus)
		{
			Debug.Log("DistantGameplayLogic.LocalPlayerQuitGame(" + playerSeat.LocalId + ") : " + playerSeat.Name + " -> " + playerStatus);
			if (LocalPlayerQuitGameEvent != null)
			{
				EventManager.Instance.QueueEvent(LocalPlayerQuitGameEvent, playerSeat, playerStatus);
			}
		}


		/// <summary>
		/// Queued through EventManager; with no subscriber, nothing happens.
		/// </summary>
		public void OtherPlayerQuitGame(IPlayerSeat playerSeat, PlayerTimeoutRequest.PlayerStatus playerStatus)
		{
			Debug.Log("DistantGameplayLogic.OtherPlayerQuitGame(" + playerSeat.LocalId + ") : " + playerSeat.Name + " -> " + playerStatus);
			if (OtherPlayerQuitGameEvent != null)
			{
				EventManager.Instance.QueueEvent(OtherPlayerQuitGameEvent, playerSeat, playerStatus);
			}
		}


		/// <summary>
		/// The seat is passed as IPlayerSeat to match the event's signature.
		/// </summary>
		public void PlayerJoinGame(DistantPlayerSeat distantPlayerSeat)
		{
			Debug.Log("DistantGameplayLogic.PlayerJoinGame(" + distantPlayerSeat.LocalId + ") : " + distantPlayerSeat.Name);
			if (PlayerJoinGameEvent != null)
			{
				EventManager.Instance.QueueEvent(PlayerJoinGameEvent, (IPlayerSeat)distantPlayerSeat);
			}
		}


		/// <summary>
		/// Checks once whether the current player's character matches the card. If it does not, it
		/// yields a single end of frame. Either way it then queues OnPlayedCard from m_PlayedCard.
		/// </summary>
		private IEnumerator WaitGoodPlayerAndPlayCard()
		{
			if ((int)Game.Instance.Logic.CurrentPlayer.Controller.Character != m_PlayedCard.CharacterID)
			{
				Debug.Log("WaitGoodPlayerAndPlayCard...");
				yield return new WaitForEndOfFrame();
			}
			Debug.Log("WaitGoodPlayerAndPlayCard Ready!");

			EventManager.Instance.QueueEvent(OnPlayedCard, m_PlayedCard.PlayerLocalID, m_PlayedCard);
		}


		/// <summary>
		/// Same single check and one-frame yield as the card coroutine, then queues OnPlayedAction
		/// from m_PlayedAction.
		/// </summary>
		private IEnumerator WaitGoodPlayerAndPlayAction()
		{
			if ((int)Game.Instance.Logic.CurrentPlayer.Controller.Character != m_PlayedAction.CharacterID)
			{
				Debug.Log("WaitGoodPlayerAndPlayAction...");
				yield return new WaitForEndOfFrame();
			}
			Debug.Log("WaitGoodPlayerAndPlayAction Ready!");

			EventManager.Instance.QueueEvent(OnPlayedAction, m_PlayedAction.PlayerLocalID, m_PlayedAction);
		}


		/// <summary>
		/// Same arithmetic and wrap as GetLastPlayerToSelect: starting player 1 of 4 gives 4.
		/// </summary>
		public int GetFirstToSelectCharacter()
		{
			Debug.Log("DistantGameplayLogic::GetFirstToSelectCharacter()");
			var lPreviousPlayer = Game.Instance.Setup.OnlineStartingPlayerId - 1;

			if (lPreviousPlayer < 1)
			{
				lPreviousPlayer = Game.Instance.Setup.NumberOfPlayers;
			}

			return lPreviousPlayer;
		}


		/// <summary>
		/// Each message carries a full GameState, which replaces the local one first. A
		/// GameInitialized message is ignored once initialized, and makes the player leave when the
		/// matchmaking screen is not shown; otherwise the game is set up from its last event. Any
		/// other message starts queue processing.
		/// </summary>
		public void MessageReceived(Message message)
		{
			Debug.Log("DistantGameplayLogic::MessageReceived Player " + DoWOnlineManager.Instance.Persistence.ConnectedPlayer.name + " receive a message: " + message.MessageType);
			GameState = message.GameState;
			string lNextPlayersLog = "DistantGameplayLogic::MessageReceived GameState.Nextplayers = ";
			if (GameState.NextPlayers != null)
			{
				for (int i = 0; i < GameState.NextPlayers.Count; i++)
				{
					lNextPlayersLog += GameState.NextPlayers[i] + ", ";
				}
			}
			Debug.Log(lNextPlayersLog);

			if (message.MessageType == MessageType.GameInitialized)
			{
				// Online: Dirty hack to try and make the game more robust against players dropping during Char selection
				if(GameIsInitialized)       { return; }
				if (!ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.MatchMakingScreen].m_Screen)) { Debug.Log("<color=pink> ERROR -- Person received game started when not in matchmaking screen</color>"); DoWOnlineManager.Instance.Lobby.Gameplay.LeaveGame(); return; }
				
				Debug.Log("DistantGameplayLogic - MessageType.GameStarted");
				// StartGame appends GameInitialized last, so the last event is read; any other
				// event type gives null here.
				var lGameInitializedEvent = message.GameState.Events.Last() as GameInitialized;
				InitializeGame(lGameInitializedEvent.GameData);
				OnGameStarted();
			}
			else // Event received !!!
			{
				Debug.Log("Event Received");
				ProcessEventQueue();
			}

			CommunicationLog.DecipherMessageData(message);
		}


		/// <summary>
		/// Reads and executes one event if the lock is free. For GameInitialized, and for any event
		/// outside character choice, the lock is taken and ContinueQueueExecution resumes reading
		/// once the event releases it. During character choice the lock stays free, so each
		/// received message advances the queue by one event only.
		/// </summary>
		private void ProcessEventQueue()
		{
			Debug.Log("DistantGameplayLogic::ProcessEventQueue " + mEventQueueReady);
			if (mEventQueueReady)
			{
				IEvent nextEvent = GetNextEvent();
				if (nextEvent != null)
				{
					if (nextEvent is NextPlayerTurn)
					{
						NextPlayerTurn nextPlayerTurnEvent = nextEvent as NextPlayerTurn;
						// The phase is updated before the lock decision, so a NextPlayerTurn that
						// leaves character choice is itself read under the lock.
						mCurrentPhase = (TurnType)nextPlayerTurnEvent.TurnType;
					}

					Debug.Log("DistantGamePlayLogic::Init ProcessEventQueue " + (nextEvent is GameInitialized) + " " + mCurrentPhase);
					// Set queue unavailable IF next event is the game initialization or we are NOT choosing characters
					if (nextEvent is GameInitialized || mCurrentPhase != TurnType.ChooseCharacter)
					{
						Debug.Log("DistantGamePlayLogic::Init ProcessEventQueue is now NOT ready");
						mEventQueueReady = false;
						Game.Instance.StartCoroutine(ContinueQueueExecution());
					}

					ExecuteEvent(nextEvent);
				}
				else
				{
					Debug.Log("DistantGameplayLogic::ProcessEventQueue Next Event event is null");
				}
			}
			else
			{
				Debug.Log("DistantGameplayLogic::ProcessEventQueue an event is already processed");
			}
		}


		/// <summary>
		/// Dispatches one event by type. Each branch either frees the lock itself or leaves that to
		/// a later SetEventQueueAvailable, a counter match, or a deferred NextPlayerTurn.
		/// </summary>
		private void ExecuteEvent(IEvent aEvent)
		{
			Debug.Log("DistantGameplayLogic::ExecuteEvent :: " + aEvent.GetType());
			if (aEvent is PlayedCard)
			{
				// Without a listener nothing can consume the card, so the lock is freed and the
				// card is skipped.
				if (OnPlayedCard != null)
				{
					Debug.Log("DistantGameplayLogic::ExecuteEvent OnPlayedCard != null");
					PlayedCard playedCardEvent = aEvent as PlayedCard;
					// The card's next-player list becomes the shared one before dispatch.
					GameState.NextPlayers = playedCardEvent.NextPlayersList;

					string lNextPlayersLog = "DistantGameplayLogic::ExecuteEvent OnPlayedCard GameState.Nextplayers = ";

					if (GameState.NextPlayers != null)
					{
						for (int i = 0; i < GameState.NextPlayers.Count; i++)
						{
							lNextPlayersLog += GameState.NextPlayers[i] + ", ";
						}
					}
					Debug.Log(lNextPlayersLog);

					if (playedCardEvent != null)
					{
						Debug.Log("DistantGameplayLogic::ExecuteEvent playedCard != null");
						// Copies the card list so m_PlayedCard does not share it with the event
						// held in GameState.
						m_PlayedCard = new PlayedCard(playedCardEvent.PlayerLocalID, playedCardEvent.CharacterID, new List<int>(playedCardEvent.PlayedCardList), GameState.NextPlayers);

						// A card this client sent: the counter is used up and the lock freed
						// without dispatch.
						if (mOnlineHackNumberOfCardsISent > 0)
						{
							Debug.Log("DistantGameplayLogic::ExecuteEvent I received my played card");
							mOnlineHackNumberOfCardsISent--;
							mEventQueueReady = true;
							Debug.Log("DistantGamePlayLogic::ExecuteEvent ProcessEventQueue is now ready");
						}
						else
						{
							Debug.Log("DistantGameplayLogic::ExecuteEvent I received the payed card of someone else");

							// If the current player's character already matches, the card is
							// queued now; otherwise it is queued after a frame. The lock stays
							// taken here.
							if (Game.Instance.Logic.CurrentPlayer && Game.Instance.Logic.CurrentPlayer.Controller && (int)Game.Instance.Logic.CurrentPlayer.Controller.Character == playedCardEvent.CharacterID)
							{
								Debug.Log("DistantGameplayLogic::ExecuteEvent queue event");
								EventManager.Instance.QueueEvent(OnPlayedCard, m_PlayedCard.PlayerLocalID, m_PlayedCard);
							}
							else
							{
								Debug.Log("DistantGameplayLogic::ExecuteEvent StartCoroutine(WaitGoodPlayerAndPlayCard())");
								Game.Instance.Logic.StartCoroutine(WaitGoodPlayerAndPlayCard());
							}
						}
					}
				}
				else
				{
					Debug.Log("DistantGameplayLogic::ExecuteEvent playedCard OnPlayedCard is null");
					SetEventQueueAvailable();
				}
			}
			else if (aEvent is PlayedAction)
			{
				if (OnPlayedAction != null)
				{
					PlayedAction playedActionEvent = aEvent as PlayedAction;
					if (playedActionEvent != null)
					{
						GameState.NextPlayers = playedActionEvent.NextPlayersList;

						string lNextPlayersLog = "DistantGameplayLogic::ExecuteEvent PlayedAction GameState.Nextplayers = ";

						if (GameState.NextPlayers != null)
						{
							for (int i = 0; i < GameState.NextPlayers.Count; i++)
							{
								lNextPlayersLog += GameState.NextPlayers[i] + ", ";
							}
						}
						Debug.Log(lNextPlayersLog);

						// Same own-event rule as for cards, using the action counter.
						if (mOnlineHackNumberOfActionsISent > 0)
						{
							Debug.Log("DistantGameplayLogic::ExecuteEvent I received my played action");
							mOnlineHackNumberOfActionsISent--;
							mEventQueueReady = true;
							Debug.Log("DistantGamePlayLogic::ExecuteEvent ProcessEventQueue is now ready");
						}
						else
						{
							Debug.Log("DistantGameplayLogic::ExecuteEvent I received the played action of someone else");
							// Copies each ActionParam and its ParamValues list, so m_PlayedAction
							// does not share lists with the event stored in GameState.
							List<ActionParam> lActionParamList = new List<ActionParam>(playedActionEvent.PlayedActionList.Count);
							foreach (ActionParam item in playedActionEvent.PlayedActionList)
							{
								ActionParam actionParam = new ActionParam();
								actionParam.ParamType   = item.ParamType;
								actionParam.ParamValues = new List<int>(item.ParamValues);
								lActionParamList.Add(actionParam);
							}
							m_PlayedAction = new PlayedAction(playedActionEvent.PlayerLocalID, playedActionEvent.CharacterID, lActionParamList, GameState.NextPlayers);

							// Queued now when the current player's character matches, otherwise
							// after a frame; the lock stays taken here.
							if ((int)Game.Instance.Logic.CurrentPlayer.Controller.Character == m_PlayedAction.CharacterID)
							{
								EventManager.Instance.QueueEvent(OnPlayedAction, m_PlayedAction.PlayerLocalID, m_PlayedAction);
							}
							else
							{
								Game.Instance.Logic.StartCoroutine(WaitGoodPlayerAndPlayAction());
							}
						}
					}
					else
					{
						Debug.Log("DistantGameplayLogic::ExecuteEvent PlayedAction action is null");
						SetEventQueueAvailable();
					}
				}
				else
				{
					Debug.Log("DistantGameplayLogic::ExecuteEvent PlayedAction OnPlayedAction is null");
					SetEventQueueAvailable();
				}
			}
			else if (aEvent is CharacterSelectionEvent)
			{
				// Applies a pick: marks the character taken, records it in Setup with its player
				// and skin, and on the last pick switches the phase to PlayedCard and tells the
				// screen to wait before creating the game. The lock is freed at the end in every
				// case.
				CharacterSelectionEvent characterSelectionEvent = (CharacterSelectionEvent)aEvent;

				Debug.Log(characterSelectionEvent.PlayerLocalID + " has selected " + (ECharacter)characterSelectionEvent.Character + " for his character.");

				bool      allCharactersSelection = false;
				// True when the pick is this client's own.
				bool      lLocalGameHasJoined    = aEvent.PlayerLocalID == DoWOnlineManager.Instance.Persistence.ConnectedPlayer.id;
				ECharacter lCharacter             = (ECharacter)characterSelectionEvent.Character;

				UnavailableCharacters.Add(lCharacter);
				Game.Instance.Setup.Characters.Add(lCharacter);
				// The player comes from DowPlayersById by the event's PlayerLocalID, so that id
				// has to be present there.
				Game.Instance.Setup.DowPlayers.Add(lCharacter, Game.Instance.Setup.DowPlayersById[aEvent.PlayerLocalID]);
				Game.Instance.Setup.Skins[lCharacter] = characterSelectionEvent.Skin;

				// join information
				allCharactersSelection = Game.Instance.Setup.DowPlayers.Count >= Game.Instance.Setup.NumberOfPlayers;

				// set local player
				if (lLocalGameHasJoined)
				{
					Game.Instance.Setup.SelectedCharacter = lCharacter;
				}

				// Portraits and availability on the screen are updated only for other players'
				// picks.
				if (CharacterSelectionScreenWeakReference != null && CharacterSelectionScreenWeakReference.IsAlive && !lLocalGameHasJoined)
				{
					(CharacterSelectionScreenWeakReference.Target as CharacterSelection).SetPortraitCharacter(aEvent.PlayerLocalID, lCharacter);
					(CharacterSelectionScreenWeakReference.Target as CharacterSelection).SetCharacterAvailability(lCharacter, false);
				}

				// When every player has selected his character
				if (allCharactersSelection)
				{
					// Picks are complete, so taken characters are cleared and later NextPlayerTurn
					// events run under the queue lock.
					UnavailableCharacters.Clear();
					mCurrentPhase = TurnType.PlayedCard;

					(CharacterSelectionScreenWeakReference.Target as CharacterSelection).WaitingBeforeCreateGame();

					// Opens the session's communication log under the game id, the local character
					// and the player name.
					CommunicationLog.CreateFile(Persistence.CurrentGameDetails.game_id.ToString(), Game.Instance.Setup.SelectedCharacter.ToString(), DoWOnlineManager.Instance.Persistence.ConnectedPlayer.name);
				}

				SetEventQueueAvailable();
				Debug.Log("DistantGamePlayLogic::ExecuteEvent ProcessEventQueue is now ready");
			}
			else if (aEvent is NextPlayerTurn)
			{
				// A hand-off that arrives while the game logic is mid-action or in game is
				// deferred by a coroutine. The blocked flag stops the ContinueQueueExecution
				// already waiting, so the queue does not run ahead of the hand-off.
				NextPlayerTurn nextPlayerTurnEvent = (NextPlayerTurn)aEvent;

				if (Game.Instance.Logic != null)
				{
					Debug.Log("DistantGameplayLogic::ExecuteEvent :: NextPlayerTurn STATE " + Game.Instance.Logic.State);
					if (Game.Instance.Logic.State == States.WaitingSetupAction ||
						Game.Instance.Logic.State == States.WaitingExecuteAction ||
						Game.Instance.Logic.State == States.PlayedAction ||
						Game.Instance.Logic.State == States.InGame)
					{
						mEventQueueBlockedByNextPlayerTurn = true;
						Game.Instance.StartCoroutine(ContinueNPTOnceGameStateIsReady(nextPlayerTurnEvent));
						return;
					}
				}

				// Before the character screen reports ready, and without random characters, the
				// hand-off is deferred in the same way.
				if (!mOnlineHackCharacterScreenReady && !Game.Instance.Setup.OptionIsActive(EGameOption.RandomCharacters))
				{
					Debug.Log("DistantGameplayLogic::ExecuteEvent :: NextPlayerTurn");
					mEventQueueBlockedByNextPlayerTurn = true;
					Game.Instance.StartCoroutine(ContinueNPTOnceGameIsReady(nextPlayerTurnEvent));
					return;
				}

				Debug.Log("DistantGameplayLogic::ExecuteEvent :: NextPlayerTurn");

				GameState.NextPlayers = nextPlayerTurnEvent.NextPlayersList;
				string lNextPlayersLog = "DistantGameplayLogic::ExecuteEvent NextPlayerTurn GameState.Nextplayers = ";
				if (GameState.NextPlayers != null)
				{
					for (int i = 0; i < GameState.NextPlayers.Count; i++)
					{
						lNextPlayersLog += GameState.NextPlayers[i] + ", ";
					}
				}
				Debug.Log(lNextPlayersLog);

				// UpdateNextPlayer is told whether this client plays for the first next player
				// after a timeout; reading index 0 needs a non-empty list.
				UpdateNextPlayer(mTimedOutPlayerIdsWeShouldPlayFor.Contains(GameState.NextPlayers[0]));
			}
			else
			{
				mEventQueueReady = true;
				Debug.Log("DistantGamePlayLogic::ExecuteEvent ProcessEventQueue is now ready");
			}
		}


		/// <summary>
		/// Polls every frame until the screen is ready or random characters are on.
		/// </summary>
		private IEnumerator ContinueNPTOnceGameIsReady(NextPlayerTurn aNextPlayerTurnEvent)
		{
			Debug.Log("DistantGameplayLogic::ContinueNPTOnceGameIsReady");
			while (!mOnlineHackCharacterScreenReady && !Game.Instance.Setup.OptionIsActive(EGameOption.RandomCharacters))
			{
				yield return null;
			}
			ContinueNextPlayerTurnEvent(aNextPlayerTurnEvent);
		}


		/// <summary>
		/// Resumes a deferred hand-off. It takes the lock again and clears the block, so a fresh
		/// ContinueQueueExecution reads the next event once the lock is freed, then applies the
		/// hand-off as the direct path does.
		/// </summary>
		private void ContinueNextPlayerTurnEvent(NextPlayerTurn aNextPlayerTurnEvent)
		{
			Debug.Log("DistantGameplayLogic::ContinueNextPlayerTurnEvent continue NPT execution");
			mEventQueueReady = false;
			mEventQueueBlockedByNextPlayerTurn = false;
			Game.Instance.StartCoroutine(ContinueQueueExecution());

			GameState.NextPlayers = aNextPlayerTurnEvent.NextPlayersList;
			string lNextPlayersLog = "DistantGameplayLogic::ContinueNextPlayerTurnEvent NextPlayerTurn GameState.Nextplayers = ";
			if (GameState.NextPlayers != null)
			{
				for (int i = 0; i < GameState.NextPlayers.Count; i++)
				{
					lNextPlayersLog += GameState.NextPlayers[i] + ", ";
				}
			}
			Debug.Log(lNextPlayersLog);

			UpdateNextPlayer(mTimedOutPlayerIdsWeShouldPlayFor.Contains(GameState.NextPlayers[0]));
		}


		/// <summary>
		/// Polls every frame until the game logic leaves the mid-action and in-game states.
		/// </summary>
		private IEnumerator ContinueNPTOnceGameStateIsReady(NextPlayerTurn aNextPlayerTurnEvent)
		{
			Debug.Log("DistantGameplayLogic::ContinueNPTOnceGameStateIsReady");
			while (Game.Instance.Logic.State == States.WaitingSetupAction ||
				Game.Instance.Logic.State == States.WaitingExecuteAction ||
				Game.Instance.Logic.State == States.PlayedAction ||
				Game.Instance.Logic.State == States.InGame)
			{
				yield return null;
			}
			ContinueNextPlayerTurnEvent(aNextPlayerTurnEvent);
		}


		/// <summary>
		/// Waits until the lock is freed or a NextPlayerTurn block is set. If freed, it reads the
		/// next event; if blocked, it ends without reading and leaves the deferred hand-off to
		/// restart the queue.
		/// </summary>
		private IEnumerator ContinueQueueExecution()
		{
			Debug.Log("DistantGameplayLogic::ContinueQueueExecution");
			while (!mEventQueueReady && !mEventQueueBlockedByNextPlayerTurn)
			{
				yield return null;
			}
			Debug.Log("DistantGameplayLogic::ContinueQueueExecution continue queue process " + mEventQueueBlockedByNextPlayerTurn);

			if (!mEventQueueBlockedByNextPlayerTurn)
			{
				ProcessEventQueue();
			}
		}


		/// <summary>
		/// Advances the index, then reads. Past the end it returns null and clamps the index back,
		/// so the same slot is tried on the next call. With 3 events and index 2, the index moves
		/// to 3, is clamped to 2, and null is returned; once a 4th event arrives, index 3 is read.
		/// With no events, the clamp leaves the index at -1.
		/// </summary>
		public IEvent GetNextEvent()
		{
			Debug.Log("DistantGameplayLogic::GetNextEvent Index :: " + m_CurrentGameEventIndex);

			if (Events == null)
			{
				Debug.Log("DistantGameplayLogic::GetNextEvent Events are null");
				return null;
			}

			m_CurrentGameEventIndex++;
			int lMaxIndex = Events.Count - 1;

			bool lWeAreTryingToReadLastEvent = false;
			if (m_CurrentGameEventIndex > lMaxIndex)
			{
				lWeAreTryingToReadLastEvent = true;
			}
			m_CurrentGameEventIndex = Mathf.Clamp(m_CurrentGameEventIndex, 0, lMaxIndex);

			IEvent nextEvent = null;
			if (lWeAreTryingToReadLastEvent == false)
			{
				nextEvent = Events[m_CurrentGameEventIndex];
			}

			Debug.Log("DistantGameplayLogic::GetNextEvent nextEvent :: " + nextEvent);
			return nextEvent;
		}


		/// <summary>
		/// Counts back from GetFirstToSelectCharacter by the number of picks, wrapping into
		/// 1..NumberOfPlayers. With 4 players and starting player 1 this gives 4 first and 3 after
		/// one pick; after four picks, 0 wraps to 4.
		/// </summary>
		private int GetNextPlayerToChooseIndex()
		{
			Debug.Log("DistantGameplayLogic::GetNextPlayerToChooseIndex()");
			var nextPlayer = GetFirstToSelectCharacter() - Game.Instance.Setup.DowPlayers.Count;
			if (nextPlayer < 1)
				nextPlayer += Game.Instance.Setup.NumberOfPlayers;
			return nextPlayer;
		}


		/// <summary>
		/// Draws until it finds a character not in UnavailableCharacters; the loop only exits
		/// through the return.
		/// </summary>
		public ECharacter GetRandomCharacter()
		{
			Debug.Log("DistantGameplayLogic::GetRandomCharacter()");
			bool lWeMustFindACharacter = false;
			while (!lWeMustFindACharacter)
			{
				ECharacter lRandomCharacter = (ECharacter)UnityRandom.Value.NextInt(0, 6);
				if (!UnavailableCharacters.Contains(lRandomCharacter))
				{
					lWeMustFindACharacter = true;
					return lRandomCharacter;
				}
			}
			return ECharacter.None;
		}


		/// <summary>
		/// Applies the host's configuration: seed, variants, unlocked wagons, options and
		/// environment, then the starting player. Names are parsed with Enum.Parse, so an unknown
		/// name throws. On any exception the seed is read from the first four bytes of data and
		/// GameIsInitialized stays false.
		/// </summary>
		private void InitializeGame(byte[] data)
		{
			Debug.Log("DistantGameplayLogic::InitializeGame()");
			try
			{
				Debug.Log("DistantGameplayLogic.InitializeGame");
				GameConfiguratonData lConfig = ByteConverter.ByteArrayToObject<GameConfiguratonData>(data);

				// Each client sets the same seed from the shared configuration.
				RandomUtils.Seed = lConfig.seed;
				Debug.Log("DistantGameplayLogic.InitializeGame - seed=" + lConfig.seed);

				Game.Instance.Setup.Variant.Clear();
				Debug.Log("DistantGameplayLogic.InitializeGame - variants: " + lConfig.variantes.Length);
				foreach (string text in lConfig.variantes)
				{
					Debug.Log("DistantGameplayLogic.InitializeGame - variants : " + text);
					EGameVariantType eGameVariantType = (EGameVariantType)Enum.Parse(typeof(EGameVariantType), text);
					Game.Instance.Setup.Variant.Add(eGameVariantType);
				}

				Debug.Log("DistantGameplayLogic.InitializeGame - unlockable wagons: " + lConfig.unlockedWagons.Length);
				Game.Instance.Setup.UnlockWagonInGame.Clear();
				foreach (string text in lConfig.unlockedWagons)
				{
					Debug.Log("DistantGameplayLogic.InitializeGame - UnlockedWagon : " + text);
					EUnlockableWagonType eGameOption = (EUnlockableWagonType)Enum.Parse(typeof(EUnlockableWagonType), text);
					Game.Instance.Setup.UnlockWagonInGame.Add(eGameOption);
				}

				Debug.Log("DistantGameplayLogic.InitializeGame - options: " + lConfig.options.Length);
				Game.Instance.Setup.Options.Clear();
				foreach (string text in lConfig.options)
				{
					Debug.Log("DistantGameplayLogic.InitializeGame - option : " + text);
					EGameOption eGameOption = (EGameOption)Enum.Parse(typeof(EGameOption), text);
					Game.Instance.Setup.Options.Add(eGameOption);
				}

				Game.Instance.Setup.CurrentGameEnvironment = (EEnvironment)lConfig.Environment;

				// No bandit is taken before the selection: the creator's random draw belongs to the
				// random-characters option only.
				UnavailableCharacters.Clear();

				// Online: Storing information related to turn phases
				Game.Instance.Setup.OnlineStartingPlayerId                 = lConfig.OnlineStartingPlayer;
				// Character choice starts with the starting player.
				Game.Instance.Setup.OnlineFirstPlayerToChooseCharacterId = Game.Instance.Setup.OnlineStartingPlayerId;

				// With random characters the host's list is applied directly: entry j-1 goes to
				// seat j, so [3, 0] gives character 3 to seat 1 and character 0 to seat 2. The
				// connected player's entry becomes SelectedCharacter.
				if (Game.Instance.Setup.OptionIsActive(EGameOption.RandomCharacters))
				{
					Game.Instance.Setup.Characters.Clear();
					Game.Instance.Setup.DowPlayers.Clear();
					for (int j = 1; j <= lConfig.SelectedCharacters.Length; j++)
					{
						ECharacter eCharacter = (ECharacter)lConfig.SelectedCharacters[j - 1];
						Game.Instance.Setup.Characters.Add(eCharacter);
						Game.Instance.Setup.DowPlayers.Add(eCharacter, Game.Instance.Setup.DowPlayersById[j]);
						if (Game.Instance.Setup.DowPlayersById[j].id == DoWOnlineManager.Instance.Persistence.ConnectedPlayer.id)
						{
							Game.Instance.Setup.SelectedCharacter = eCharacter;
						}

						Game.Instance.Setup.Skins[eCharacter] = Game.Instance.Setup.GetSkin(eCharacter);
					}
				}
				// Set last, so a failure above leaves it false and WaitForGameInit keeps waiting.
				GameIsInitialized = true;
			}
			catch (Exception)
			{
				Debug.Log("DistantGameplayLogic.InitializeGame - Exception");
				RandomUtils.Seed = BitConverter.ToInt32(data, 0);
			}
		}


		/// <summary>
		/// Sends the ranking, the final state and the rated flag; a null ranking sends nothing.
		/// </summary>
		public void GameOver(List<Tuple<int, int>> orderedPlayersAndScore)
		{
			Debug.Log("DistantGameplayLogic.GameOver()");
			if (orderedPlayersAndScore != null)
			{
				var lCurrentGameDetails = Persistence.CurrentGameDetails;
				ServerConnection.GameOverRequest(lCurrentGameDetails.game_id, orderedPlayersAndScore, GameState, lCurrentGameDetails.configuration.rated);
			}
		}


		public void SetGameOver()
		{
			Debug.Log("DistantGameplayLogic::SetGameOver()");
			State = States.GameOver;
		}


		/// <summary>
		/// Appends the card to the local events and sends the state to every seat but this one. The
		/// counter then lets the queue skip this card when it is read back. The log reads
		/// actionTypes[0], so the list needs an entry.
		/// </summary>
		public void SendPlayedCardMessage(int localId, ECharacter characterId, List<EActionType> actionTypes)
		{
			Debug.Log("DistantGameplayLogic.SendPlayedCardMessage(" + localId + ", " + characterId + ", " + actionTypes[0] + ")");
			PlayedCard playedCardEvent = new PlayedCard(localId, (int)characterId, actionTypes.ConvertAll((EActionType o) => (int)o), GameState.NextPlayers);
			GameState.Events.Add((IEvent)(object)playedCardEvent);
			Message msgToSend = new Message(GameState, MessageType.PlayedCard);
			ServerConnection.MultiCastDataRequest(Persistence.CurrentGameDetails.game_id, GetPlayersIdsExceptSelf, msgToSend);

			mOnlineHackNumberOfCardsISent++;
		}


		public void SendPlayedActionMessage(int localId, ECharacter characterId, List<ActionParam> actionParamList)
		{
			Debug.Log("DistantGameplayLogic.SendPlayedActionMessage");

			// While a sent action is still unmatched in the queue, any further action is dropped
			// without being sent.
			if (mOnlineHackNumberOfActionsISent == 0)
			{
				Debug.Log("DistantGameplayLogic.SendPlayedActionMessage(" + localId + ", " + characterId + ", " + actionParamList.Count + " (" + actionParamList[0].ParamType + "))");
				PlayedAction playedActionEvent = new PlayedAction(localId, (int)characterId, actionParamList, GameState.NextPlayers);
				GameState.Events.Add((IEvent)(object)playedActionEvent);
				Message msgToSend = new Message(GameState, MessageType.PlayedAction);
				ServerConnection.MultiCastDataRequest(Persistence.CurrentGameDetails.game_id, GetPlayersIdsExceptSelf, msgToSend);

				mOnlineHackNumberOfActionsISent++;
			}
		}

		#endregion


		#region MatchMakingView

		/// <summary>
		/// Confirms an abort to the server before showing the base lobby view.
		/// </summary>
		public override void ShowLobbyView()
		{
			Debug.Log("DistantGameplayLogic.ShowLobbyView() - State=" + State);
			if (State == States.GameAborted)
			{
				ServerConnection.GameAbortedConfirmationRequest(Persistence.CurrentGameDetails.game_id, Persistence.ConnectedPlayer.id);
			}
			base.ShowLobbyView();
		}


		/// <summary>
		/// Ends the session on the server and clears the persisted game, invitations and game type;
		/// without game details nothing is sent.
		/// </summary>
		public void Forfeit()
		{
			Debug.Log("DistantGameplayLogic.Forfeit()");
			if (Persistence.CurrentGameDetails != null)
			{
				ServerConnection.GameForfeitRequest(Persistence.CurrentGameDetails.game_id);
				Persistence.CurrentGameDetails = null;
				Persistence.InvitationAcceptedByPlayers = new List<int>();
				Persistence.GameType = GameType.None;
			}
			else
			{
				Debug.Log("Failed to call DistantGameplayLogic.Forfeit(), There is no game detail available!");
			}
		}


		/// <summary>
		/// The component is told to leave only when the connection state is InGame or later in the
		/// enum order. The base leave, clearing CurrentPlayer and re-entering the lobby follow in
		/// every case.
		/// </summary>
		public override void LeaveGame()
		{
			Debug.Log("DistantGameplayLogic.LeaveGame() " + ServerConnection.ConnectionState);
			if (ServerConnection.ConnectionState >= com.zenmerix.async.ConnectionState.InGame)
			{
				DistantGameplayComponent.LeaveGame();
			}

			base.LeaveGame();
			CurrentPlayer = null;

			ServerConnection.EnterLobbyRequest();
		}


		/// <summary>
		/// Subscribes both outcome handlers before the request; whichever fires first removes both.
		/// </summary>
		public void JoinLobby()
		{
			Debug.Log("DistantGameplayLogic::JoinLobby()");

			ServerConnection.ErrorEvent += OnJoinLobbyError;
			ServerConnection.LobbyEnteredEvent += OnLobbyEntered;
			ServerConnection.EnterLobbyRequest();
		}


		private void OnLobbyEntered(LobbyEnteredRequest request)
		{
			ServerConnection.ErrorEvent -= OnJoinLobbyError;
			ServerConnection.LobbyEnteredEvent -= OnLobbyEntered;
			Debug.Log("Lobby entered");
		}


		/// <summary>
		/// Any error other than AlreadyInLobby starts another JoinLobby at once, with fresh
		/// subscriptions.
		/// </summary>
		private void OnJoinLobbyError(ErrorRequest error)
		{
			Debug.Log("DistantGameplayLogic::OnJoinLobbyError()");

			ServerConnection.ErrorEvent -= OnJoinLobbyError;
			ServerConnection.LobbyEnteredEvent -= OnLobbyEntered;
			if (error.code != ErrorCode.AlreadyInLobby)
			{
				JoinLobby();
			}
		}

		#endregion


		#region Gameplay specific

		/// <summary>
		/// Commits only when IsLocalPlayer is true, which SwapAgentIfNeeded sets after taking over
		/// a timed-out seat.
		/// </summary>
		public override void NextPlayer(List<int> aPlayersLocalId, bool aShouldSendNextPlayer = true)
		{
			Debug.Log("DistantGameplayLogic.NextPlayer() " + IsLocalPlayer);
			if (IsLocalPlayer)
			{
				CommitAction(aPlayersLocalId, aShouldSendNextPlayer);
			}
		}


		/// <summary>
		/// Base resources are released before the component's.
		/// </summary>
		public override void Dispose()
		{
			Debug.Log("DistantGameplayLogic::Dispose()");
			base.Dispose();
			DistantGameplayComponent.Dispose();
		}


		/// <summary>
		/// Removes one occurrence, so an id added twice stays until a second commit.
		/// </summary>
		public void ActionCommited(int aPlayerId)
		{
			mTimedOutPlayerIdsWeShouldPlayFor.Remove(aPlayerId);
		}


		/// <summary>
		/// Adds the id even if it is already present.
		/// </summary>
		public void TimeOutReceived(int aPlayerId)
		{
			mTimedOutPlayerIdsWeShouldPlayFor.Add(aPlayerId);
		}


		public bool PlaysFor(int aPlayerId)
		{
			return mTimedOutPlayerIdsWeShouldPlayFor.Contains(aPlayerId);
		}

		#endregion
	}
}
