/*
 * Runs the action phase of a round by walking an ordered list of ActionData one entry at a time.
 * Each entry is driven through the shared game state machine: StartPlaying, then
 * WaitingSetupAction, WaitingExecuteAction and PlayedAction. Execute flips the card pile and calls
 * ChangePlayer, which advances the action index and rebuilds the upcoming player order. Offline it
 * then launches the next action directly; online it waits in WaitingOtherPlayers for a turn event
 * that does so. Each launch goes through a coroutine buffer, then SetUpAction and ExecuteAction,
 * whose end callbacks lead back to ChangePlayer. At step boundaries a MoveDeputies action is
 * inserted before the step index advances, and the phase finishes once the list is used up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelmeZa;
using Context = System.Collections.IEnumerator;
using RentaBex.PlayReal.Plugin.Domain.Players;
using DG.Tweening;
using System.Collections;

namespace com.garrarel.coltexpress
{
	public class ActionPhase
	{
		public System.Action<ActionData> OnActionComplete;
		public System.Action<ERoundStepType> OnActionStepChange;
		public System.Action<ERoundStepType> OnPreActionStepChange;
		public System.Action<ECharacter> OnActionPlayerTurn;

		public event System.Action<List<ActionData>> OnActionPhaseCompleted;

		/// <summary>
		/// Set by Execute and cleared when the completion event is raised;
		/// LaunchNextActionAfterBuffer refuses to launch while it is false.
		/// </summary>
		private bool m_ActionPhaseStarted = false;
		/// <summary>
		/// True from LaunchActionSetup until the completion path has called ChangePlayer; the
		/// launch coroutine keeps waiting while it is set.
		/// </summary>
		private bool m_ActionInProgress = false;
		/// <summary>
		/// Set only after the pile flip has finished and the first ChangePlayer has run, so an
		/// offline launch queued by that call still passes the guard when its coroutine resumes at
		/// end of frame.
		/// </summary>
		private bool m_ActionPhaseReady = false;
		/// <summary>
		/// Marks that the step index was already advanced but a background transition stopped the
		/// launch, so the next launch raises the step change without advancing again.
		/// </summary>
		private bool m_ChangingTunnel = false;
		private bool m_IsOnlineEventRegistered = false;

		/// <summary>
		/// Ordered actions for the phase; MoveDeputies entries are inserted into this same list at
		/// step boundaries, and Finalize clears it, which also empties the list passed to
		/// Initialize.
		/// </summary>
		private List<ActionData> m_data;

		private bool m_stateLock = false;
		/// <summary>
		/// Index of the action being launched; -1 before the first ChangePlayer.
		/// </summary>
		private int m_currentActionIndex = -1;
		private bool m_hasChangeStep = false;
		private ECharacter m_startingCharacter;
		private ECharacter m_lastCharacter = ECharacter.None;
		private ECharacter m_currentCharacter = ECharacter.None;
		/// <summary>
		/// Card object popped from the pile for the current action; slid aside when the action
		/// completes or the phase finishes.
		/// </summary>
		private UnityEngine.GameObject m_LastCardPlayed;
		private Round m_Round;

		GameAction m_currentAction = null;
		List<int> m_currentPlayerOrder = null;

		public ActionPhase( Round round )
		{
			m_Round = round;
		}

		/// <summary>
		/// Clears the started flag before notifying, so no later launch passes the guard; listeners
		/// receive the live action list, not a copy.
		/// </summary>
		public void RaiseOnActionPhaseCompleted()
		{
			m_ActionPhaseStarted = false;

			if( OnActionPhaseCompleted != null )
			{
				Debug.Log( "ActionPhase::RaiseOnActionPhaseCompleted" );
				OnActionPhaseCompleted( m_data );
			}
		}

		void RaiseOnActionComplete( ActionData aAction )
		{
			if( OnActionComplete != null )
			{
				Debug.Log( "ActionPhase::RaiseOnActionComplete" );
				OnActionComplete( aAction );
			}
		}

		void RaiseOnPreActionStepChange( ERoundStepType stepType )
		{
			if( OnPreActionStepChange != null )
			{
				Debug.Log( "ActionPhase::RaiseOnPreActionStepChange" );
				OnPreActionStepChange( stepType );
			}
		}

		void RaiseOnActionStepChange( ERoundStepType stepType )
		{
			if( OnActionStepChange != null )
			{
				Debug.Log( "ActionPhase::RaiseOnActionStepChange" );
				OnActionStepChange( stepType );
			}
		}

		void RaiseOnActionPlayerTurn( ECharacter aCharacter )
		{
			if( OnActionPlayerTurn != null )
			{
				Debug.Log( "ActionPhase::RaiseOnActionPlayerTurn" );
				OnActionPlayerTurn( aCharacter );
			}
		}

		public GameAction CurrentAction
		{
			get
			{
				return m_currentAction;
			}
		}

		public void Initialize( List<ActionData> data )
		{
			Debug.Log( "ActionPhase::Initialize data.Count " + data.Count );
			m_data = data;

			m_currentAction		= null;
			m_currentActionIndex = -1;
		}

		/// <summary>
		/// Detaches the online turn handlers, empties the action list and drops listener delegates
		/// so nothing from this phase is notified afterwards.
		/// </summary>
		public void Finalize()
		{
			UnregisterFromOnlineEvent();

			if( m_data != null )
			{
				m_data.Clear();
			}

			m_currentAction	  = null;
			m_currentActionIndex = -1;

			// clear events.
			OnActionPhaseCompleted = null;
			OnActionComplete	   = null;
			OnActionStepChange	= null;
			OnActionPlayerTurn	= null;

			Game.Instance.Logic.StopCoroutine( "LaunchNextActionBufferCoroutine" );
		}

		/// <summary>
		/// Scans backwards from the action before the current index for the most recent set-up
		/// action of this owner and type. Returns null if none, including before any action has
		/// launched, where an index of -1 or 0 makes the loop run zero times.
		/// </summary>
		public ActionData GetLastExecuteActionOfType( ECharacter character, EActionType type )
		{
			for( int i = ( m_currentActionIndex - 1 ); i >= 0; i-- )
			{
				if( m_data[i].Owner == character && m_data[i].ActionType == type && m_data[i].IsSetup )
				{
					return m_data[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Online turn handlers are attached before the pile flip, and everything that depends on
		/// the flip (step 0, the first step events, the first ChangePlayer) runs in its completion
		/// callback.
		/// </summary>
		public void Execute()
		{
			Debug.Log( "<color=cyan>ActionPhase::Execute</color>" );

			Game.Instance.Logic.HUDManager.ExtraElementScreen.HideExpandButton();

			m_ActionPhaseStarted = true;

			CameraUtils.GameplayCamera.BlockAllCameraInput();

			MonoSingleton<SoundManager>.Instance.SetGameMusicToGamePhase( ERoundPhase.Action, 4.0f );
			m_LastCardPlayed = null;

			// The flag lets UnregisterFromOnlineEvent detach only what was attached here.
			if( Game.Instance.Setup.IsOnline )
			{
				MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.LocalPlayerTurnEvent += OnLocalPlayerTurn;
				MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.OtherPlayerTurnEvent += OtherPlayerTurnEvent;
				MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.RobotPlayerTurnEvent += RobotPlayerTurnEvent;
				m_IsOnlineEventRegistered = true;
			}

			Game.Instance.Logic.HUDManager.Pile.Flip( delegate() {
				m_Round.CurrentStepIndex = 0;
				Game.Instance.Logic.HUDManager.RoundScreen.SetCurrentStep( Game.Instance.Logic.CurrentStepIndex );
				RaiseOnPreActionStepChange( m_Round.CurrentStepType );
				RaiseOnActionStepChange( m_Round.CurrentStepType );

				if( m_data.Count > 0 ) // eg: Blue red blue x blue  Current turn will be blue as he's the first one in data list
				{
					m_startingCharacter = m_data[0].Owner;
				}

				ChangePlayer();
				m_ActionPhaseReady = true;
			} );
		}

		/// <summary>
		/// Online turn events set the player's intelligence level to match who acts: the local seat
		/// becomes Human, other seats Online, and robot seats AI_Hard unless already AI. All three
		/// then share StartCurrentPlayerTurn.
		/// </summary>
		private void OnLocalPlayerTurn( LocalPlayerSeat seat )
		{
			Debug.Log( "<color=cyan>ActionPhase::OnLocalPlayerTurn</color>" );

			PlayerEntity player = Game.Instance.Logic.GetPlayerWithId( seat.LocalId );
			if( player.IntelligenceLevel != EPlayerIntelligenceLevel.Human )
			{
				player.IntelligenceLevel = EPlayerIntelligenceLevel.Human;
			}

			StartCurrentPlayerTurn();
		}

		private void OtherPlayerTurnEvent( IPlayerSeat seat )
		{
			Debug.Log( "<color=cyan>ActionPhase - OtherPlayerTurnEvent</color>" );

			PlayerEntity player = Game.Instance.Logic.GetPlayerWithId( seat.LocalId );
			if( player.IntelligenceLevel != EPlayerIntelligenceLevel.Online )
			{
				player.IntelligenceLevel = EPlayerIntelligenceLevel.Online;
			}

			StartCurrentPlayerTurn();
		}

		private void RobotPlayerTurnEvent( IPlayerSeat playerSeat )
		{
			Debug.Log( "<color=cyan>ActionPhase - RobotPlayerTurnEvent</color>" );

			int index = Game.Instance.Logic.GetIndexOfPlayerWithId( playerSeat.LocalId );

			PlayerEntity player = Game.Instance.Logic.GetPlayerWithId( playerSeat.LocalId );

			if( !player.IsAI )
			{
				Debug.Log( "ActionPhase::RobotPlayerTurnEvent intelligenceLevelChange is now AI_Hard" );

				player.IntelligenceLevel = EPlayerIntelligenceLevel.AI_Hard;
			}

			StartCurrentPlayerTurn();
		}

		/// <summary>
		/// Only a turn event arriving while ChangePlayer's WaitingOtherPlayers state holds starts
		/// the action. Any other event only reopens the online event queue, so later events are
		/// still delivered.
		/// </summary>
		private void StartCurrentPlayerTurn()
		{
			Debug.Log( "ActionPhase::StartCurrentPlayerTurn" );
			if( Game.Instance.Logic.State == States.WaitingOtherPlayers )
			{
				Game.Instance.Logic.State = States.StartPlaying;
				Debug.Log( "ActionPhase::StartCurrentPlayerTurn STATE is now States.StartPlaying" );
				LaunchNextAction();
			}
			else
			{
				Debug.LogWarning( "ActionPhase::StartCurrentPlayerTurn: State = " + Game.Instance.Logic.State + " instead of : " + States.WaitingOtherPlayers );
				MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.SetEventQueueAvailable();
				Debug.Log( "ActionPhase::StartCurrentPlayerTurn OnlineHackEventReady is now ready" );
			}
		}

		/// <summary>
		/// Advances m_currentActionIndex and refills PlayersPlayingOrder with one entry per player.
		/// Each entry is the next action from the current index onward whose owner is a different
		/// player than the previous entry's. Example with three players and remaining owners blue,
		/// blue, red, blue: the slots become blue, red, blue. If the index is already past the end,
		/// the order is left unchanged.
		/// </summary>
		private void UpdatePlayersOrderList()
		{
			Debug.Log( "ActionPhase::UpdatePlayersOrderList" );
			int numberOfPlayer = Game.Instance.Logic.GetNumberOfPlayers();

			// This is the only place the action index moves forward, so every ChangePlayer
			// consumes one action.
			m_currentActionIndex++;

			if( m_currentActionIndex >= m_data.Count )
			{
				return;
			}

			int index		   = m_currentActionIndex;
			int lastID	= -1;
			int numberOfPlayerSet = 0;

			for( int i = 0; i < numberOfPlayer; i++ )
			{
				index = IncrementTillNewPlayer( index, lastID );

				// Past the end of the list, the remaining slots take Players[0], Players[1] and so
				// on; numberOfPlayerSet counts only these fill-ins, so they always start from the
				// first player.
				if( index >= m_data.Count )
				{
					Game.Instance.Logic.PlayersPlayingOrder[i] = Game.Instance.Logic.Players[numberOfPlayerSet].PlayerLocalId;
					numberOfPlayerSet++;
					continue;
				}

				// Retrieve player's local ID from their character
				lastID = Game.Instance.Logic.GetPlayerWithCharacter( m_data[index].Owner, false ).PlayerLocalId;
				Game.Instance.Logic.PlayersPlayingOrder[i] = lastID;
			}
		}


		/// <summary>
		/// Returns the first index at or after startIndex whose owner maps to a player with an ID
		/// other than lastID, skipping owners that map to no player. Returns an index at or past
		/// the list end if none remains. With lastID -1, the first mapped entry is accepted.
		/// </summary>
		private int IncrementTillNewPlayer( int startIndex, int lastID )
		{
			bool isNextPlayerSame = false;
			int index = startIndex - 1;

			do
			{
				isNextPlayerSame = false;
				index++;

				if( index >= m_data.Count ) // If we're past the action list, then just do a fake increment until the last player ID
				{
					break;
				}

				PlayerEntity player = Game.Instance.Logic.GetPlayerWithCharacter( m_data[index].Owner, false );

				if( player == null )
				{
					isNextPlayerSame = true;
				}
				else
				{
					int id = player.PlayerLocalId;

					// Is it still the same player?
					isNextPlayerSame = ( id == lastID );
				}

			} while( isNextPlayerSame );

			return index;
		}

		/// <summary>
		/// Online, it publishes the new order, enters WaitingOtherPlayers and waits for a turn
		/// event; offline, it enters StartPlaying and launches straight away.
		/// </summary>
		private void ChangePlayer()
		{
			Debug.Log( "ActionPhase::ChangePlayer" );
			UpdatePlayersOrderList();

			// The first entry is only logged here.
			int localId = Game.Instance.Logic.PlayersPlayingOrder.First();
			Debug.Log( "ActionPhase::ChangePlayer() - localId=" + localId  + string.Empty);

			Debug.Log( "ActionPhase::ChangePlayer() - Game.Instance.Logic.CurrentPlayerIndex == " + Game.Instance.Logic.CurrentPlayerIndex );

			if( Game.Instance.Setup.IsOnline )
			{
				m_stateLock = false;
				Game.Instance.Logic.State = States.WaitingOtherPlayers;
				Debug.Log( "ActionPhase::ChangePlayer STATE is now States.WaitingOtherPlayers" );

				MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.NextPlayer( Game.Instance.Logic.PlayersPlayingOrder, true );
				// Reopening the event queue lets the online layer deliver the turn event that
				// StartCurrentPlayerTurn waits for.
				MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.SetEventQueueAvailable();
				Debug.Log( "ActionPhase::ChangePlayer OnlineHackEventReady is now ready" );
			}
			else
			{
				Game.Instance.Logic.State = States.StartPlaying;
				Debug.Log( "ActionPhase::ChangePlayer STATE is now States.StartPlaying" );
				LaunchNextAction();
			}
		}

		/// <summary>
		/// Detaches the phase from the current action's setup and execute callbacks, so that action
		/// finishing no longer advances the phase.
		/// </summary>
		public void ForceActionPhaseEnd()
		{
			if( m_currentAction != null )
			{
				m_currentAction.OnSetupEnd	-= OnSetupCompleted;
				m_currentAction.OnExecuteEnd -= OnActionCompleted;
			}
		}

		/// <summary>
		/// Launches are always deferred through a coroutine: callers such as OnActionCompleted call
		/// ChangePlayer before clearing m_ActionInProgress. The buffer waits at least one end of
		/// frame, then until the flag is clear.
		/// </summary>
		private void LaunchNextAction()
		{
			Game.Instance.Logic.StartCoroutine( LaunchNextActionBufferCoroutine() );
		}

		IEnumerator LaunchNextActionBufferCoroutine()
		{
			do
			{
				yield return new UnityEngine.WaitForEndOfFrame();
			}
			while( m_ActionInProgress );

			LaunchNextActionAfterBuffer();
		}

		/// <summary>
		/// A launch is refused while paused, not ready, already running, not started, in a
		/// background transition or outside StartPlaying. A refused launch is not retried here and
		/// needs another LaunchNextAction, such as from ResumeGame.
		/// </summary>
		private void LaunchNextActionAfterBuffer()
		{
			if( Game.Instance.Logic.m_GameIsPaused || !m_ActionPhaseReady || m_ActionInProgress || !m_ActionPhaseStarted || Game.Instance.Logic.BackgroundTransitionState == GameLogic.EBackgroundTransitionState.InTransition || Game.Instance.Logic.State != States.StartPlaying )
			{
				UnityEngine.Debug.LogWarning( "LaunchNextActionAfterBuffer: Game is paused, ActionPhaseReady is not ready or Action is in progress" );
				return;
			}

			// The phase ends once the list is used up, provided its last action was MoveDeputies
			// or no deputies remain; otherwise the step-change branch below appends a final
			// MoveDeputies.
			if( m_currentActionIndex >= m_data.Count && (m_data[m_currentActionIndex - 1].ActionType == EActionType.MoveDeputies || Game.Instance.Logic.Deputies.Count <= 0) )
			{
				FinishActionPhase();
				return;
			}

			// A step boundary is the action just after one flagged LastActionInStep.
			m_hasChangeStep		= ( m_currentActionIndex > 0 ) && m_data[m_currentActionIndex - 1].LastActionInStep;

			if( m_hasChangeStep )
			{
				// Inserting at the current index makes the deputies move before the next step, and
				// the inserted action's LastActionInStep flag makes the else branch advance the
				// step after it runs. Example: owners A, B (last in step), C with deputies present
				// become A, B, MoveDeputies, C, and the step index advances before C.
				if( m_data[m_currentActionIndex - 1].ActionType != EActionType.MoveDeputies && Game.Instance.Logic.Deputies.Count > 0 )
				{
					ActionData insertedActionData = new ActionData();
					insertedActionData.ActionType = EActionType.MoveDeputies;
					insertedActionData.LastActionInStep = true;

					m_data.Insert( m_currentActionIndex, insertedActionData );
					m_currentCharacter = ECharacter.None;
				}
				else
				{
					if( !m_ChangingTunnel )
					{
						m_Round.CurrentStepIndex++;
						RaiseOnPreActionStepChange( m_Round.CurrentStepType );

						// If raising the pre-step event started a background transition, the
						// launch stops here; m_ChangingTunnel makes the next launch skip the
						// increment and only raise the step change.
						if( Game.Instance.Logic.BackgroundTransitionState == GameLogic.EBackgroundTransitionState.InTransition )
						{
							m_ChangingTunnel = true;
							return;
						}
					}
					else
					{
						m_ChangingTunnel = false;
					}

					RaiseOnActionStepChange( m_Round.CurrentStepType );
				}
			}

			ActionData action = m_data[m_currentActionIndex];

			m_lastCharacter		= m_currentCharacter;
			m_currentCharacter	 = action.Owner;
			bool isNewPlayerOwner = ( action.Owner != m_lastCharacter );
			EActionType actionType	= m_data[m_currentActionIndex].ActionType;

			// A shot by an owner holding the volley gun is rewritten in the list itself, so the
			// action lookup below and later reads of m_data see ShootVolleyGun.
			if( actionType == EActionType.Shoot )
			{
				if( Game.Instance.Logic.GetPlayerWithCharacter( m_data[m_currentActionIndex].Owner, false ).Data.HasVolleyGun )
				{
					actionType = EActionType.ShootVolleyGun;
					m_data[m_currentActionIndex].ActionType = EActionType.ShootVolleyGun;
				}
			}

			m_currentAction = GameAction.GetActionOfType( m_data[m_currentActionIndex].ActionType );

			// An unknown action type is skipped by moving on to the next player.
			if( m_currentAction == null )
			{
				Debug.LogError( "ActionPhase - LaunchNextAction - Cannot get action of type " + m_data[m_currentActionIndex].ActionType );

				ChangePlayer();
				m_ActionInProgress = false;
				return;
			}

			Game.Instance.Logic.CurrentPlayerIndex = Game.Instance.Logic.Players.IndexOf( Game.Instance.Logic.GetPlayerWithCharacter( action.Owner, false ) );

			ECharacter character = m_data[m_currentActionIndex].Owner;
			Game.Instance.Logic.HUDManager.Portraits.SetFocus( Game.Instance.Logic.GetPlayerWithCharacter( character, false ), true );

			if( actionType == EActionType.None ) // If no action, just to skip player turn
			{
				Debug.Log( "ActionPhase - LaunchNextAction: " + m_data[m_currentActionIndex].ActionType );

				ChangePlayer();
				m_ActionInProgress = false;
				return;
			}

			// MoveDeputies and DrawCards take no card from the pile, so m_LastCardPlayed is not
			// reassigned for them.
			if( action.ActionType != EActionType.MoveDeputies && action.ActionType != EActionType.DrawCards )
			{
				m_LastCardPlayed = Game.Instance.Logic.HUDManager.Pile.PopAndPresent( action, null );
			}

			if( actionType != EActionType.DrawCards )
			{
				RaiseOnActionPlayerTurn( action.Owner );
			}

			LaunchActionSetup();
		}


		/// <summary>
		/// Only valid in StartPlaying. The setup handler is attached before SetUpAction, so a setup
		/// that finishes synchronously still reaches OnSetupCompleted.
		/// </summary>
		private void LaunchActionSetup()
		{
			if( Game.Instance.Logic.State == States.StartPlaying )
			{
				m_ActionInProgress = true;

				ActionButtonCreator.ClearAllButtons();

				Game.Instance.Logic.State = States.WaitingSetupAction;
				Debug.Log( "ActionPhase::LaunchActionSetup STATE is now States.WaitingSetupAction" );

				if( Game.Instance.Setup.IsOnline )
				{
					MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.SetEventQueueAvailable();
					Debug.Log( "ActionPhase::LaunchActionSetup ProcessEventQueue is now ready" );
				}

				m_currentAction.OnSetupEnd += OnSetupCompleted;
				m_currentAction.SetUpAction( m_data[m_currentActionIndex] );
			}
			else
			{
				Debug.LogError( "LaunchActionSetup: State = " + Game.Instance.Logic.State + " instead of : " + States.StartPlaying );
			}
		}


		/// <summary>
		/// Relaunches after a pause or background transition and does nothing while either is still
		/// active.
		/// </summary>
		public void ResumeGame()
		{
			if( Game.Instance.Logic.m_GameIsPaused || Game.Instance.Logic.BackgroundTransitionState == GameLogic.EBackgroundTransitionState.InTransition )
			{
				return;
			}

			LaunchNextAction();
		}


		/// <summary>
		/// Moves the action from setup to execution. The handler is detached first so each setup
		/// end is handled once, and execution proceeds only from WaitingSetupAction.
		/// </summary>
		private void OnSetupCompleted()
		{
			if( Game.Instance.Setup.IsOnline && Game.Instance.Logic.CurrentPlayer )
			{
				Game.Instance.Logic.HUDManager.Portraits.Portraits[( Player )Game.Instance.Logic.CurrentPlayer].EndTimerAnimation();
			}

			m_currentAction.OnSetupEnd -= OnSetupCompleted;
			ActionButtonCreator.ClearAllButtons();

			if( Game.Instance.Logic.State != States.WaitingSetupAction )
			{
				Debug.LogError( "OnSetupCompleted: State = " + Game.Instance.Logic.State + " instead of : " + States.WaitingSetupAction );
				return;
			}

			Game.Instance.Logic.State = States.WaitingExecuteAction;
			Debug.Log( "ActionPhase::OnSetupCompleted STATE is now States.WaitingExecuteAction" );

			m_currentAction.OnExecuteEnd += OnActionCompleted;
			m_currentAction.ExecuteAction();
		}


		/// <summary>
		/// Quick_Shooter is awarded when a human's action shoots a character and the previously
		/// completed action, kept across actions in AchievementManager, had the same owner and also
		/// shot a character.
		/// </summary>
		private void OnActionCompleted( GameAction action )
		{
			PlayerEntity player = Game.Instance.Logic.GetPlayerWithCharacter( action.Data.Owner, false );
			GameAction lastAction = MonoSingleton<AchievementManager>.Instance.m_LastAction;
			if( player != null
				&& player.IntelligenceLevel == EPlayerIntelligenceLevel.Human
				&& lastAction != null
				&& action.Data.Owner == lastAction.Data.Owner
				&& action.HasShotCharacter()
				&& lastAction.HasShotCharacter()
				)
			{
				MonoSingleton<AchievementManager>.Instance.Complete( EAchievement.Quick_Shooter, true );
			}

			MonoSingleton<AchievementManager>.Instance.m_LastAction = action;

			m_currentAction.OnExecuteEnd -= OnActionCompleted;
			RaiseOnActionComplete( action.Data );

			// The completion event is raised before this check, so listeners are notified even
			// when the state is unexpected and the phase does not advance.
			if( Game.Instance.Logic.State != States.WaitingExecuteAction )
			{
				Debug.LogError( "OnSetupCompleted: State = " + Game.Instance.Logic.State + " instead of : " + States.WaitingExecuteAction );
				return;
			}

			Game.Instance.Logic.State = States.PlayedAction;
			Debug.Log( "ActionPhase::OnActionCompleted STATE is now States.PlayedAction" );

			// The card slides 4 units left over 0.5 s and is then reset to zero rotation and unit
			// scale. That runs on its own sequence, so ChangePlayer in seq's callback does not
			// wait for the slide.
			Sequence seq = DOTween.Sequence();

			if( m_LastCardPlayed != null )
			{
				DOTween.Sequence().Append( m_LastCardPlayed.transform.DOMove( m_LastCardPlayed.transform.position + UnityEngine.Vector3.left * 4.0f, 0.5f ) ).Append( m_LastCardPlayed.transform.DOLocalRotate( new UnityEngine.Vector3( 0, 0, 0 ), 0.0f ) ).Join( m_LastCardPlayed.transform.DOScale( UnityEngine.Vector3.one, 0.0f ) );
			}

			// ChangePlayer runs before m_ActionInProgress is cleared, and the launch buffer
			// coroutine waits for the clear.
			seq.AppendCallback( delegate() {
				ChangePlayer();
				m_ActionInProgress = false;
			} );
		}


		/// <summary>
		/// Detaches online handlers, returns the shared state to InGame, slides the last card away
		/// and notifies listeners with the action list.
		/// </summary>
		private void FinishActionPhase()
		{
			Debug.Log( "ActionPhase::FinishActionPhase()" );
			UnregisterFromOnlineEvent();
			m_stateLock = false;

			Game.Instance.Logic.State = States.InGame;
			Debug.Log( "ActionPhase::FinishActionPhase STATE is now States.InGame" );

			Game.Instance.Logic.HUDManager.Pile.ResetRotation();

			if( m_LastCardPlayed != null )
			{
				DOTween.Sequence().Append( m_LastCardPlayed.transform.DOMove( m_LastCardPlayed.transform.position + UnityEngine.Vector3.left * 4.0f, 0.5f ) ).Append( m_LastCardPlayed.transform.DOLocalRotate( new UnityEngine.Vector3( 0, 0, 0 ), 0.0f ) ).Join( m_LastCardPlayed.transform.DOScale( UnityEngine.Vector3.one, 0.0f ) );
			}

			RaiseOnActionPhaseCompleted();
		}


		private void UnregisterFromOnlineEvent()
		{
			if( m_IsOnlineEventRegistered )
			{
				MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.LocalPlayerTurnEvent -= OnLocalPlayerTurn;
				MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.OtherPlayerTurnEvent -= OtherPlayerTurnEvent;
				MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.RobotPlayerTurnEvent -= RobotPlayerTurnEvent;

				m_IsOnlineEventRegistered = false;
			}
		}


		/// <summary>
		/// Turns every remaining action of the character, from the current index inclusive, into
		/// None, so those turns are skipped when launched.
		/// </summary>
		public void ReplaceAllNextCharActionWithNone( ECharacter aCharacter )
		{
			for( int i = m_currentActionIndex; i < m_data.Count; i++ )
			{
				if( m_data[i].Owner != aCharacter )
				{
					continue;
				}
				else
				{
					m_data[i].ActionType = EActionType.None;
				}
			}
		}


		/// <summary>
		/// Turns only the first action of the character at or after the current index into
		/// HorseComeBack; returns false when the character has no remaining action.
		/// </summary>
		public bool ReplaceNextCharActionWithHorse( ECharacter aCharacter )
		{
			for( int i = m_currentActionIndex; i < m_data.Count; i++ )
			{
				if( m_data[i].Owner != aCharacter )
				{
					continue;
				}
				else
				{
					m_data[i].ActionType = EActionType.HorseComeBack;
					return true;
				}
			}

			return false;
		}
	}
}
