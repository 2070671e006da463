/*
 * Base turn flow for an online game: it holds the game state, the player seats and the current
 * player, and routes each turn to local, distant or robot handling. UpdateNextPlayer takes the
 * first id in GameState.NextPlayers, finds the matching seat and calls LocalPlayerTurn,
 * DistantPlayerTurn or RobotTurn. Those set CurrentPlayer and IsLocalPlayer and queue the matching
 * turn event on EventManager. When an event has no subscriber yet and the setup is online, a
 * coroutine polls each frame until someone subscribes or LeaveGame sets the left flag.
 * CommitAction sends the next-player order and the state to the server. Init should run first,
 * since it creates the event list that LocalPlayerTurn reads.
 */
using com.zenmerix.@async;

using System;
using System.Collections.Generic;

using RentaBex.Common.Plugin.Manager.Event;

using RentaBex.Common.Plugin.Utils.Extensions;

using RentaBex.PlayReal.Plugin.Domain.GameConfiguration;

using RentaBex.PlayReal.Plugin.Domain.GameState;

using RentaBex.PlayReal.Plugin.Domain.Players;

using RentaBex.PlayReal.Plugin.Logic;

using RentaBex.PlayReal.Plugin.Logic.Engine;

using RentaBex.PlayReal.Plugin.Logic.Gameplay;

using RentaBex.PlayReal.Plugin.Manager.Persistence;

using RentaBex.PlayReal.Plugin.Manager.Save;

using RentaBex.PlayReal.Plugin.Network;

using UnityEngine;

namespace com.garrarel.coltexpress {
  [Serializable]
  public abstract class GameplayLogicBase: LogicBase, IDisposable, IGameplayLogic < GameStateBase > {
    public event Action < LocalPlayerSeat > LocalPlayerTurnEvent;
    public event Action < IPlayerSeat > OtherPlayerTurnEvent;
    public event Action < IPlayerSeat > RobotPlayerTurnEvent;

    public GameStateBase GameState {
      get;
      set;
    }
    public IGameEngine GameEngine {
      get;
      set;
    }

    /// <summary>
    /// NotInGame until Init sets InGame; SetGameOutcome moves it to GameOutcome.
    /// </summary>
    public States State = States.NotInGame;
    public IPlayerSeat CurrentPlayer {
      get;
      set;
    }
    public List < IPlayerSeat > PlayersSeats {
      get;
      set;
    }

    public bool IsLocalPlayer {
      get;
      set;
    }

    /// <summary>
    /// Set only inside UpdateNextPlayer and cleared at its end; a non-null value on entry is logged
    /// as an error.
    /// </summary>
    protected IPlayerSeat m_nextPlayerSeat;

    public GameplayLogicBase(ServerConnection serverConnection, Persistence persistence): base(serverConnection, persistence) {
      PlayersSeats = new List < IPlayerSeat > ();
    }

    public abstract void ActionRequiredRequest(ActionRequiredRequest request);

    public abstract void PlayerTimeOutRequest(PlayerTimeoutRequest request);

    /// <summary>
    /// Also clears the left flag, so the wait coroutines of this game can queue their events.
    /// </summary>
    public virtual void Init() {
      Debug.Log("GameplayLogicBase.Init");
      mHasLeftGame = false;

      CurrentPlayer = null;
      IsLocalPlayer = false;

      GameState = new GameStateBase();
      GameState.Events = new List < IEvent > ();
      GameState.PlayerSeats = new List < IPlayerSeat > ();
      GameState.NextPlayers = new List < int > ();

      State = States.InGame;
    }

    /// <summary>
    /// Offline with no subscriber, neither branch runs, so the turn event is dropped.
    /// </summary>
    protected void OtherPlayerTurn() {
      Debug.Log("GameplayLogicBase.OtherPlayerTurn(" + CurrentPlayer.Name + ")");
      if (OtherPlayerTurnEvent != null) {
        Debug.Log("GameplayLogicBase.OtherPlayerTurn event is not null");
        EventManager.Instance.QueueEvent(OtherPlayerTurnEvent, CurrentPlayer);
      } else if (Game.Instance.Setup.IsOnline) {
        Debug.Log("GameplayLogicBase.OtherPlayerTurn event is not ready we need to wait");
        Game.Instance.StartCoroutine(ExecuteOtherPlayerTurnWhenReady());
      }
    }

    private bool mIsOtherPlayerTurnStartedTooSoon;

    /// <summary>
    /// Yields one frame per loop and queues CurrentPlayer as it stands when the wait ends, not when
    /// it began.
    /// </summary>
    private System.Collections.IEnumerator ExecuteOtherPlayerTurnWhenReady() {
      Debug.Log("GameplayLogicBase.ExecuteOtherPlayerTurnWhenReady");
      while (OtherPlayerTurnEvent == null && !mHasLeftGame) {
        yield return null;
      }
      if (!mHasLeftGame) {
        Debug.Log("GameplayLogicBase.ExecuteOtherPlayerTurnWhenReady is now ready");
        EventManager.Instance.QueueEvent(OtherPlayerTurnEvent, CurrentPlayer);
      }
    }

    protected void RobotPlayerTurn() {
      Debug.Log("GameplayLogicBase.RobotPlayerTurn(" + CurrentPlayer.Name + ")");
      if (RobotPlayerTurnEvent != null) {
        Debug.Log("GameplayLogicBase.RobotPlayerTurn event is not null");
        EventManager.Instance.QueueEvent(RobotPlayerTurnEvent, CurrentPlayer);
      } else if (Game.Instance.Setup.IsOnline) {
        Debug.Log("GameplayLogicBase.RobotPlayerTurn event is not ready we need to wait");
        Game.Instance.StartCoroutine(ExecuteRobotPlayerTurnWhenReady());
      }
    }

    private bool mIsAIPlayerTurnStartedTooSoon;

    private System.Collections.IEnumerator ExecuteRobotPlayerTurnWhenReady() {
      Debug.Log("GameplayLogicBase.ExecuteRobotPlayerTurnWhenReady");
      while (RobotPlayerTurnEvent == null && !mHasLeftGame) {
        yield return null;
      }
      if (!mHasLeftGame) {
        Debug.Log("GameplayLogicBase.ExecuteRobotPlayerTurnWhenReady is now ready");
        EventManager.Instance.QueueEvent(RobotPlayerTurnEvent, CurrentPlayer);
      }
    }

    /// <summary>
    /// A state created here has only an event list; CurrentPlayer and
    /// Persistence.CurrentGameDetails must already be set, since both are read for the server call.
    /// </summary>
    public void CommitAction(List < int > playersOrder, bool aShouldSendNextPlayer = true) {
      Debug.Log("GameplayLogicBase.CommitAction");
      if (GameState == null) {
        GameState = new GameStateBase();
        GameState.Events = new List < IEvent > ();
      }
      // Stores the caller's list itself as the turn order committed below.
      GameState.NextPlayers = playersOrder;

      Debug.Log("GameplayLogicBase::CommitAction " + CurrentPlayer.LocalId);
      string s = "GameplayLogicBase::CommitAction() Nextplayers = ";
      if (GameState.NextPlayers != null) {
        for (int i = 0; i < GameState.NextPlayers.Count; i++) {
          s += GameState.NextPlayers[i] + ", ";
        }
      }
      Debug.Log(s);
      ServerConnection.CommitAction(Persistence.CurrentGameDetails.game_id, CurrentPlayer.LocalId, GameState.NextPlayers, GameState);
      // Passing false commits the state without sending the next-player turn event.
      if (aShouldSendNextPlayer) {
        DoWOnlineManager.Instance.Lobby.Gameplay.SendNextPlayerTurnEvent(TurnType.PlayedCard);
      }
    }

    /// <summary>
    /// canPlayAI decides whether a robot seat is driven by this client or treated as another
    /// player's turn.
    /// </summary>
    public void UpdateNextPlayer(bool canPlayAI = false) {
      string s = "GamePlayLogicBase::UpdateNextPlayer() Nextplayers = ";
      if (GameState.NextPlayers != null) {
        for (int i = 0; i < GameState.NextPlayers.Count; i++) {
          s += GameState.NextPlayers[i] + ", ";
        }
      }
      s += canPlayAI;
      Debug.Log(s);
      // Takes the head of the turn order; with NextPlayers [3, 1, 2] the seat with LocalId 3 plays
      // next.
      int idNextPlayer = ListExtension.First(GameState.NextPlayers);
      if (m_nextPlayerSeat != null) {
        Debug.LogError("GameplayLogicBase::UpdateNextPlayer - m_nextPlayerSeat is already set.");
      }
      m_nextPlayerSeat = PlayersSeats.Find(ps => ps.LocalId == idNextPlayer);
      Debug.Log("GamePlayLogicBase::UpdateNextPlayer idNextPlayer=" + idNextPlayer + ", nextPlayerSeat.LocalId=" + m_nextPlayerSeat.LocalId);
      // A seat that is none of the three types gets no turn call.
      if (m_nextPlayerSeat is LocalPlayerSeat) {
        Debug.Log("<color=yellow>GamePlayLogicBase::UpdateNextPlayer Local Turn</color>");
        LocalPlayerTurn((LocalPlayerSeat) m_nextPlayerSeat);
      } else if (m_nextPlayerSeat is DistantPlayerSeat) {
        Debug.Log("<color=yellow>GamePlayLogicBase::UpdateNextPlayer Distant Turn</color>");
        DistantPlayerTurn((DistantPlayerSeat) m_nextPlayerSeat);
      } else
      if (m_nextPlayerSeat is RobotPlayerSeat) {
        Debug.Log("<color=yellow>GamePlayLogicBase::UpdateNextPlayer Robot Turn</color>");
        RobotTurn((RobotPlayerSeat) m_nextPlayerSeat, canPlayAI);
      }
      m_nextPlayerSeat = null;
    }

    /// <summary>
    /// Skips robots and returns false once any human seat has a LocalId below the connected
    /// player's id; with seats 5 and 7, player 5 gets true and player 7 false. With no seats it
    /// returns true.
    /// </summary>
    public bool IsLowestId() {
      var ConnectedPlayerId = Persistence.ConnectedPlayer.id;
      foreach(var playerSeat in PlayersSeats) {
        if (playerSeat is RobotPlayerSeat) {
          continue;
        }
        if (playerSeat.LocalId < ConnectedPlayerId) {
          return false;
        }
      }
      return true;
    }

    public void LocalPlayerTurn(LocalPlayerSeat aLocalPlayerSeat) {
      var ls = string.Format("GamePlayLogicBase::LocalPlayerTurn({0}) - Current({1}) ->Next({2})",
        aLocalPlayerSeat.LocalId,
        CurrentPlayer == null ? "None" : CurrentPlayer.Name,
        aLocalPlayerSeat.Name);
      Debug.Log(ls);
      IsLocalPlayer = true;
      CurrentPlayer = aLocalPlayerSeat;

      // An empty event list marks the first turn; the base CreateEventGameInitialized only logs,
      // so this check repeats until some code adds an event.
      if (GameState.Events.Count == 0) {
        Debug.Log("<color=green>GamePlayLogicBase::LocalPlayerTurn CreateEventGameInitialized</color>");
        CreateEventGameInitialized();
      }

      if (LocalPlayerTurnEvent != null) {
        Debug.Log("<color=green>GamePlayLogicBase::LocalPlayerTurn LocalPlayerTurnEvent</color>");
        EventManager.Instance.QueueEvent(LocalPlayerTurnEvent, aLocalPlayerSeat);
      } else if (Game.Instance.Setup.IsOnline) {
        Debug.Log("GameplayLogicBase.LocalPlayerTurn event is not ready we need to wait");
        Game.Instance.StartCoroutine(ExecuteLocalPlayerTurnWhenReady(aLocalPlayerSeat));
      }
    }

    /// <summary>
    /// Unlike the other waiters, this one queues the seat it was started with.
    /// </summary>
    private System.Collections.IEnumerator ExecuteLocalPlayerTurnWhenReady(LocalPlayerSeat aLocalPlayerSeat) {
      Debug.Log("GameplayLogicBase.ExecuteLocalPlayerTurnWhenReady");
      while (LocalPlayerTurnEvent == null && !mHasLeftGame) {
        yield return null;
      }
      if (!mHasLeftGame) {
        Debug.Log("GameplayLogicBase.ExecuteLocalPlayerTurnWhenReady is now ready");
        EventManager.Instance.QueueEvent(LocalPlayerTurnEvent, aLocalPlayerSeat);
      }
    }

    public void DistantPlayerTurn(DistantPlayerSeat distantPlayerSeat) {
      var ls = string.Format(
        "DistantPlayerTurn({0}) - Current({1}) ->Next({2})",
        distantPlayerSeat.LocalId,
        CurrentPlayer == null ? "None" : CurrentPlayer.Name,
        distantPlayerSeat.Name);
      Debug.Log(ls);
      IsLocalPlayer = false;
      CurrentPlayer = distantPlayerSeat;
      OtherPlayerTurn();
    }

    /// <summary>
    /// With canPlayAI this client runs the robot and sets IsLocalPlayer; otherwise the robot turn
    /// goes through OtherPlayerTurn like a remote player's.
    /// </summary>
    public void RobotTurn(RobotPlayerSeat robotPlayerSeat, bool canPlayAI) {
      var ls = string.Format(
        "RobotTurn({0}) - Previous({1}) ->Next({2})",
        robotPlayerSeat.LocalId,
        CurrentPlayer == null ? "None" : CurrentPlayer.Name,
        robotPlayerSeat.Name);
      Debug.Log(ls);

      CurrentPlayer = robotPlayerSeat;

      if (canPlayAI) {
        IsLocalPlayer = true;
        RobotPlayerTurn();
      } else {
        IsLocalPlayer = false;
        OtherPlayerTurn();
      }
    }

    public virtual void SetGameOutcome(bool saveGameLocally) {
      State = States.GameOutcome;
      // Only the state changes unless saveGameLocally is set.
      if (saveGameLocally) {
        SaveGameLocally();
      }
    }

    public bool IsGameOverOrGameOutcome() {
      return State == States.GameOver || State == States.GameOutcome;
    }

    /// <summary>
    /// Empty hooks for subclasses to fill.
    /// </summary>
    public virtual void NextPlayer(System.Collections.Generic.List < int > PlayersLocalId, bool aShouldSendNextPlayer = true) {}

    public virtual void GameOver() {}

    protected void SaveGameLocally() {
      // The replay goes into a folder named after the connected player, in a file named by local
      // time as yyyyMMdd_HHmmss plus "_v1.replay".
      SaveManager.SaveGameState(GameState, string.Format("RentaBex\\PlayReal\\{0}\\{1:yyyyMMdd_HHmmss}_v1.replay", Persistence.ConnectedPlayer.name, DateTime.Now));
    }

    public virtual void ShowLobbyView() {
      // Clears the current game and game type in persistence.
      Persistence.CurrentGameDetails = null;
      Persistence.GameType = GameType.None;
    }

    /// <summary>
    /// Set by LeaveGame and cleared by Init; each wait coroutine checks it every frame and stops
    /// without queuing once it is true.
    /// </summary>
    private bool mHasLeftGame;
    public virtual void LeaveGame() {
      Debug.Log("GameplayLogicBase.LeaveGame");
      mHasLeftGame = true;
    }

    /// <summary>
    /// Base version only logs; LocalPlayerTurn calls it while the event list is empty.
    /// </summary>
    public virtual void CreateEventGameInitialized() {
      Log("Event : Game initialized", LogType.Log);
    }

    public virtual void Dispose() {}
  }
}
