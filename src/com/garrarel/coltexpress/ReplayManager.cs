/*
 * Records and replays player actions stored in ReplayData as a list of rounds, each a list of
 * steps, each a list of ActionData. Recording calls Initialize and then the Add methods, which
 * append to the last round and last step and create missing levels with a warning. Replaying by
 * name loads the gameplay scene and then asks Game to build replay logic and load the file.
 * LaunchReplay without arguments subscribes to every round and starts the game, feeding each
 * round's recorded actions to replay agents as the round starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;
using Object = UnityEngine.Object;

namespace com.garrarel.coltexpress
{
	public class ReplayManager
	{
		private ReplayData m_data;

		public event Action OnReplayCompleted;
		
		public ReplayData Data
		{
			get
			{
				return m_data;
			}
		}

		public Action<ActionData> OnPlayedCard;
		
		public string m_replayToLoad;
		
		public ReplayManager()
		{
			m_data = new ReplayData();
		}
		
		/// <summary>
		/// The Add methods append to m_data.Actions, so this list has to exist before recording
		/// begins.
		/// </summary>
		public void Initialize()
		{
			m_data.Actions = new List<List<List<ActionData>>>();
		}
		
		/// <summary>
		/// Clears and drops the action lists but keeps m_data, so Initialize can start a new
		/// recording.
		/// </summary>
		public void Finalize()
		{
			if( m_data != null )
			{
				if( m_data.Actions != null )
				{
					m_data.Actions.Clear();
				}
				m_data.Actions = null;
			}
		}
		
		/// <summary>
		/// Handlers are attached to every round before StartGame, so the first round's start is
		/// seen too.
		/// </summary>
		public void LaunchReplay()
		{
			for (int i = 0; i < MonoSingleton<Game>.Instance.Logic.Rounds.Count; i++)
			{
				MonoSingleton<Game>.Instance.Logic.Rounds[i].OnRoundStarted += OnRoundStarted;
				MonoSingleton<Game>.Instance.Logic.Rounds[i].OnRoundEnded += OnRoundEnded;
			}

			MonoSingleton<Game>.Instance.Logic.StartGame();
		}
		
		private void OnRoundStarted(Round r)
		{
			// Unsubscribes so each round replays its actions once.
			r.OnRoundStarted -= OnRoundStarted;

			// Actions are indexed by the current round index, so the recorded rounds must line up
			// with Logic.Rounds.
			List<List<ActionData>> actions = m_data.Actions[ MonoSingleton<Game>.Instance.Logic.CurrentRoundIndex ];
			for( int i = 0; i < actions.Count; ++i )
			{
				List<ActionData> action = actions[ i ];
				for( int j = 0; j < action.Count; j++ )
				{
					ActionData e = action[ j ];

					PlayerEntity player = MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(e.Owner, false );

					// The as-cast gives null for an agent that is not AgentReplay, and the call
					// below is then skipped.
					AgentReplay agent = player ? player.Agent as AgentReplay : null;

					if( agent != null )
					{
						agent.OnPlayedCard(e);
					}
				}
			}
		}

		private void OnRoundEnded(Round r)
		{
			r.OnRoundEnded -= OnRoundEnded;
		}
		
		public void AddNewRound()
		{
			m_data.Actions.Add( new List<List<ActionData>>() );
		}
		
		public void AddNewStep()
		{
			AddNewStep( new List<ActionData>() );
		}
		
		/// <summary>
		/// Appends a step to the last round; with no round yet, one is created first.
		/// </summary>
		public void AddNewStep( List<ActionData> actions )
		{
			if( m_data.Actions.Count == 0 )
			{
				Debug.LogWarning("ReplayManager - No round existed. A round had to be created to add the list of actions.");
				AddNewRound();
			}
			
			m_data.Actions[m_data.Actions.Count -1].Add(actions);
		}
		
		public void AddNewAction( IEnumerable<ActionData> actions )
		{
			foreach( ActionData action in actions )
			{
				AddNewAction(action);
			}
		}
		
		/// <summary>
		/// On an empty record, the call creates a round, then a step inside it, then stores the
		/// action, giving one round with one step holding one action.
		/// </summary>
		public void AddNewAction( ActionData action )
		{
			if( m_data.Actions.Count == 0 )
			{
				Debug.LogWarning("ReplayManager - No round existed. A round had to be created for action of type " + action.ActionType );
				AddNewRound();
			}
			
			// currentRound is the same list that AddNewStep appends to, so after that call its
			// last entry is the new step.
			List<List<ActionData>> currentRound = m_data.Actions[m_data.Actions.Count-1];		
			
			if( currentRound.Count == 0 )
			{
				Debug.LogWarning("ReplayManager - No step existed in the last round. A step had to be created for action of type " + action.ActionType );
				AddNewStep();
			}
			
			currentRound[currentRound.Count-1].Add(action);
		}
		
		private void RaiseOnReplayComplete()
		{
			if( OnReplayCompleted != null )
			{
				OnReplayCompleted();
			}
		}

		#region Cheats

		// Cheat functions
		// Do not remove the annotation

		[Cheat("Replayer", "Save replay", false)]
		static private void SaveReplayCheat()
		{
			MonoSingleton<Game>.Instance.Logic.SaveReplay();
		}

		[Cheat("Replayer", "Save replay", true)]
		static private bool SaveReplayCheatValidation()
		{
			return MonoSingleton<Game>.Instance.GameIsRunning;
		}

		[Cheat("Replayer", "Launch replay", false)]
		static private void LaunchGameReplayCheat(string name)
		{
			// A fresh instance is used; the static ScreenManager events it subscribes to keep it
			// reachable until its handlers unsubscribe.
			new ReplayManager().LaunchReplay(name);
		}

		[Cheat("Replayer", "Launch replay", true)]
		private bool LaunchGameReplayCheatValidation()
		{
			return !MonoSingleton<Game>.Instance.GameIsRunning;
		}

		#endregion

		/// <summary>
		/// Loads the gameplay scene and launches the given replay once it is loaded
		/// </summary>
		/// <param name="replayName"></param>
		public void LaunchReplay(string replayName)
		{
			// Null or empty names return without loading anything.
			if( string.IsNullOrEmpty( replayName ) )
				return;

			m_replayToLoad = replayName;
			
			RData data = ESceneMap.Value[ EScene.Gameplay ];
			
			ScreenManager.OnLevelChanged += OnGameplaySceneLoaded;
			ScreenManager.OnScreenAnimationInDone += OnTransitionInDone;

			ScreenManager.Instance.ChangeLevel(data);
		}

		private void OnGameplaySceneLoaded(string newScene)
		{
			ScreenManager.OnLevelChanged -= OnGameplaySceneLoaded;

			MonoSingleton<Game>.Instance.CreateReplayLogic();
			MonoSingleton<Game>.Instance.Logic.LoadAndLaunchReplay(m_replayToLoad);
		}

		/// <summary>
		/// Runs for every screen whose in-animation ends; only the default transition screen
		/// unsubscribes and swaps the menus for the loading screen.
		/// </summary>
		private void OnTransitionInDone( RData aTriggeringScreenRData, UIScreen aTriggeringScreen )
		{
			RDataAndLayer screenRdataAndLayer = EScreenMap.Value[ EScreen.DefaultTransition ];
			if( aTriggeringScreenRData.Equals( screenRdataAndLayer.m_Screen ) )
			{
				ScreenManager.OnScreenAnimationInDone -= OnTransitionInDone;

				MonoSingleton<Game>.Instance.ShowScreen(EScreen.GameLoadingScreen);
				MonoSingleton<Game>.Instance.HideScreen(EScreen.MenuTopScreen);
				MonoSingleton<Game>.Instance.HideScreen(EScreen.MainMenuScreen);
			}
		}
	}
}
