/*
 * Drives a round's scheming phase by running its steps in index order and collecting the cards
 * each one plays. Execute resets the round to step 0, frames the camera and queues the first step.
 * Each launch waits for the end of a frame, subscribes to the step's events, spawns any due
 * standby players, applies story tweaks and runs the step. When a step ends, its cards go into a
 * shared list and the next step is queued; once the index passes StepCount, that list is raised
 * through OnSchemingPhaseCompleted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BelmeZa;
using com.garrarel.coltexpress.templates.Story;

namespace com.garrarel.coltexpress
{
    public class SchemingPhase
    {
        /// <summary>
        /// Raised once all steps have ended, with the accumulated card list itself rather than a
        /// copy.
        /// </summary>
        public event System.Action<List<ActionData>> OnSchemingPhaseCompleted;
        /// <summary>
        /// Raised only for steps after the first, just before OnSchemingPhaseStepChanged for the
        /// same step.
        /// </summary>
        public event System.Action<ERoundStepType> OnPreSchemingPhaseStepChanged;
        public event System.Action<ERoundStepType> OnSchemingPhaseStepChanged;
        public event System.Action<ECharacter> OnSchemingPlayerTurn;

        /// <summary>
        /// Holds the cards from every finished step, appended in step order, and is cleared by
        /// Finalize.
        /// </summary>
        private List<ActionData> m_cardPlayed;
        private Round m_Round;
        /// <summary>
        /// True from the moment a buffered launch actually runs until that step reports its end; it
        /// blocks a second launch of the same step and tells ResumeGame whether to relaunch or
        /// resume.
        /// </summary>
        private bool m_StepStarted;
        /// <summary>
        /// Set in LaunchStepPhase, during online games only, to whether the current step is a
        /// Tunnel step.
        /// </summary>
        private bool m_DelayExecuteStep;

        public SchemingPhase( Round round)
        {
            m_cardPlayed = new List<ActionData>();
            m_Round = round;
            m_StepStarted = false;
            m_DelayExecuteStep = false;
        }
        /// <summary>
        /// Clears the shared card list, so a completion subscriber still holding it sees it
        /// emptied, and drops all event subscribers and the round reference.
        /// </summary>
        public void Finalize()
        {
            if( m_cardPlayed != null ) m_cardPlayed.Clear();
            m_Round = null;
            m_DelayExecuteStep = false;

            OnSchemingPhaseCompleted = null;
            OnPreSchemingPhaseStepChanged = null;
            OnSchemingPhaseStepChanged = null;
            OnSchemingPlayerTurn = null;
        }

        public void Execute()
        {
            Debug.Log
                ( "SchemingPhase::Execute"
                );
            MonoSingleton<Game>.Instance.Logic.HUDManager.ShowHumanPlayerCard();
            MonoSingleton<Game>.Instance.Logic.HUDManager.ShowPlayerCards( null );
            MonoSingleton<SoundManager>.Instance.SetGameMusicToGamePhase(ERoundPhase.Scheming, 4.0f);

            m_Round.CurrentStepIndex = 0;
            MonoSingleton<Game>.Instance.Logic.HUDManager.RoundScreen.SetCurrentStep( MonoSingleton<Game>.Instance.Logic.CurrentStepIndex );

            DesperadoController desperado = MonoSingleton<Game>.Instance.Logic.Desperados[MonoSingleton<Game>.Instance.Setup.SelectedCharacter];
            // When the saved scheming view is the far depth layer, the camera frames the far
            // layer; otherwise it frames the player's character at mid depth.
            if( CameraUtils.GameplayCamera.SchemingPhaseView == CameraUtils.GameplayCamera.CameraDepthIndexes[ECameraDepthLayer.Far] ) 
            {
                CameraUtils.GameplayCamera.ForceCameraFarFocus();
            }
            else
            {
                int wagonIndex = 0;
                EWagonHeightLayer floor = EWagonHeightLayer.Inside;
                // A character not yet placed on the train is framed on the last wagon, on the
                // Inside floor.
                if( desperado.Position == null )
                {
                    wagonIndex = MonoSingleton<Game>.Instance.Logic.Train.LastWagonIndex;
                }
                else
                {
                    floor = desperado.Position.Floor;
                    wagonIndex = desperado.Position.WagonIndex;
                }
                CameraUtils.GameplayCamera.ForceCameraFocus( wagonIndex, ECameraDepthLayer.Mid, floor );
            }
            // The launch is deferred to the end of the frame, so the step-changed event below is
            // raised before the step runs; no pre-step event is raised for step 0.
            LaunchCurrentStep();
            RaiseSchemingPhaseStepChanged( m_Round.CurrentStepType );
        }

        /// <summary>
        /// Only detaches from the current step's events: the step is not stopped, its cards are not
        /// recorded and OnSchemingPhaseCompleted is not raised.
        /// </summary>
        public void ForceSchemingPhaseEnd()
        {
            Debug.Log
                ( "SchemingPhase::ForceSchemingPhaseEnd"
                );
            if( m_Round.CurrentStep != null )
            {
                Debug.Log
                    ( "SchemingPhase::ForceSchemingPhaseEnd unregister to OnStepEnded"
                    );
                m_Round.CurrentStep.OnStepEnded -= OnStepCompleted;
                m_Round.CurrentStep.OnPlayerTurn -= OnPlayerTurn;
            }
        }

        public void ResumeGame()
        {
            Debug.Log
                ( "SchemingPhase::ResumeGame"
                );
            // Nothing restarts while paused or during a background transition; a later call
            // retries.
            if( MonoSingleton<Game>.Instance.Logic.m_GameIsPaused || MonoSingleton<Game>.Instance.Logic.BackgroundTransitionState == GameLogic.EBackgroundTransitionState.InTransition ) return;

            // A launch dropped by its own guard leaves m_StepStarted false, so it is queued again;
            // a running step is resumed instead.
            if( !m_StepStarted || m_Round.CurrentStep == null )
            {
                LaunchCurrentStep();
            }
            else
            {
                m_Round.CurrentStep.Resume();
            }
        }

        private void OnStepCompleted( List<ActionData> cards )
        {
            Debug.Log
                ( "SchemingPhase::OnStepCompleted card.Count " + cards.Count
                );

            AddCardPlayedToDebugLog( cards );

            // Detached while CurrentStep still refers to the finished step, because LaunchNextStep
            // moves the index.
            m_Round.CurrentStep.OnStepEnded -= OnStepCompleted;
            m_Round.CurrentStep.OnPlayerTurn -= OnPlayerTurn;

            m_cardPlayed.AddRange( cards );
            Debug.Log
                ( "SchemingPhase::OnStepCompleted m_cardPlayed.Count " + m_cardPlayed.Count
                );
            // This must be false before the next launch runs, or that launch's guard would skip
            // it.
            m_StepStarted = false;

            // Example with 4 steps: after step 3 ends the index becomes 4, LaunchNextStep returns
            // false, and the index is parked at -1 before completion is raised.
            if( !LaunchNextStep() )
            {
                m_Round.CurrentStepIndex = -1;
                RaisePhaseCompleted();
                MonoSingleton<Game>.Instance.Logic.HUDManager.ExtraElementScreen.HideExpandButton();
                CameraUtils.GameplayCamera.SaveSchemingCurrentView();
            }
        }

        private void AddCardPlayedToDebugLog( List<ActionData> cards )
        {
            for( int i = 0; i < cards.Count; ++i )
            {
                ActionData action = cards[i];
                if( action == null ) continue;
            }
        }

        private void LaunchCurrentStep()
        {
            Debug.Log
                ( "SchemingPhase::LaunchCurrentStep"
                );
            // Runs as a coroutine on Logic, so the step starts at the end of the current frame
            // rather than inside this call.
            MonoSingleton<Game>.Instance.Logic.StartCoroutine( LaunchCurrentStepBufferCoroutine() );
        }

        private IEnumerator LaunchCurrentStepBufferCoroutine()
        {
            Debug.Log
                ( "SchemingPhase::LaunchCurrentStepBufferCoroutine"
                );
            yield return new WaitForEndOfFrame();
            LaunchCurrentStepAfterBuffer();
        }

        private void LaunchCurrentStepAfterBuffer()
        {
            Debug.Log
                ( "SchemingPhase::LaunchCurrentStepAfterBuffer"
                );
            // Pausing or a transition during the wait drops this launch without setting
            // m_StepStarted, leaving ResumeGame to queue it again; m_StepStarted also keeps a
            // second queued launch from running the same step twice.
            if( MonoSingleton<Game>.Instance.Logic.m_GameIsPaused || m_StepStarted || MonoSingleton<Game>.Instance.Logic.BackgroundTransitionState == GameLogic.EBackgroundTransitionState.InTransition ) return;

            m_StepStarted = true;
            MonoSingleton<Game>.Instance.Logic.GameReplayer.AddNewStep();
            Debug.Log
                ( "SchemingPhase::LaunchCurrentStepAfterBuffer register to OnStepEnded"
                );
            // Subscribed before the step executes, so turns and the end reported during Execute
            // are caught.
            m_Round.CurrentStep.OnStepEnded += OnStepCompleted;
            m_Round.CurrentStep.OnPlayerTurn += OnPlayerTurn;

            // When standby players must ride in, the step waits for their spawn and runs from the
            // callback; character tweaks are applied there once the spawn ends.
            if( SpawnPlayerIfNeeded( () =>
            {
                ProcessCharacterTweak();
                LaunchStepPhase( m_Round.CurrentStepType ); } ) )
            {
                return;
            }

            ProcessCharacterTweak();

            LaunchStepPhase( m_Round.CurrentStepType );
        }

        private void OnPlayerTurn( ECharacter character )
        {
            Debug.Log
                ( "SchemingPhase::OnPlayerTurn " + character
                );
            RaiseSchemingPhasePlayerTurn( character );
        }

        private bool LaunchNextStep()
        {
            Debug.Log
                ( "SchemingPhase::LaunchNextStep"
                );
            m_Round.CurrentStepIndex++;
            if( m_Round.CurrentStepIndex >= m_Round.StepCount ) return false;
     
            RaisePreSchemingPhaseStepChanged( m_Round.CurrentStepType );
            RaiseSchemingPhaseStepChanged( m_Round.CurrentStepType );

            LaunchCurrentStep();

            return true;
        }

        private bool SpawnPlayerIfNeeded( System.Action callback )
        {
            Debug.Log
                ( "SchemingPhase::SpawnPlayerIfNeeded"
                );
            // Collects standby players whose scheduled entry point has been reached or passed.
            // Example in round 2, step 1: an entry at round 1, or at round 2 step 0 or 1,
            // qualifies; round 2 step 2 does not.
            List<PlayerEntity> missingPlayers = new List<PlayerEntity>();
            foreach( var character in MonoSingleton<Game>.Instance.Logic.StandbyPlayers )
            {
                if( character.Setup == null ) continue;
                if( character.Setup.roundIndex < MonoSingleton<Game>.Instance.Logic.CurrentRoundIndex ||
                    (character.Setup.roundIndex == MonoSingleton<Game>.Instance.Logic.CurrentRoundIndex && character.Setup.roundStepIndex <= MonoSingleton<Game>.Instance.Logic.CurrentStepIndex) )
                {
                    missingPlayers.Add( character );
                }
            }

            if( missingPlayers.Count == 0 ) return false;

            CameraUtils.GameplayCamera.ForceCameraFocus( MonoSingleton<Game>.Instance.Logic.Train.LastWagonIndex, ECameraDepthLayer.Mid, EWagonHeightLayer.None );

            // The callback is handed to the spawn coroutine, which runs on Game rather than Logic;
            // true tells the caller not to run the step itself.
            MonoSingleton<Game>.Instance.StartCoroutine( MonoSingleton<Game>.Instance.Logic.SpawnPlayersOnHorse( missingPlayers, callback ) );

            return true;
        }

        private void ProcessCharacterTweak()
        {
            Debug.Log
                ( "SchemingPhase::ProcessCharacterTweak"
                );
            if( MonoSingleton<Game>.Instance.Setup.GameMode != EGameMode.Story ) return;

            List<CharacterTweak> profilesList = MonoSingleton<Game>.Instance.Logic.Rounds[MonoSingleton<Game>.Instance.Logic.CurrentRoundIndex].StoryRoundSetup.characterTweaks;
            // Every tweak whose stepIndex matches the current step is applied, so one step may
            // tweak several characters.
            for( int i = 0; i < profilesList.Count; i++ )
            {
                if( profilesList[i].stepIndex == MonoSingleton<Game>.Instance.Logic.CurrentStepIndex )
                {
                    PlayerEntity player = MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter( (ECharacter)profilesList[i].character, false );
                    player.ApplyCharacterTweaks( profilesList[i] );
                }
            }
        }

        private void LaunchStepPhase( ERoundStepType stepType )
        {
            Debug.Log
                ( "SchemingPhase::LaunchStepPhase " + stepType
                );
            // Portraits are reordered from the round's starting player on every step; the flag is
            // true only in the first round.
            MonoSingleton<Game>.Instance.Logic.HUDManager.Portraits.ReorderPlayerPortraits( MonoSingleton<Game>.Instance.Logic.RoundStartingPlayerIndex, MonoSingleton<Game>.Instance.Logic.CurrentRoundIndex == 0 );
            if( MonoSingleton<Game>.Instance.Setup.IsOnline )
            {
                if( stepType == ERoundStepType.Tunnel && !m_DelayExecuteStep )
                {
                    m_DelayExecuteStep = true;
                }
                else if( stepType != ERoundStepType.Tunnel && m_DelayExecuteStep )
                {
                    m_DelayExecuteStep = false;
                }
            }
            m_Round.CurrentStep.Execute();
        }

        private void RaisePreSchemingPhaseStepChanged( ERoundStepType stepType )
        {
            Debug.Log
                ( "SchemingPhase::RaisePreSchemingPhaseStepChanged " + stepType
                );
            if( OnPreSchemingPhaseStepChanged != null )
            {
                OnPreSchemingPhaseStepChanged( stepType );
            }
        }
        private void RaiseSchemingPhaseStepChanged( ERoundStepType stepType )
        {
            Debug.Log
                ( "SchemingPhase::RaiseSchemingPhaseStepChanged " + stepType
                );
            if( OnSchemingPhaseStepChanged != null )
            {
                OnSchemingPhaseStepChanged( stepType );
            }
        }

        private void RaiseSchemingPhasePlayerTurn( ECharacter character )
        {
            Debug.Log
                ( "SchemingPhase::RaiseSchemingPhasePlayerTurn " + character
                );
            if( OnSchemingPlayerTurn != null )
            {
                OnSchemingPlayerTurn( character );
            }
        }
        private void RaisePhaseCompleted()
        {
            Debug.Log
                ( "SchemingPhase::RaisePhaseCompleted"
                );
            if( OnSchemingPhaseCompleted != null )
            {
                OnSchemingPhaseCompleted( m_cardPlayed );
            }
        }
    }
}
