/*
 * Runs one match of the train game inside Unity, from setup through the round loop to teardown.
 * CreateGame, or StartGameReplaySetup for a replay, builds the GameData, managers, rounds, HUD,
 * background, train and characters through a chain of coroutines, and StartGame then shows the
 * first round popup. Each round goes through SetupRound, then TriggerSchemingPhase, then
 * LaunchCurrentRound and Round.Execute, and this component's public events relay the round's own
 * events. OnRoundEnded returns the played cards, advances the round's starting seat and either
 * sets up the next round or ends the game. Nearly all match state lives in the private GameData,
 * which the properties read through and the replay snapshot holds by reference; DestroyGame tears
 * everything down through Finalize.
 */
namespace com.garrarel.coltexpress
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.Serialization.Formatters.Binary;
	using System.IO;
	using UnityEngine;
	using DG.Tweening;
	using BelmeZa;
	using BelmeZa.AtlasMaker;
	using allalor.coltexpress.Tutorial;
	using com.garrarel.coltexpress.templates.Card;
	using com.garrarel.coltexpress.templates.Character;
	using com.garrarel.coltexpress.templates.Loot;
	using com.garrarel.coltexpress.templates.Rounds;
	using com.garrarel.coltexpress.templates.Story;
	using com.garrarel.coltexpress.templates.Train;
	using com.garrarel.coltexpress.templates.Tutorial;

	/// <summary>
	/// Scene component that owns the match state and drives the round loop. Several methods reach
	/// HUDManager and Desperados through MonoSingleton&lt;Game&gt;.Instance.Logic rather than
	/// through their own members, so they depend on Game's Logic being set when they run.
	/// </summary>
	[Serializable]
	public class GameLogic : MonoBehaviour
	{
		/// <summary>
		/// Each event is raised through a null-checked helper below. RoundStarted, ActionCompleted
		/// and the two step events relay the current Round's own events, subscribed in
		/// OnRoundStarted(Round) and removed again in OnRoundEnded.
		/// </summary>
		public event Action OnGameStarted;
		public event Action<Round> RoundStarted;
		public event Action<Round> OnStartOfRoundEventPhaseCompleted;
		public event Action<Round> RoundEnded;
		public event Action<ActionData> ActionCompleted;
		public event Action<ERoundStepType> OnPreStepChanged;
		public event Action<ERoundStepType> OnStepChanged;
		public event Action OnGameEnded;
		/// <summary>
		/// Only PauseGame sets this, and only offline. ResumeGame clears it and then resumes the
		/// current round.
		/// </summary>
		public bool m_GameIsPaused { get; private set; }

		public GameObject	m_TrainPrefab;
		public GameObject	m_BackgroundPrefab;

		private bool							m_isReplayMode;
		/// <summary>
		/// A cached yield value reused by the loading coroutines, so a frame wait does not allocate
		/// each time. It is created in Awake, so no setup coroutine may run before Awake has.
		/// </summary>
		private WaitForEndOfFrame				WaitForEndOfFrame;

		/// <summary>
		/// m_ReplaySnapshot is created once in Awake and reused by every game, and each setup
		/// points its Data at the new GameData. m_beginOfGameSnapshot keeps the state taken just
		/// before StartGame, and SaveReplay writes it.
		/// </summary>
		private ReplaySnapshot					m_ReplaySnapshot;
		private GameSnapshot					m_beginOfGameSnapshot;

		/// <summary>
		/// Holds the players, rounds, indexes and mode of the current match. Most public properties
		/// below read straight through it, so reading them before the first Initialize throws
		/// NullReferenceException.
		/// </summary>
		private GameData						Data;
		/// <summary>
		/// ShowWinnerScreen sets this just before quitting to the result screen. Finalize reads it
		/// and tells the online lobby that the player left only when the game did not reach that
		/// point.
		/// </summary>
		private bool							m_gameIsOver;
		/// <summary>
		/// The selection passed to CreateGame. GenerateCharacterInfos uses it once, for an offline
		/// classic game, and then sets it to null.
		/// </summary>
		private List<CharacterSelectionInfo>	m_CharacterSelectionInfo;
		private string							m_actionLogPath;
		private string							m_dateGameLaunch;

		public ReplayManager		GameReplayer { get; private set; }
		public Train				Train { get; private set; }
		public BackgroundAnimator	BackgroundAnimator { get; private set; }
		private RoundCardsMechanics	RoundCardsMechanics { get; set; }
		public HorseManager			HorseManager { get; private set; }
		public bool					DidShotHappenInTurn { get; set; }
		public bool					IsRunning { get { return Data.IsRunning; } }

		/// <summary>
		/// Maps the setup's story type to its localization section. A story type with no case here
		/// throws ArgumentOutOfRangeException, so the setup must hold a story template of one of
		/// these types when this is read.
		/// </summary>
		public ELocalizationSection CurrentStoryLocalizationSection
		{
			get
			{
				EStoryType storyType = (EStoryType)MonoSingleton<Game>.Instance.Setup.StoryTemplate.storyType;
				switch (storyType)
				{
					case EStoryType.BelleStory:
						return ELocalizationSection.StoryBelle;
					case EStoryType.CheyenneStory:
						return ELocalizationSection.StoryCheyenne;
					case EStoryType.Tutorial:
						return ELocalizationSection.Tutorial;
					case EStoryType.TucoStory:
						return ELocalizationSection.StoryTuco;
					case EStoryType.DocStory:
						return ELocalizationSection.StoryDoc;
					case EStoryType.DjangoStory:
						return ELocalizationSection.StoryDjango;
					case EStoryType.GhostStory:
						return ELocalizationSection.StoryGhost;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// The shared pile of action cards played during a round. At each round end
		/// ReturnCardsToPlayers draws every card out of it and back into the owners' decks.
		/// Initialize and replay setup replace it, and DestroyGame sets it to null.
		/// </summary>
		public CommonDeck		CardPlayed { get; private set; }
		/// <summary>
		/// Characters holds every instantiated controller. Desperados, Marshal and Deputies index
		/// the same objects by role. InstantiateCharacters fills all four, and DestroyCharacters
		/// destroys them through Characters.
		/// </summary>
		public List<BaseController> Characters { get; private set; }
		public Dictionary<ECharacter, DesperadoController> Desperados { get; private set; }
		public MarshalController Marshal { get; set; }
		public List<DeputyController> Deputies { get; private set; }
		public HUDManager			HUDManager { get; private set; }

		public ReplaySnapshot		ReplaySnapshot { get { return m_ReplaySnapshot; } }

		public States				State {  get; set; }
		public int					CurrentStepIndex { get { return CurrentRound != null ? CurrentRound.CurrentStepIndex : -1; } }

		/// <summary>
		/// Players are the active players on the train, and StandbyPlayers are created players who
		/// have not arrived yet. SpawnPlayersOnHorse, and the story setup for players not riding
		/// in, move players from the second list to the first.
		/// </summary>
		public List<PlayerEntity>	Players { get { return Data.Players; } }
		/// <summary>
		/// CreateGamePlayers appends local ids to this list in creation order, so an online game
		/// holds them last selection first.
		/// </summary>
		public List<int>			PlayersPlayingOrder { get { return Data.PlayersPlayingOrder; } set { Data.PlayersPlayingOrder = value; } }
		public List<PlayerEntity>	StandbyPlayers { get { return Data.PlayersOnStanby; } }
		public int					StartingPlayerIndex { get { return Data.StartingPlayerIndex; } }
		public int					CurrentPlayerIndex { get { return Data.CurrentPlayerIndex; } set { Data.CurrentPlayerIndex = value; } }
		public TChapter				CurrentChapter { get { return Data.CurrentChapter; } }
		/// <summary>
		/// Returns null when the index is outside the player list.
		/// </summary>
		public PlayerEntity			CurrentPlayer { get { return CurrentPlayerIndex >= 0 && CurrentPlayerIndex < Data.Players.Count ? Data.Players[CurrentPlayerIndex] : null; } }
		public int					PlayerCount { get { return Data.PlayerCount; } }
		public int					HumanPlayerCount { get { return Data.Players.Count(p => !p.IsAI); } }
		public int					AIPlayerCount { get { return Data.Players.Count(p => p.IsAI); } }
		/// <summary>
		/// IncrementFirstPlayerIndex advances this seat after each round, wrapping at PlayerCount.
		/// </summary>
		public int					RoundStartingPlayerIndex { get { return Data.RoundStartingPlayerIndex; } }
		public List<Round>			Rounds { get { return Data.Rounds; } }
		public int					CurrentRoundIndex { get { return Data.CurrentRoundIndex; } }
		/// <summary>
		/// True only when the current round is the last one in Rounds.
		/// </summary>
		public bool					IsLastRound { get { return Data.CurrentRoundIndex == Data.Rounds.Count - 1; } }
		public Round				CurrentRound { get { return Data.CurrentRound; } }

		public enum EBackgroundTransitionState
		{
			Ready,
			InTransition,
		}
		public EBackgroundTransitionState BackgroundTransitionState;

		private bool m_ReadyToLaunchSchemingPhase;

		/// <summary>
		/// Every created player, standby or active, in seat order. The classic setup rotates it so
		/// the starting player is first, and replay setup reorders it to the saved order.
		/// SpawnPlayersOnHorse orders Players by it, and the character, deck, loot and card-return
		/// code walks it.
		/// </summary>
		public List<PlayerEntity> AllPlayers;

		/// <summary>
		/// Searches the standby list, not Players, comparing with ==. It returns -1 when the player
		/// is not there. The classic setup clears the standby list before the riders spawn, so
		/// after that this returns -1.
		/// </summary>
		public int GetPlayerIndex(Player aPlayer)
		{
			for (int i = 0; i < Data.PlayersOnStanby.Count; i++)
			{
				if (Data.PlayersOnStanby[i] == aPlayer)
					return i;
			}

			return -1;
		}

		#region events

		/// <summary>
		/// Each Raise helper checks for subscribers before invoking, because invoking an event that
		/// has no handlers throws NullReferenceException.
		/// </summary>
		private void RaiseOnGameStarted()
		{
			if (OnGameStarted != null) 
				OnGameStarted();
		}
			
		private void RaiseRoundStarted(Round r)
		{
			if (RoundStarted != null) RoundStarted(r);
		}

		private void RaiseOnStartOfRoundEventPhaseCompleted(Round r)
		{
			if (OnStartOfRoundEventPhaseCompleted != null)
				OnStartOfRoundEventPhaseCompleted(r);
		}

		private void RaiseRoundEnded(Round r)
		{
			if (RoundEnded != null) RoundEnded(r);
		}

		private void RaiseActionCompleted(ActionData data)
		{
			if (ActionCompleted != null) ActionCompleted(data);
		}

		private void RaiseOnPreStepChanged(ERoundStepType stepType)
		{
			if (OnPreStepChanged != null) OnPreStepChanged(stepType);
		}

		private void RaiseOnStepChanged(ERoundStepType stepType)
		{
			if (OnStepChanged != null) OnStepChanged(stepType);
		}

		/// <summary>
		/// Updates the HUD and plays a turn sound for the character whose turn begins. For humans,
		/// aAgain is passed to the your-turn message. For anyone else it starts the HUD timer on
		/// CurrentPlayer. OnActionPlayerTurn and OnSchemingPlayerTurn both pass false.
		/// </summary>
		public void RaiseOnPlayerTurn(ECharacter character, bool aAgain)
		{
			Debug.Log("GameLogic::RaiseOnPlayerTurn " + character + " " + aAgain);
			// Any character other than None must be a key of Desperados, or the lookup below
			// throws KeyNotFoundException.
			if (character == ECharacter.None)
				return;

			// For human players during scheming, the draw-cards button is enabled unless they have
			// SpiritGuide. AI turns always disable it and hide the card underglow.
			if (MonoSingleton<Game>.Instance.Logic.Desperados[character].Player.IntelligenceLevel == EPlayerIntelligenceLevel.Human)
			{
				if (MonoSingleton<Game>.Instance.Logic.CurrentRound.CurrentPhase == ERoundPhase.Scheming)
				{
					if (!MonoSingleton<Game>.Instance.Logic.Desperados[character].AttributeSystem.HasAttribute(ECharacterAttribute.SpiritGuide))
					{
						MonoSingleton<Game>.Instance.Logic.HUDManager.EnableDrawCardsButton();
					}
					else
					{
						MonoSingleton<Game>.Instance.Logic.HUDManager.DisableDrawCardsButton();
					}

					MonoSingleton<Game>.Instance.Logic.HUDManager.ShowCardUnderglow();
				}
				// The your-turn message and sound are shown in both phases. The draw-cards button
				// and the underglow change only during scheming.
				HUDManager.ShowMessageYourTurn(aAgain);
				MonoSingleton<SoundManager>.Instance.PlaySound("UI_Game_YourTurn");
			}
			else
			{
				MonoSingleton<Game>.Instance.Logic.HUDManager.DisableDrawCardsButton();
				MonoSingleton<Game>.Instance.Logic.HUDManager.HideCardUnderglow();
				MonoSingleton<SoundManager>.Instance.PlaySound("UI_Game_TurnAI");

				if(aAgain)
				{
					HUDManager.StartTimer(CurrentPlayer);
				}
			}
		}

		private void RaiseGameEnded()
		{
			if (OnGameEnded != null) OnGameEnded();
		}

		#endregion

		//---------------------------------------------

		protected void Awake()
		{
			// Creates the objects that every later game on this component reuses. Initialize and
			// StartGameReplaySetup both assume m_ReplaySnapshot already exists.
			WaitForEndOfFrame = new WaitForEndOfFrame();
			m_ReplaySnapshot = new ReplaySnapshot();
		}

		private void OnApplicationQuit()
		{
		}

		private void OnDestroy()
		{
		}

		/// <summary>
		/// Entry point for a new classic or story game. It returns before setup finishes, because
		/// Initialize only starts GameSetupCoroutine. OnGameStarted fires later, when StartGame
		/// runs.
		/// </summary>
		public void CreateGame(List<CharacterSelectionInfo> aInfo)
		{
			Debug.Log("GameLogic.CreateGame()");
			if (ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.MenuTopScreen].m_Screen))
			{
				MonoSingleton<Game>.Instance.HideScreen(EScreen.MenuTopScreen);
			}

			// Restarts the random object count, which StartGameReplaySetup restarts in the same
			// way before it builds a saved game.
			RandomUtils.ResetObjCount();

			m_CharacterSelectionInfo = aInfo;
			if (MonoSingleton<Game>.Instance.Setup.GameMode == EGameMode.Story)
				MonoSingleton<TutorialManager>.Instance.Initialize();
			Initialize();
		}

		/// <summary>
		/// Resets the per-game flags and containers, creates the managers and the AI evaluators,
		/// copies the game mode from setup and hands off to GameSetupCoroutine. The five-slot
		/// Rounds list made here is replaced later by CreateRounds.
		/// </summary>
		private void Initialize()
		{
			Debug.Log("GameLogic::Initialize() -------------> L665");
			MonoSingleton<SoundManager>.Instance.SetAudioListenerParent(CameraUtils.GameplayCamera.transform);
			m_isReplayMode = false;
			m_gameIsOver = false;
			// Finalize calls Data.Reset instead of dropping Data, so after the first game the same
			// GameData object is reused here.
			if (Data == null)
			{
				Data = new GameData();
				Data.Rounds = new List<Round>(5);
			}

			Characters = new List<BaseController>();
			CardPlayed = new CommonDeck();

			GameReplayer = new ReplayManager();

			// The replay snapshot reads this same GameData object when it takes a snapshot and
			// writes into it when it restores one.
			m_ReplaySnapshot.Data = Data;

			Debug.Log("Begin by instantiating all managers required for a game");
			CreateManagers();

			Debug.Log("Load conditions for AI");
			CardEvaluator.Initialize();
			ActionEvaluator.Initialize();
			
			// This must be set before GameSetupCoroutine starts, because that coroutine picks the
			// story or the classic loading path from Data.GameMode.
			Data.GameMode = MonoSingleton<Game>.Instance.Setup.GameMode;

			StartCoroutine(GameSetupCoroutine());
		}

		/// <summary>
		/// Builds a day-month-year_hour h minute.second stamp from local time. Each field is an int
		/// joined without padding, so single-digit values take one character.
		/// </summary>
		public static string GetDateString()
		{
			DateTime date = DateTime.Now;
			return date.Day + "-" + date.Month + "-" + date.Year + "_" + date.Hour + "h" + date.Minute + "." + date.Second;
		}

		/// <summary>
		/// Locks camera input and focuses wagon 0, then yields a zero-second wait so the method can
		/// be chained as a coroutine.
		/// </summary>
		public IEnumerator EndOfGameAnimation()
		{
			Debug.Log("GameLogic.EndOfGameAnimation()");
			CameraUtils.GameplayCamera.BlockAllCameraInput();
			CameraUtils.GameplayCamera.FocusTarget.SetCameraFocus(0);
			yield return new WaitForSeconds(0f);
		}

		/// <summary>
		/// Tears the match down. All tweens are killed first, so none keeps animating objects that
		/// are about to be destroyed. Finalize then destroys the scene and the game state, after
		/// which game screens are hidden, multitouch is blocked, AllPlayers is cleared, Data is
		/// stopped, the played-card pile is dropped and the lobby's game events are cleared.
		/// </summary>
		public IEnumerator DestroyGame()
		{
			//Stop DOTween
			DOTween.Clear(false);
			DOTween.KillAll(false);


			// Finalize yields frames, so the cleanup below waits until it has fully finished.
			yield return Finalize();
			MonoSingleton<Game>.Instance.HideScreen(EScreen.TutorialScreen);
			MonoSingleton<allalor.coltexpress.input.InputManager>.Instance.BlockMultitouch();
			BelmeZa.ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.TutorialScreen].m_Screen);
			MonoSingleton<Game>.Instance.HideScreen(EScreen.AchievementScreen);
			
			AllPlayers.Clear();
			Data.StopGame();
			CardPlayed = null;

			MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.ClearGameEvents();
		}

		private void PostActionLog()
		{
			try
			{
				if (string.IsNullOrEmpty(m_actionLogPath))
					return;

				if (CommunicationLog.IsFileAlreadySent(m_actionLogPath))
					return;

				string url = "ActionLog/";
				if (MonoSingleton<Game>.Instance.Setup.IsOnline)
				{
					url += "Online/" + MonoSingleton<DoWOnlineManager>.Instance.Persistence.CurrentGameDetails.game_id.ToString() + "/";
				}
				else
				{
					url += "Offline";
				}


				StartCoroutine(CommunicationLog.PostFiles(m_actionLogPath, url));
			}
			catch (Exception e)
			{
				Debug.LogError(e.Message);
			}
		}

		/// <summary>
		/// Leaves the online game only when online and connected, with a connected player of
		/// positive id, and before the result screen. It then destroys the cards and runs
		/// GameUnloadingCoroutine, which still needs the HUD, train and characters. After that it
		/// finalizes the replayer and clears the players, rounds, managers, background, train and
		/// desperados before resetting Data.
		/// </summary>
		private IEnumerator Finalize()
		{
			Debug.Log("GameLogic::Finalize()");
			if (MonoSingleton<Game>.Instance.Setup.IsOnline && MonoSingleton<NetworkChecker>.Instance.IsConnected && MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer != null && MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.w_w_w_id > 0 && !m_gameIsOver)
			{
				MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.LeaveGame();
			}

			MonoSingleton<CardManager>.Instance.DestroyAllCards();
			
			yield return GameUnloadingCoroutine();

			Debug.Log("Finalize game replayer");
			GameReplayer.Finalize();

			Debug.Log("destroy all players");
			DestroyGamePlayers();
			
			Debug.Log("destroy round card");
			DestroyRoundTemplates();
			DestroyRounds();
			
			GameAction.ClearAllGameActionsEventListeners();
			
			DestroyManagers();

			TutorialPointerTarget.ClearAllTutorialPointerTargets();
			
			Debug.Log("Destroy Background");
			// Each scene object is destroyed only if set, and its field is then cleared so that no
			// later code sees a stale reference.
			if(BackgroundAnimator != null)
			{
				BackgroundAnimator.OnTunnelEntryEnded += BackgroundAnimator_OnTunnelEntryEnded;
				BackgroundAnimator.OnTunnelExitEnded += BackgroundAnimator_OnTunnelExitEnded;
				Destroy(BackgroundAnimator.gameObject);
				BackgroundAnimator = null;
			}

			Debug.Log("Destroy the train");
			if (Train != null)
			{
				Destroy(Train.gameObject);
				Train = null;
			}

			Debug.Log("Destroy all desperados");
			var iter = Desperados.Keys;
			// Walks indices 0 to n-1, where n is the number of ECharacter names, and casts each
			// index to a character.
			for (int i = 0; i < System.Enum.GetNames(typeof(ECharacter)).Length; i++)
			{
				
				// Skips enum indexes that have no entry. It also skips entries whose object
				// DestroyCharacters has already destroyed, because Unity's null comparison reports
				// destroyed objects as null.
				if (Desperados.ContainsKey((ECharacter)i) && Desperados[(ECharacter)i] != null)
				{
					Debug.Log("Destroy Desperado : " + Desperados[(ECharacter)i].name);
					DestroyImmediate(Desperados[(ECharacter)i].gameObject);
					Desperados[(ECharacter)i] = null;

					UnityEngine.Debug.Log("destroy desperado " + (ECharacter)i);
				}
			}
			Debug.Log("Clear Desperado");
			Desperados.Clear();
			Data.Reset();

			ObjectiveMarkerCreator.ClearAllObjectiveMarkers();
			CameraUtils.ClearAllCameras();
		}


		#region Getters (helper)

		/// <summary>
		/// No bounds check is made, so an index outside Players throws ArgumentOutOfRangeException.
		/// </summary>
		public PlayerEntity GetPlayerAtIndex(int index)
		{
			return Data.Players[index];
		}

		/// <summary>
		/// Returns null for an empty player list or an index that IsBetweenInclusive rejects.
		/// CurrentPlayer makes the same lookup with plain comparisons.
		/// </summary>
		public PlayerEntity GetCurrentPlayer()
		{
			return Data.Players.Count == 0 || !Data.CurrentPlayerIndex.IsBetweenInclusive(0, Data.Players.Count) ? null : Data.Players[Data.CurrentPlayerIndex];
		}

		/// <summary>
		/// Searches the active players first, then the standby ones only when includeStandBy is
		/// true, and returns the first match or null. The first loop runs Data.PlayerCount times
		/// over Players, so it relies on PlayerCount not exceeding Players.Count.
		/// </summary>
		public PlayerEntity GetPlayerWithCharacter(ECharacter character, bool includeStandBy = false)
		{
			for (int i = 0; i < Data.PlayerCount; i++) if (Data.Players[i].Data.Character == character) return Data.Players[i];
			if (!includeStandBy) return null;
			for (int i = 0; i < Data.PlayersOnStanby.Count; i++) if (Data.PlayersOnStanby[i].Data.Character == character) return Data.PlayersOnStanby[i];
			return null;
		}


		/// <summary>
		/// FindIndex returns -1 when no active player has the id.
		/// </summary>
		public int GetIndexOfPlayerWithId(int localId)
		{
			return Players.FindIndex(x => x.PlayerLocalId == localId);
		}

		public PlayerEntity GetPlayerWithId(int localId)
		{
			return Players.Find(x => x.PlayerLocalId == localId);
		}

		#endregion

		/// <summary>
		/// OnRoundEnded calls this once per round, so each new round starts one seat further round
		/// the table.
		/// </summary>
		private void IncrementFirstPlayerIndex()
		{
			Data.RoundStartingPlayerIndex++;
			// Wraps around the table. With three players, index 2 becomes 0.
			if (Data.RoundStartingPlayerIndex >= PlayerCount) Data.RoundStartingPlayerIndex = 0;
		}

		/// <summary>
		/// True when the player with this id sits at CurrentPlayerIndex. An unknown id gives -1,
		/// which matches only if CurrentPlayerIndex is also -1.
		/// </summary>
		public bool IsMyTurn(int aLocalId)
		{
			int playingPlayerIndex = GetIndexOfPlayerWithId(aLocalId);
			return (CurrentPlayerIndex == playingPlayerIndex);
		}

		/// <summary>
		/// Only these six bandits can fill classic seats. Marshal, Deputy, None and every other
		/// value return false.
		/// </summary>
		public static bool IsPlayableCharacter(ECharacter character)
		{
			switch (character)
			{
				case ECharacter.Cheyenne:
				case ECharacter.Ghost:
				case ECharacter.Django:
				case ECharacter.Tuco:
				case ECharacter.Belle:
				case ECharacter.Doc: return true;
				default: return false;
			}
		}

		#region Replays

		/// <summary>
		/// Loads a saved GameSnapshot by name through the reusable replay snapshot and starts the
		/// replay setup with it.
		/// </summary>
		public void LoadAndLaunchReplay(string name)
		{
			GameSnapshot snapshot = m_ReplaySnapshot.Load(name);
			StartGameReplaySetup(snapshot);
		}

		/// <summary>
		/// Mirrors Initialize for a replay. It builds a fresh GameData, character list, card pile
		/// and replayer, takes the mode, player count and selected character from the snapshot, and
		/// rebuilds the managers and rounds before ReplaySetupCoroutine takes over.
		/// </summary>
		public void StartGameReplaySetup(GameSnapshot snapshot)
		{
			m_isReplayMode = true;
			// The saved game's own objects are counted from the start again, as CreateGame does,
			// so that their random sources take the seeds they had.
			RandomUtils.ResetObjCount();
			Data = new GameData();
			Characters = new List<BaseController>();
			CardPlayed = new CommonDeck();
			GameReplayer = new ReplayManager();
			m_ReplaySnapshot.Data = Data;
			MonoSingleton<Game>.Instance.Setup.GameMode = snapshot.GameData.GameMode;
			// The player count comes from the saved player list. That list must hold at least one
			// entry, because the next line reads index 0.
			MonoSingleton<Game>.Instance.Setup.NumberOfPlayers = snapshot.PlayersData.Count;
			// The camera follows the selected bandit, who is the first one saved.
			MonoSingleton<Game>.Instance.Setup.SelectedCharacter = snapshot.PlayersData[0].Character;

			CreateManagers();
			// Rounds are rebuilt from the saved template ids, and CreateRounds skips any id whose
			// template comes back null.
			CreateRounds(GetRoundTemplatesFromIds(snapshot.GameData.RoundTemplates));

			StartCoroutine(ReplaySetupCoroutine(snapshot));
		}

		/// <summary>
		/// Sets the saved game up again as the classic setup did, then restores the snapshot (loot,
		/// positions, decks, seed) and plays the recorded actions back through AgentReplay.
		/// </summary>
		private IEnumerator ReplaySetupCoroutine(GameSnapshot snapshot)
		{
			// Yields once, so the rest of the setup runs on the next frame after
			// StartGameReplaySetup has returned.
			yield return null;
			MonoSingleton<SoundManager>.Instance.StopMenuMusic();
			// HUDManager is assigned by the callback that ShowScreen invokes, and every HUD call
			// below depends on it.
			yield return MonoSingleton<Game>.Instance.ShowScreen(EScreen.GameHudScreen, screen => HUDManager = (HUDManager)screen);
			yield return HUDManager.Initialize();
			HUDManager.HidePlayerCards();

			List<CharacterSelectionInfo> infos = GetPlayerInfoFromSnapshot(snapshot);
			SetLocalSkinSetup(infos);
			// The players are created in the order the game created them (their decks' seeds
			// follow it), then seated in the saved order.
			CreateGamePlayers(infos.OrderBy(info => snapshot.PlayersData.Find(p => p.Character == info.Character).Deck.Seed).ToList());
			// Select reads the AllPlayers list that CreateGamePlayers just built, and ToList
			// finishes before the assignment replaces it. Find yields null for a saved character
			// with no created player.
			AllPlayers = snapshot.PlayersData.Select(p => AllPlayers.Find(player => player.Data.Character == p.Character)).ToList();
			yield return HUDManager.Portraits.CreateCharacterPortraits(AllPlayers);

			BackgroundAnimator = Instantiate(m_BackgroundPrefab).GetComponent<BackgroundAnimator>();
			BackgroundAnimator.OnTunnelEntryEnded += BackgroundAnimator_OnTunnelEntryEnded;
			BackgroundAnimator.OnTunnelExitEnded += BackgroundAnimator_OnTunnelExitEnded;
			yield return BackgroundAnimator.Initialize(MonoSingleton<Game>.Instance.Setup.CurrentGameEnvironment);

			// The train is rebuilt from the saved wagon template ids, so the random wagon draws of
			// the classic setup are not repeated.
			MonoSingleton<Game>.Instance.Setup.TrainWagonTemplates = snapshot.Train.Select(wagon => MonoSingleton<TemplateManager>.Instance.GetTemplate<TWagon>(wagon.TemplateID)).ToList();
			Train = Instantiate<GameObject>(m_TrainPrefab).GetComponent<Train>();
			yield return Train.Initialize();
			yield return CameraUtils.GetCamera(ECameraCategoryType.Gameplay).GetComponent<CameraMovement>().Initialize();

			// Only characters with a saved position are instantiated. The snapshot must include a
			// Marshal position, or the indexer on the Marshal line below throws.
			Data.CharactersInvolved = MonoSingleton<TemplateManager>.Instance.GetTemplateListByType<TCharacter>().FindAll(t => snapshot.CharactersPosition.ContainsKey((ECharacter)t.character));
			yield return InstantiateCharacters();
			Marshal.TeleportDesperadoToPosition(snapshot.CharactersPosition[ECharacter.Marshal]);

			yield return MonoSingleton<Game>.Instance.HideScreen(EScreen.GameLoadingScreen);
			TriggerGameSounds();
			// Copies the standby list and clears it before spawning, as the classic setup does.
			// SpawnPlayersOnHorse moves each arrival into Players and removes it from
			// Data.PlayersOnStanby.
			List<PlayerEntity> playersToSpawn = new List<PlayerEntity>(Data.PlayersOnStanby);
			Data.PlayersOnStanby.Clear();
			yield return SpawnPlayersOnHorse(playersToSpawn);

			// The restore runs only after SpawnPlayersOnHorse has waited for every arrival
			// callback, so it applies on top of the fully spawned scene before the recorded
			// actions play back.
			m_ReplaySnapshot.RestoreFromGameSnapshot(snapshot);
			GameReplayer.LaunchReplay();
		}

		/// <summary>
		/// Writes the snapshot taken just before StartGame, not the current state, so the saved
		/// replay starts from the game's beginning. That field stays null until GameSetupCoroutine
		/// has taken it.
		/// </summary>
		public void SaveReplay()
		{
			ReplaySnapshot.SaveReplay(m_beginOfGameSnapshot);
		}

		#endregion

		/// <summary>
		/// Counts only active Players. During setup this can be lower than PlayerCount, since some
		/// players are still on standby.
		/// </summary>
		public int GetNumberOfPlayers()
		{
			return Players.Count;
		}

		/// <summary>
		/// Builds the round-card and horse managers. Both must exist before classic rounds are
		/// generated or any rider spawns, and DestroyManagers finalizes them in the same order.
		/// </summary>
		private void CreateManagers()
		{
			RoundCardsMechanics = new RoundCardsMechanics();
			RoundCardsMechanics.Initialize();

			HorseManager = new HorseManager();
			HorseManager.Initialize();
		}

		private void DestroyManagers()
		{
			RoundCardsMechanics.Finalize();
			RoundCardsMechanics = null;

			HorseManager.Finalize();
			HorseManager = null;
		}

		/// <summary>
		/// Runs the loading path for the mode, then unblocks multitouch and logs the match-start
		/// analytics event. It then resets the seed, snapshots the loaded state for replays and
		/// calls StartGame.
		/// </summary>
		private IEnumerator GameSetupCoroutine()
		{
			MonoSingleton<SoundManager>.Instance.AudioListener.SetTarget(CameraUtils.GetCamera(ECameraCategoryType.Gameplay).gameObject);
			MonoSingleton<SoundManager>.Instance.StopMenuMusic();
			MonoSingleton<Game>.Instance.ShowScreen(EScreen.AchievementScreen);
			// A game always has at least two players.
			Data.NumberOfPlayers = Mathf.Max(MonoSingleton<Game>.Instance.Setup.NumberOfPlayers, 2);

			if (Data.GameMode == EGameMode.Story)
			{
				yield return StoryLoadingCoroutine();
			}
			else
			{
				yield return ClassicLoadingCoroutine();
			}

			yield return new WaitForEndOfFrame();
			
			MonoSingleton<allalor.coltexpress.input.InputManager>.Instance.UnblockMultitouch();

			#region Amplitude MatchStart Event

			Dictionary<string, string> parameters = new Dictionary<string, string>();
			// An environment of None is logged as ClearSky.
			EEnvironment selectedEnv = MonoSingleton<Game>.Instance.Setup.CurrentGameEnvironment;
			if (selectedEnv == EEnvironment.None)
			{
				selectedEnv = EEnvironment.ClearSky;
			}

			// Classic games log "classic". Story games log the character plus the one-based
			// chapter number with two digits, for example chapter index 0 gives "_01".
			parameters["map_id"] = MonoSingleton<Game>.Instance.Setup.GameMode == EGameMode.Classic ? "classic" : MonoSingleton<Game>.Instance.Setup.SelectedCharacter + "_" + (MonoSingleton<Game>.Instance.Setup.CurrentChapterIndex + 1).ToString("00");
			parameters["Environment_ID"] = selectedEnv.ToString();
			parameters["Player_Count_Human"] = HumanPlayerCount.ToString();
			parameters["Player_Count_AI"] = AIPlayerCount.ToString();
			parameters["IsOnline"] = MonoSingleton<Game>.Instance.Setup.IsOnline.ToString();
			parameters["Character"] = MonoSingleton<Game>.Instance.Setup.OptionIsActive(EGameOption.RandomCharacters) ? "Random" : MonoSingleton<Game>.Instance.Setup.SelectedCharacter.ToString();
			parameters["Launch_Method"] = MonoSingleton<Game>.Instance.Setup.LaunchMethod.ToString();
			// Game_Mode takes the first label that applies: quick play for classic games only,
			// then server browser, then invitation, and otherwise the plain mode name.
			if (MonoSingleton<Game>.Instance.Setup.GameMode == EGameMode.Classic && MonoSingleton<Game>.Instance.Setup.IsQuickPlay)
			{
				parameters["Game_Mode"] = "QuickPlay";
			}
			else if (MonoSingleton<Game>.Instance.Setup.IsServerBrowser)
			{
				parameters["Game_Mode"] = "ServerBrowser";
			}
			else if (MonoSingleton<Game>.Instance.Setup.OptionIsActive(EGameOption.InvitationGame))
			{
				parameters["Game_Mode"] = "GameInvitation";
			}
			else
			{
				parameters["Game_Mode"] = MonoSingleton<Game>.Instance.Setup.GameMode.ToString();
			}

			parameters["retry_type"] = MonoSingleton<AmplitudeManager>.Instance.LastQuitReason.ToString();

			if (MonoSingleton<Game>.Instance.Setup.GameMode == EGameMode.Story)
			{
				// The Chapter label is the story type followed by the one-based chapter number
				// without padding. Chapter index 2 gives a suffix of 3, where map_id would show
				// 03.
				parameters["Chapter"] = ((EStoryType)MonoSingleton<Game>.Instance.Setup.StoryTemplate.storyType).ToString() + (MonoSingleton<Game>.Instance.Setup.CurrentChapterIndex + 1).ToString();
			}

			// A persisted counter that is incremented every match and combined with today's date
			// into the session id.
			int SessionID = MonoSingleton<Savegame>.Instance.GetGameData<int>("GameCount");
			SessionID = SessionID + 1;
			MonoSingleton<Savegame>.Instance.SetGameData<int>("GameCount", SessionID);

			// DateTime.Today.ToString() uses the current culture's format, so the text of the
			// session id varies with the device's locale.
			MonoSingleton<Game>.Instance.Setup.SessionId = DateTime.Today.ToString() + "_" + SessionID.ToString();
			parameters["match_session_id"] = MonoSingleton<Game>.Instance.Setup.SessionId;

			// Both helpers insert with Dictionary.Add, so their keys must not already be present,
			// or Add throws ArgumentException.
			AddVariantsToAmplitudeDic(parameters);
			AddOptionsToAmplitudeDic(parameters);
			MonoSingleton<AmplitudeManager>.Instance.LogEvent(AmplitudeEvent.MatchStart, parameters);

			#endregion
			GameReplayer.Initialize();
			// The seed is set again as the begin-of-game snapshot keeps it, so that the draws from
			// here on are the ones a replay of this game makes.
			RandomUtils.Seed = RandomUtils.Seed;
			// Taken after the reseed and before StartGame, so it holds the fully loaded scene
			// before any round has been set up.
			m_beginOfGameSnapshot = m_ReplaySnapshot.TakeGameSnapshot();
			

			Debug.Log("Start game");
			StartGame();

			yield return MonoSingleton<Game>.Instance.WaitForUnloadAsset();
		}

		/// <summary>
		/// Logs whether each variant is enabled, for classic games only.
		/// </summary>
		private void AddVariantsToAmplitudeDic(Dictionary<string, string> aParameters)
		{
			if (MonoSingleton<Game>.Instance.Setup.GameMode != EGameMode.Classic)
				return;

			// Logs variant values 1 through 6, with 0 meaning None.
			var count = 7;
			//0 = None
			for (int i = 1; i < count; i++) 
			{
				var variantType = (EGameVariantType)i;
				// Keys are built from the lower-cased enum names, so a variant named Flame would
				// log under is_flame_enabled.
				aParameters.Add("is_" + variantType.ToString().ToLower() + "_enabled", MonoSingleton<Game>.Instance.Setup.VariantIsActive(variantType).ToString());
			}
		}

		/// <summary>
		/// Logs the game options for every mode except story.
		/// </summary>
		private void AddOptionsToAmplitudeDic(Dictionary<string, string> aParameters)
		{
			if (MonoSingleton<Game>.Instance.Setup.GameMode == EGameMode.Story)
				return;
			
			aParameters.Add("is_randomcharacter_enabled", MonoSingleton<Game>.Instance.Setup.OptionIsActive(EGameOption.RandomCharacters).ToString());
			// Offline games log "OFFLINE" for options that only apply online.
			aParameters.Add("is_privategame_enabled", MonoSingleton<Game>.Instance.Setup.IsOnline ? MonoSingleton<Game>.Instance.Setup.OptionIsActive(EGameOption.InvitationGame).ToString() : "OFFLINE");
			aParameters.Add("is_rankedgame_enabled", MonoSingleton<Game>.Instance.Setup.IsOnline ? MonoSingleton<Game>.Instance.Setup.OptionIsActive(EGameOption.RankedGame).ToString() : "OFFLINE");
			aParameters.Add("is_minimumkarma_enabled", MonoSingleton<Game>.Instance.Setup.IsOnline ? MonoSingleton<Game>.Instance.Setup.MinKarma.ToString() : "OFFLINE");

			// The rank text is looked up even offline, so RankCategory must be a valid key of
			// Ranks whatever the mode.
			var rank = MonoSingleton<ApplicationManager>.Instance.Configuration.GameOptionRankConfig.Ranks[MonoSingleton<Game>.Instance.Setup.RankCategory].ToString();
			// A nested conditional. Offline gives OFFLINE. Online without MinimumRank gives ALL.
			// Only an online game with MinimumRank active logs the rank text.
			aParameters.Add("is_minimumrank_enabled", MonoSingleton<Game>.Instance.Setup.IsOnline ? !MonoSingleton<Game>.Instance.Setup.OptionIsActive(EGameOption.MinimumRank) ? "ALL" : rank : "OFFLINE");
		}

		/// <returns>The round list.</returns>
		/// <param name="numberOfRound">Number of round.</param>
		private List<TRound> GenerateRandomRoundTemplateList(int numberOfRound)
		{
			// Builds the classic round list. It starts with any UnhookLastWagon rounds and fills
			// up with random rounds to one short of numberOfRound. It then shuffles them and adds
			// a final round, asked for with the final flag set to true. With five rounds and no
			// variant, four random rounds are shuffled and the fifth is the final one.
			List<TRound> lRoundTemplates = new List<TRound>();

			if (MonoSingleton<Game>.Instance.Setup.Variant.Contains(EGameVariantType.UnhookLastWagon))
			{
				lRoundTemplates = RoundCardsMechanics.GetRoundPlayerWithVariantType(Data.NumberOfPlayers, EGameVariantType.UnhookLastWagon);
			}

			// Fills all rounds but the final one. Any UnhookLastWagon rounds added above count
			// toward this total.
			while (lRoundTemplates.Count < numberOfRound - 1)
			{
				TRound tempRound = RoundCardsMechanics.GetRoundPlayer(Data.NumberOfPlayers, false, lRoundTemplates);
				lRoundTemplates.Add(tempRound);
			}

			//let's shuffle the list
			int n = lRoundTemplates.Count;
			// Shuffle: n walks down from the last index to 1, and position n swaps with position k
			// drawn by NextInt(n + 1). The final round is added after the shuffle, so it always
			// stays last.
			while (n > 1)
			{
				n--;
				int k = RandomUtils.NextInt(n + 1);
				TRound value = lRoundTemplates[k];
				lRoundTemplates[k] = lRoundTemplates[n];
				lRoundTemplates[n] = value;
			}

			//for classic the last round is always a play with no end of round type and a 0 value 
			lRoundTemplates.Add(RoundCardsMechanics.GetRoundPlayer(Data.NumberOfPlayers, true, lRoundTemplates));

			return lRoundTemplates;
		}

		/// <summary>
		/// Classic setup in order: environment, rounds, character infos, HUD, players and starting
		/// seat, portraits, background, randomly drawn wagons, train, camera, characters, variants,
		/// sounds, the train's entrance and the riders arriving on horseback.
		/// </summary>
		private IEnumerator ClassicLoadingCoroutine()
		{
			// Offline games take the player's chosen environment. Online games keep the
			// environment that is already in the setup.
			if (!MonoSingleton<Game>.Instance.Setup.IsOnline)
			{
				MonoSingleton<Game>.Instance.Setup.CurrentGameEnvironment = MonoSingleton<Game>.Instance.Setup.SelectedEnvironment; 
			}

			Debug.Log("Create round card");
			List<TRound> roundTemplates = GenerateRandomRoundTemplateList(Data.NumberOfRounds);
			CreateRoundTemplates(roundTemplates);

			Debug.Log("Starting game setup coroutine");

			List<CharacterSelectionInfo> infos = GenerateCharacterInfos();

			yield return WaitForEndOfFrame;
			Debug.Log("Initialize HUDManager");
			yield return MonoSingleton<Game>.Instance.ShowScreen(EScreen.GameHudScreen, screen => HUDManager = (HUDManager)screen);
			yield return HUDManager.Initialize();
			HUDManager.HidePlayerCards();

			Debug.Log("Create all players");
			CreateGamePlayers(infos);

			Debug.Log("Select random starting player");
			SelectRandomStartingPlayer();

			// Rotates AllPlayers left so the starting player comes first. With four players A, B,
			// C, D and StartingPlayerIndex 2, the list becomes C, D, A, B. Both indexes are then
			// reset to 0 because the rotated list already encodes who starts.
			for (int j = 0; j < Data.StartingPlayerIndex; j++)
			{
				PlayerEntity player = AllPlayers[0];
				AllPlayers.RemoveAt(0);
				AllPlayers.Add(player);
			}
			Data.StartingPlayerIndex = Data.RoundStartingPlayerIndex = 0;

			yield return HUDManager.Portraits.CreateCharacterPortraits(AllPlayers);

			Debug.Log("Create Background");
			BackgroundAnimator = Instantiate(m_BackgroundPrefab).GetComponent<BackgroundAnimator>();
			BackgroundAnimator.OnTunnelEntryEnded += BackgroundAnimator_OnTunnelEntryEnded;
			BackgroundAnimator.OnTunnelExitEnded += BackgroundAnimator_OnTunnelExitEnded;
			yield return BackgroundAnimator.Initialize(MonoSingleton<Game>.Instance.Setup.CurrentGameEnvironment);

			Debug.Log("Create train");

			// The locomotive becomes the train's first entry. The candidates come from the classic
			// wagon list, with its first roofless wagon kept aside for the NoRoofWagon variant.
			TWagon tLocomotive = MonoSingleton<TemplateManager>.Instance.GetTemplate<TWagon>(MonoSingleton<Game>.Instance.DefaultGameSettings.locomotive);
			
			MonoSingleton<Game>.Instance.Setup.TrainWagonTemplates = new List<TWagon>();
			List<TWagon> selectableWagons = MonoSingleton<Game>.Instance.DefaultGameSettings.classicModeWagons.Select(wagonTemplateKey => MonoSingleton<TemplateManager>.Instance.GetTemplate<TWagon>(wagonTemplateKey)).ToList();
			TWagon tWagonDoorWithoutRoof = selectableWagons.FirstOrDefault(w => !w.hasRoof);
			if (selectableWagons.Contains(tWagonDoorWithoutRoof)) selectableWagons.Remove(tWagonDoorWithoutRoof);

			if (!MonoSingleton<Game>.Instance.Setup.IsOnline)
			{
				MonoSingleton<Game>.Instance.Setup.UnlockWagonInGame = MonoSingleton<Game>.Instance.Setup.GetUnlockedWagon();
			}

			// Each unlocked wagon type adds its template after the base wagons, so the unlocked
			// wagons take the highest candidate indexes.
			foreach (EUnlockableWagonType type in MonoSingleton<Game>.Instance.Setup.UnlockWagonInGame)
			{
				string wagonKey = string.Empty;
				switch (type)
				{
				case EUnlockableWagonType.Security:
					wagonKey = MonoSingleton<Game>.Instance.DefaultGameSettings.securityWagon;
					break;
				case EUnlockableWagonType.Arboretum:
					wagonKey = MonoSingleton<Game>.Instance.DefaultGameSettings.arboretumWagon;
					break;
				case EUnlockableWagonType.Library:
					wagonKey = MonoSingleton<Game>.Instance.DefaultGameSettings.libraryWagon;
					break;
				}
				TWagon tWagon = MonoSingleton<TemplateManager>.Instance.GetTemplate<TWagon>(wagonKey);
				selectableWagons.Add(tWagon);
			}

			MonoSingleton<Game>.Instance.Setup.TrainWagonTemplates.Add(tLocomotive);
			List<int> usableIndexes = new List<int>();
			for (int i = 0; i < selectableWagons.Count; i++)
			{
				// Unlockable wagons get three entries in usableIndexes, which makes them three
				// times as likely to be drawn. With four base wagons plus Security, the list is 0,
				// 1, 2, 3, 4, 4, 4.
				int numberOfIndexToAdd = (selectableWagons[i].Id == MonoSingleton<Game>.Instance.DefaultGameSettings.securityWagon ||
														selectableWagons[i].Id == MonoSingleton<Game>.Instance.DefaultGameSettings.arboretumWagon ||
														selectableWagons[i].Id == MonoSingleton<Game>.Instance.DefaultGameSettings.libraryWagon)? 3 : 1;

				for (int j = 0; j < numberOfIndexToAdd; j++)
					usableIndexes.Add(i);
			}

			// The train always has at least three wagons, even with fewer players.
			int numberOfWagon = Mathf.Max(Data.PlayersOnStanby.Count, 3);

			//if noRoofWagon is active we need at least one wagon with nothing on top (no border)
			int numberToPlaceTheDoorWagonWithoutRoof = MonoSingleton<Game>.Instance.Setup.Variant.Contains(EGameVariantType.NoRoofWagon)? RandomUtils.NextInt(1, numberOfWagon) : -1;

			// The roofless wagon and the locomotive are excluded from random draws. The roofless
			// wagon is placed only through the variant slot.
			selectableWagons = selectableWagons.Where(w => !w.isLocomotive && w.hasRoof).ToList();
			// With NoRoofWagon, one slot from NextInt(1, numberOfWagon) gets the roofless wagon,
			// so slot 0, next to the locomotive, never gets it. Without the variant the slot is
			// -1, which matches no slot, and every wagon is drawn at random.
			for (int m = 0; m < numberOfWagon; m++)
			{
				TWagon tWagon = null;
				if (m == numberToPlaceTheDoorWagonWithoutRoof)
				{
					tWagon = tWagonDoorWithoutRoof;
				}
				else
				{
					// Draws an index weighted by how many copies it has, then strips every copy,
					// so each wagon kind appears at most once. In the 0, 1, 2, 3, 4, 4, 4 example,
					// drawing 4 leaves 0, 1, 2, 3. The pool must therefore hold at least as many
					// kinds as there are random slots.
					int selectedRandomWagonIndex = usableIndexes[RandomUtils.NextInt(0, usableIndexes.Count)];
					//remove all same kind of wagons
					usableIndexes = usableIndexes.Where(wagon => (wagon != selectedRandomWagonIndex)).ToList();
					tWagon = selectableWagons[selectedRandomWagonIndex];
				}

				MonoSingleton<Game>.Instance.Setup.TrainWagonTemplates.Add(tWagon);
			}

			Train = Instantiate<GameObject>(m_TrainPrefab).GetComponent<Train>();
			yield return Train.Initialize();


			//Set up camera
			Debug.Log("Set up camera");
			Camera gameCamera = CameraUtils.GetCamera(ECameraCategoryType.Gameplay);
			yield return gameCamera.GetComponent<CameraMovement>().Initialize();

			Debug.Log("Create all characters");
				
			// The Marshal template is included whenever it exists, along with the template of each
			// standby player's character. Templates for any other characters are not instantiated.
			List<TCharacter> characters = MonoSingleton<TemplateManager>.Instance.GetTemplateListByType<TCharacter>();
			Data.CharactersInvolved = new List<TCharacter>();
				
			for (int i = 0; i < characters.Count; i++)
			{
				if (characters[i].character == (int)ECharacter.Marshal)
				{
					Data.CharactersInvolved.Add(characters[i]);
				}
				else if (Data.PlayersOnStanby.Exists(p => (int)p.Data.Character == characters[i].character))
				{
					Data.CharactersInvolved.Add(characters[i]);
				}
			}
			yield return InstantiateCharacters();

			// Camera input stays blocked through the train's entrance and the riders' arrival, and
			// is unblocked at the end of this coroutine.
			CameraUtils.GameplayCamera.BlockAllCameraInput();

			//Put Desperado on wagon
			CameraUtils.GameplayCamera.FocusTarget.FocusCameraOnWagon(Train.Wagons.Count - 1);
			// Marshal stays null when no Marshal template was instantiated, since
			// DestroyCharacters clears it between games.
			if (Marshal != null)
				Marshal.TeleportDesperadoToPosition(new CharacterPosition(0, EWagonHeightLayer.Inside, EWagonDepthLayer.Back));

			//hide loading and fade in. We have to wait for the setting camera before hiding the loading because of a weird bug with the camera postions
			yield return MonoSingleton<Game>.Instance.HideScreen(EScreen.GameLoadingScreen);
			
			// Variants run after the train and the rounds exist, because they place loot in
			// wagons, spawn a gun on a wagon and add events to round cards.
			TriggerVariants();
			
			TriggerGameSounds();
			// Riders are spawned only once the camera has reached the last wagon.
			yield return TrainEntrance();

			// The copy is what gets spawned. Clearing the standby list first means the arrival
			// callback has nothing there to remove.
			List<PlayerEntity> playersToSpawn = new List<PlayerEntity>();
			foreach (PlayerEntity player in Data.PlayersOnStanby)
			{
				playersToSpawn.Add(player);
			}

			Data.PlayersOnStanby.Clear();
			yield return SpawnPlayersOnHorse(playersToSpawn);
			
			CameraUtils.GameplayCamera.UnblockAllCameraInput();
		
		}

		//We focus the camera from the start and check it's position with the location of the wagon to determine when to spawn the first players. The locomotive is looking so close to the camera spawing the first player to soon was weird
		private IEnumerator TrainEntrance()
		{
			// Sets the camera in front of the train with an entrance movement aimed at the last
			// wagon. The loop below then waits for it to arrive.
			CameraUtils.GameplayCamera.FocusTarget.FocusCameraInFrontOfTrain();
			CameraUtils.GameplayCamera.FocusTarget.SetCameraFocus(Train.LastWagonIndex);
			CameraUtils.GameplayCamera.FocusTarget.SetEntranceMovementType();

			CameraMovement camera = CameraUtils.GameplayCamera;
			// The target position is read once, so the wait assumes the last wagon does not move
			// while the camera travels.
			Vector3 lastWagonPosition = Train.Wagons[Train.LastWagonIndex].MiddlePosition;
			// Polls every 0.5 s until the camera focus is within 5 units of the last wagon's
			// middle.
			while (Vector3.Distance(camera.FocusTarget.transform.position, lastWagonPosition) > 5f)
			{
				yield return new WaitForSeconds(0.5f);
			}
		}

		/// <summary>
		/// Both tunnel handlers do the same thing: they resume the current round if one exists and
		/// do nothing otherwise.
		/// </summary>
		private void BackgroundAnimator_OnTunnelExitEnded()
		{
			Debug.Log("GameLogic.BackgroundAnimator_OnTunnelExitEnded()");

			if(CurrentRound != null)
				CurrentRound.ResumeGame();
		}

		private void BackgroundAnimator_OnTunnelEntryEnded()
		{
			Debug.Log("GameLogic.BackgroundAnimator_OnTunnelEntryEnded()");

			if (CurrentRound != null)
				CurrentRound.ResumeGame();
		}

		/// <summary>
		/// Story setup takes everything from the current chapter: rounds from its round setups, the
		/// played character from the story template, and the players, environment, wagons and
		/// starting positions from startingCharacters, then objectives and a tutorial if one is
		/// named. No wagon or seat is drawn at random, and players whose setup says comeByHorse
		/// stay on standby until they are spawned.
		/// </summary>
		private IEnumerator StoryLoadingCoroutine()
		{
			Debug.Log("Starting game setup coroutine");
			Data.CurrentChapter = MonoSingleton<TemplateManager>.Instance.GetTemplate<TChapter>(MonoSingleton<Game>.Instance.Setup.StoryTemplate.chapters[MonoSingleton<Game>.Instance.Setup.CurrentChapterIndex]);
			TCharacter CharacterToPlay = MonoSingleton<TemplateManager>.Instance.GetTemplate<TCharacter>(MonoSingleton<Game>.Instance.Setup.StoryTemplate.characterToPlay);

			#region Rounds Cards Creation
			Debug.Log("Create round card");
			List<TRound> roundTemplates = new List<TRound>();

			// Each round setup resolves to a round template, and only those templates go on to
			// CreateRoundTemplates.
			foreach (string roundSetupTemplate in Data.CurrentChapter.roundsSetup)
			{
				TRoundSetup tRoundSetup = MonoSingleton<TemplateManager>.Instance.GetTemplate<TRoundSetup>(roundSetupTemplate);
				TRound tRound = MonoSingleton<TemplateManager>.Instance.GetTemplate<TRound>(tRoundSetup.round);

				roundTemplates.Add(tRound);
			}

			CreateRoundTemplates(roundTemplates);
			#endregion

			// The story's playable character becomes the selected character before the infos are
			// generated, because GenerateCharacterInfos makes the selected character human.
			MonoSingleton<Game>.Instance.Setup.SelectedCharacter = (ECharacter)CharacterToPlay.character;
			
			List<CharacterSelectionInfo> infos = GenerateCharacterInfos();

			yield return WaitForEndOfFrame;
			Debug.Log("Initialize HUDManager");
			yield return MonoSingleton<Game>.Instance.ShowScreen(EScreen.GameHudScreen, screen => HUDManager = (HUDManager)screen);
			yield return HUDManager.Initialize();
			HUDManager.HidePlayerCards();

			Debug.Log("Create all players");
			CreateGamePlayers(infos);
			
			yield return HUDManager.Portraits.CreateCharacterPortraits(Data.PlayersOnStanby);
			
			//Add Active player to players in the right order
			for (int i = Data.PlayersOnStanby.Count - 1; i >= 0; i--)
			{
				// Matches the standby player to the chapter setups by resolved character. Only the
				// first match is used, and it is deep-copied so that changes during the game do
				// not reach the chapter template.
				List<CharacterSetup> cSetups = Data.CurrentChapter.startingCharacters.FindAll(c => TemplateManagerExtensions.GetTemplate<TCharacter>(MonoSingleton<TemplateManager>.Instance, c.character).character == (int)Data.PlayersOnStanby[i].Data.Character);
				if (cSetups.Count > 0)
				{
					Data.PlayersOnStanby[i].Setup = DeepCopy(cSetups[0]);
					// Players who do not arrive by horse go straight into Players. Walking
					// backwards keeps RemoveAt from shifting indexes that are still to be visited.
					// Players is built in reverse as a result, and the Reverse below puts it back
					// in standby order.
					if (!cSetups[0].comeByHorse)
					{
						Data.Players.Add(Data.PlayersOnStanby[i]);
						Data.PlayersOnStanby.RemoveAt(i);
					}
				}
			}
			Data.Players.Reverse();

			Debug.Log("Create Background");

			BackgroundAnimator = Instantiate(m_BackgroundPrefab).GetComponent<BackgroundAnimator>();
			BackgroundAnimator.OnTunnelEntryEnded += BackgroundAnimator_OnTunnelEntryEnded;
			BackgroundAnimator.OnTunnelExitEnded += BackgroundAnimator_OnTunnelExitEnded;
			// Any realEnvironment outside the range -1 to 4 falls back to -1.
			MonoSingleton<Game>.Instance.Setup.CurrentGameEnvironment = (EEnvironment)(Data.CurrentChapter.realEnvironment > -2 && Data.CurrentChapter.realEnvironment < 5 ? Data.CurrentChapter.realEnvironment : -1);
			yield return BackgroundAnimator.Initialize(MonoSingleton<Game>.Instance.Setup.CurrentGameEnvironment);
			
			Debug.Log("Create train");
			MonoSingleton<Game>.Instance.Setup.TrainWagonTemplates = new List<TWagon>();
			// Story trains come from the chapter's wagon list in order, with no random draw.
			foreach (string wagonTemplateKey in Data.CurrentChapter.trainWagons)
			{
				MonoSingleton<Game>.Instance.Setup.TrainWagonTemplates.Add(MonoSingleton<TemplateManager>.Instance.GetTemplate<TWagon>(wagonTemplateKey));
			}
			Train = Instantiate<GameObject>(m_TrainPrefab).GetComponent<Train>();
			yield return Train.Initialize();

			//Set up camera
			Debug.Log("Set up camera");
			Camera gameCamera = CameraUtils.GetCamera(ECameraCategoryType.Gameplay);
			yield return gameCamera.GetComponent<CameraMovement>().Initialize();
			
			//Instantiate all characters
			Debug.Log("Create all characters");
			// One template per starting character entry, riders included, so repeated entries such
			// as several deputies each get their own controller.
			Data.CharactersInvolved = new List<TCharacter>();
			for (int i = 0; i < Data.CurrentChapter.startingCharacters.Count; i++)
			{
				Data.CharactersInvolved.Add(MonoSingleton<TemplateManager>.Instance.GetTemplate<TCharacter>(Data.CurrentChapter.startingCharacters[i].character));
			}
			yield return InstantiateCharacters();

			HUDManager.Portraits.ActivateActivePlayerPortraits();
			
			//Put Desperado on wagon
			int deputyIndex = 0;
			// deputyIndex walks Deputies in creation order and counts only deputy setups that do
			// not arrive by horse. Each such setup takes the next DeputyController.
			foreach (CharacterSetup cSetup in Data.CurrentChapter.startingCharacters)
			{
				if (cSetup.comeByHorse)
					continue;

				TCharacter targetChar = MonoSingleton<TemplateManager>.Instance.GetTemplate<TCharacter>(cSetup.character);
				BaseController desperado = null;
				if (Desperados.ContainsKey((ECharacter)targetChar.character))
				{
					desperado = Desperados[(ECharacter)targetChar.character];
					desperado.TeleportDesperadoToPosition(new CharacterPosition(cSetup.startingPosition.wagonIndex, (EWagonHeightLayer)cSetup.startingPosition.wagonHeight, EWagonDepthLayer.Back));
				}
				else if (targetChar.character == (int)ECharacter.Deputy)
				{
					desperado = Deputies[deputyIndex];
					desperado.TeleportDesperadoToPosition(new CharacterPosition(cSetup.startingPosition.wagonIndex, (EWagonHeightLayer)cSetup.startingPosition.wagonHeight, EWagonDepthLayer.Back));
					deputyIndex++;
				}
				else
				{
					desperado = Characters.First(c => c.Character == (ECharacter)targetChar.character);
					if (desperado != null)
						desperado.TeleportDesperadoToPosition(new CharacterPosition(cSetup.startingPosition.wagonIndex, (EWagonHeightLayer)cSetup.startingPosition.wagonHeight, EWagonDepthLayer.Back));
				}
			}

			// Story games always start from seat 0.
			Data.StartingPlayerIndex = Data.RoundStartingPlayerIndex = 0;
			
			MonoSingleton<StoryObjectiveManager>.Instance.Initialize();
			MonoSingleton<StoryObjectiveManager>.Instance.SetChapterObjectives(Data.CurrentChapter.objectives);

			GameObject gameplayCamera = CameraUtils.GetCamera(ECameraCategoryType.Gameplay).gameObject;
			gameplayCamera.GetComponent<CameraMovement>().FocusTarget.FocusCameraOnWagon(Train.Wagons.Count - 1);
			CameraUtils.GameplayCamera.BlockAllCameraInput();

			yield return MonoSingleton<Game>.Instance.HideScreen(EScreen.GameLoadingScreen);
			TriggerGameSounds();
			yield return TrainEntrance();

			List<PlayerEntity> playersToSpawn = new List<PlayerEntity>();
			//Spawn players by horse
			foreach (PlayerEntity player in MonoSingleton<Game>.Instance.Logic.StandbyPlayers)
			{
				// Only standby players whose setup places them at round 0, step 0 ride in during
				// setup. The rest stay on standby.
				if (player.Setup != null && player.Setup.roundIndex == 0 && player.Setup.roundStepIndex == 0)
				{
					playersToSpawn.Add(player);
				}
			}
			if (playersToSpawn.Count > 0)
			{
				// Runs through Game's coroutine host. The loop after it repeats the move from
				// standby to Players, and its Contains checks keep anyone from being added twice.
				yield return MonoSingleton<Game>.Instance.StartCoroutine(MonoSingleton<Game>.Instance.Logic.SpawnPlayersOnHorse(playersToSpawn));
				List<PlayerEntity> PlayerListCopy = new List<PlayerEntity>();
				foreach (PlayerEntity PlayerEntity in playersToSpawn)
				{
					if (StandbyPlayers.Contains(PlayerEntity))
						StandbyPlayers.Remove(PlayerEntity);
					if (!Players.Contains(PlayerEntity))
						Players.Add(PlayerEntity);
				}
			}
			// A tutorial starts only when the chapter names one.
			if (CurrentChapter.tutorial != string.Empty)
			{
				TTutorial tuto = MonoSingleton<TemplateManager>.Instance.GetTemplate<TTutorial>(CurrentChapter.tutorial);
				MonoSingleton<TutorialManager>.Instance.StartTutorial(tuto, false);
			}
			
			CameraUtils.GameplayCamera.UnblockAllCameraInput();
		}

		/// <summary>
		/// Applies each active variant to the built train and rounds, drawing from RandomUtils in
		/// the order the variants are listed. Each variant either places loot in a wagon, appends
		/// start-of-round events to round cards, or spawns a gatling gun on a wagon chosen by
		/// NextInt(1, Train.Wagons.Count).
		/// </summary>
		private void TriggerVariants()
		{
			List<TRoundEvent> events = MonoSingleton<TemplateManager>.Instance.GetTemplateListByType<TRoundEvent>();

			foreach (var variant in MonoSingleton<Game>.Instance.Setup.Variant)
			{
				switch (variant)
				{
					case EGameVariantType.VolleyGun:
						Wagon wagon = Train.Wagons[RandomUtils.NextInt(0, Train.Wagons.Count - 2)];
						// A coin flip between bottom and top. A wagon without a roof gets the
						// volley gun inside instead.
						var layer = RandomUtils.NextInt(0, 2) == 0 ? EWagonHeightLayer.Bottom : EWagonHeightLayer.Top;
						if (!wagon.HasRoof)
						{
							layer = EWagonHeightLayer.Inside;
						}
						wagon.SetUpLoot(new[] { new LootData(ELootType.VolleyGun, 0, layer) });
						break;
					case EGameVariantType.Amulet:
						var tLoots = MonoSingleton<TemplateManager>.Instance.GetTemplateListByType<TLoot>();
						// The amulet's value comes from the first loot template of the Amulet
						// type, and First throws if there is none.
						var lootData = tLoots.First(t => t.lootType == (int)ELootType.Amulet);
						Wagon wagonA = Train.Wagons[RandomUtils.NextInt(0, Train.Wagons.Count - 2)];
						var layerA = RandomUtils.NextInt(0, 2) == 0 ? EWagonHeightLayer.Bottom : EWagonHeightLayer.Top;
						wagonA.SetUpLoot(new[] { new LootData(ELootType.Amulet, lootData.value, layerA) });
						break;
					case EGameVariantType.Flame:
						// First throws InvalidOperationException when no round event has the
						// flamethrower end-of-round type.
						var flameReplenish = events.First(t => t.endOfRoundType == (int)EEndOfRoundType.Flamethower);
						foreach (var r in Data.Rounds)
						{
							// Start-of-round event lists are appended to. GameCleanup clears them
							// again for classic games.
							if (r.RoundCard.RoundData.startOfRoundEvents != null)
								r.RoundCard.RoundData.startOfRoundEvents.Add(flameReplenish.Id);
						}
						break;
					case EGameVariantType.Dynamite:
						// Needs at least four rounds because rounds 0 to 3 are candidates.
						if (Data.Rounds.Count >= 4)
						{
							var dynamiteReplenish = events.First(t => t.endOfRoundType == (int)EEndOfRoundType.DrawPile && t.loot == (int)ELootType.Dynamite);
							var roundsAvailables = new List<int>() { 0, 1, 2, 3 };
							//Add + 1 dynamite to the first round (because the round card will be discarded)
							var roundChosen = roundsAvailables[RandomUtils.NextInt(0, 4)];
							if (Data.Rounds[roundChosen].RoundCard.RoundData.startOfRoundEvents != null)
								Data.Rounds[roundChosen].RoundCard.RoundData.startOfRoundEvents.Add(dynamiteReplenish.Id);
							// RemoveAt works here because each value still equals its index in the
							// untouched list. If the first draw picks round 2, the list becomes 0,
							// 1, 3, and the second draw picks among those, so two different rounds
							// each gain one dynamite event.
							roundsAvailables.RemoveAt(roundChosen);

							//Add + 1 dynamite to another round (second round card will be discarded)
							roundChosen = roundsAvailables[RandomUtils.NextInt(0, 3)];
							if (Data.Rounds[roundChosen].RoundCard.RoundData.startOfRoundEvents != null)
								Data.Rounds[roundChosen].RoundCard.RoundData.startOfRoundEvents.Add(dynamiteReplenish.Id);
						}
						break;
					case EGameVariantType.GatlingGun:
						// Index 0 is never drawn here, whatever NextInt's upper bound.
						int wagonNumber = RandomUtils.NextInt(1, Train.Wagons.Count);
						Train.SpawnGatlingGunOnWagon(wagonNumber);
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Round-trips the object through BinaryFormatter, so T and everything it references must
		/// be serializable.
		/// </summary>
		public static T DeepCopy<T>(T other)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Serialize(stream, other);
				stream.Position = 0;
				return (T)formatter.Deserialize(stream);
			}
		}

		/// <summary>
		/// Starts one horse spawn per player, half a second apart, at the wagon index in that
		/// player's setup, so every player passed in needs a Setup. Arrivals are credited in list
		/// order, whichever horse actually finishes first.
		/// </summary>
		public IEnumerator SpawnPlayersOnHorse(List<PlayerEntity> aPlayersToSpawn, Action aCallback = null)
		{
			int currentIndex = 0;
			for (int i = 0; i < aPlayersToSpawn.Count; i++)
			{
				yield return new WaitForSeconds(0.5f);
				HorseManager.SpawnCharacterOnHorse(aPlayersToSpawn[i].Controller, aPlayersToSpawn[i].Setup.startingPosition.wagonIndex, () => 
				{
					// currentIndex advances once per horse arrival callback, not per loop
					// iteration. The wait loop below polls every 0.5 s until every spawned player
					// has arrived.
					if (currentIndex < aPlayersToSpawn.Count)
					{
						Players.Add(aPlayersToSpawn[currentIndex]);
						if (Data.PlayersOnStanby.Contains(aPlayersToSpawn[currentIndex]))
						{
							Data.PlayersOnStanby.Remove(aPlayersToSpawn[currentIndex]);
						}
						currentIndex++;
						// Once the last rider arrives, Players is reordered to follow AllPlayers
						// order. Players who are not active yet are skipped.
						if (currentIndex == aPlayersToSpawn.Count)
						{
							HUDManager.Portraits.ActivateActivePlayerPortraits();
							int rank = 0;
							foreach (PlayerEntity player in AllPlayers)
							{
								if (Players.Contains(player))
								{
									Players.Remove(player);
									Players.Insert(rank, player);
									rank++;
								}
							}
						}
					}
				});
			}
			// The caller's callback fires only after all arrival callbacks have run.
			while (aPlayersToSpawn.Count > currentIndex)
			{
				yield return new WaitForSeconds(0.5f);
			}
			if (aCallback != null)
			{
				aCallback();
			}
		}

		/// <summary>
		/// Starts the in-game music and ambience. The engine and whistle sounds attach to wagon 0,
		/// and the rolling sound follows the camera focus. StopGameSounds stops the same names on
		/// the same objects, so the train and camera must still exist when it runs.
		/// </summary>
		private void TriggerGameSounds()
		{
			MonoSingleton<SoundManager>.Instance.PlayInGameMusic();

			MonoSingleton<SoundManager>.Instance.PlaySound("AMB_Train_Engin", Train.Wagons[0].gameObject);
			MonoSingleton<SoundManager>.Instance.PlaySound("AMB_Train_Whistle", Train.Wagons[0].gameObject);
			MonoSingleton<SoundManager>.Instance.PlaySound("AMB_Train_Rolling", CameraUtils.GetCamera(ECameraCategoryType.Gameplay).GetComponent<CameraMovement>().FocusTarget.gameObject);
			MonoSingleton<SoundManager>.Instance.PlaySound("AMB_Environment_Hawk");
			MonoSingleton<SoundManager>.Instance.PlaySound("AMB_Environment_Coyotes");
		}

		public void StopGameSounds()
		{
			MonoSingleton<SoundManager>.Instance.StopInGameMusic();
			MonoSingleton<SoundManager>.Instance.StopSound("AMB_Train_Engin", Train.Wagons[0].gameObject);
			MonoSingleton<SoundManager>.Instance.StopSound("AMB_Train_Whistle", Train.Wagons[0].gameObject);
			MonoSingleton<SoundManager>.Instance.StopSound("AMB_Train_Rolling", CameraUtils.GetCamera(ECameraCategoryType.Gameplay).GetComponent<CameraMovement>().FocusTarget.gameObject);
			MonoSingleton<SoundManager>.Instance.StopSound("AMB_Environment_Hawk");
			MonoSingleton<SoundManager>.Instance.StopSound("AMB_Environment_Coyotes");
		}

		/// <summary>
		/// The first half of Finalize. It finalizes objectives and the HUD and waits a frame before
		/// dropping HUDManager. It then destroys the train object, the camera's movement component
		/// and camera component, every character, and every active player.
		/// </summary>
		private IEnumerator GameUnloadingCoroutine()
		{
			Debug.Log("Unloading game coroutine");

			MonoSingleton<StoryObjectiveManager>.Instance.Finalize();

			Debug.Log("Finalize HUDManager");
			HUDManager.Finalize();

			yield return new WaitForEndOfFrame();

			HUDManager = null;
			Debug.Log("Destroy the train");
			Destroy(Train.gameObject);

			Debug.Log("Unregister camera");
			Camera gameplayCamera = CameraUtils.GetCamera(ECameraCategoryType.Gameplay);

			Destroy(gameplayCamera.GetComponent<CameraMovement>());
			Debug.Log("Destroy camera");
			Destroy(gameplayCamera);

			Debug.Log("destroy all characters");
			DestroyCharacters();

			foreach (PlayerEntity player in Data.Players)
			{
				// Only active Players are destroyed here. Standby players are not in this list.
				Destroy(player);
			}
			Data.Players.Clear();
			yield return null;
		}
		

		/// <summary>
		/// Online, the last player to choose a character becomes the starter. Offline, the seat is
		/// drawn with NextInt(0, NumberOfPlayers). The round-starting seat copies the result in
		/// both cases.
		/// </summary>
		public void SelectRandomStartingPlayer()
		{
			if (MonoSingleton<Game>.Instance.Setup.IsOnline)
			{
				//last player will be the starting player
				MonoSingleton<Game>.Instance.Setup.OnlineStartingPlayerId = MonoSingleton<Game>.Instance.Setup.OnlineLastPlayerToChooseCharacterId;
				// FindIndex returns -1 if no player has the starting id.
				Data.StartingPlayerIndex = AllPlayers.FindIndex(x => x.PlayerLocalId == MonoSingleton<Game>.Instance.Setup.OnlineStartingPlayerId);
				Debug.Log("Starting player id = " + MonoSingleton<Game>.Instance.Setup.OnlineStartingPlayerId);
			}
			else
			{
				Data.StartingPlayerIndex = RandomUtils.NextInt(0, Data.NumberOfPlayers);
			}
			
			Data.RoundStartingPlayerIndex = Data.StartingPlayerIndex;
		}

		/// <summary>
		/// Creates one PlayerEntity per selection and puts it on standby and in AllPlayers. Its
		/// local id is appended to PlayersPlayingOrder. A null from PlayerFactory is logged and
		/// skipped, so fewer players than selections can result.
		/// </summary>
		private void CreateGamePlayers(List<CharacterSelectionInfo> players)
		{
			Debug.Log("GameLogic.CreateGamePlayers()");
			AllPlayers = new List<PlayerEntity>();
			Data.PlayersOnStanby = new List<PlayerEntity>();

			if (MonoSingleton<Game>.Instance.Setup.IsOnline)
			{
				//Problem during handle start of round events at game initialisation if players are not added in reverse order...
				//Create players in reverse order
				for (int i = players.Count - 1; i >= 0; i--)
				{
					PlayerEntity player = PlayerFactory.CreatePlayer(players[i]);
					if (player == null)
					{
						Debug.LogError("Cannot create " + players[i].PlayerIntelligenceLevel + " player with character " + players[i].Character);
						continue;
					}

					Data.PlayersOnStanby.Add(player);
					AllPlayers.Add(player);
					Data.PlayersPlayingOrder.Add(player.PlayerLocalId);
				}
			}
			else
			{
				//Create players in normal order in offline mode.
				for (int i = 0; i < players.Count; i++)
				{
					PlayerEntity player = PlayerFactory.CreatePlayer(players[i]);
					if (player == null)
					{
						Debug.LogError("Cannot create " + players[i].PlayerIntelligenceLevel + " player with character " + players[i].Character);
						continue;
					}

					Data.PlayersOnStanby.Add(player);
					AllPlayers.Add(player);
					Data.PlayersPlayingOrder.Add(player.PlayerLocalId);
				}
			}
		}

		private void DestroyGamePlayers()
		{
			foreach (PlayerEntity player in Data.Players)
			{
				Data.Players.Remove(player);
				Destroy(player);
			}
		}

		/// <summary>
		/// Every saved player becomes a Replay-level agent with local id i + 1, so the ids run 1,
		/// 2, 3 in saved order.
		/// </summary>
		private List<CharacterSelectionInfo> GetPlayerInfoFromSnapshot(GameSnapshot snapshot)
		{
			List<CharacterSelectionInfo> info = new List<CharacterSelectionInfo>();
			for (int i = 0; i < snapshot.PlayersData.Count; i++)
				info.Add(new CharacterSelectionInfo(snapshot.PlayersData[i].Character, EPlayerIntelligenceLevel.Replay, i + 1));

			return info;
		}

		/// <summary>
		/// Classic online gives one info per setup character, carrying its online id: human for the
		/// local selected character, Online for the others, then sorted by id. Classic offline uses
		/// the menu selection once, or else a random local setup. Story takes the chapter's
		/// starting characters: human for the selected one and the chapter's AI level for the other
		/// playable ones, with ids counting up from 1.
		/// </summary>
		private List<CharacterSelectionInfo> GenerateCharacterInfos()
		{
			List<CharacterSelectionInfo> infos = new List<CharacterSelectionInfo>();

			switch (Data.GameMode)
			{
				case EGameMode.Classic:
					if (MonoSingleton<Game>.Instance.Setup.IsOnline)
					{
						for (int i = 0; i < MonoSingleton<Game>.Instance.Setup.Characters.Count; i++)
						{
							ECharacter character = MonoSingleton<Game>.Instance.Setup.Characters[i];
							int id = -1;

							if (MonoSingleton<Game>.Instance.Setup.DowPlayers.ContainsKey(character))
							{
								id = MonoSingleton<Game>.Instance.Setup.DowPlayers[character].id;
							}
							else
							{
								Debug.LogError("GenerateCharacterInfos: character not found: " + character);
								// A setup character with no online player entry ends setup with an
								// exception.
								throw new Exception("GenerateCharacterInfos - character not found: " + character);
							}

							// The Exists check lets only the first info for the selected character
							// be human. A repeat of that character becomes Online.
							if (character == MonoSingleton<Game>.Instance.Setup.SelectedCharacter && !infos.Exists(o => o.Character == character))
							{
								EPlayerIntelligenceLevel level = EPlayerIntelligenceLevel.Human;
								infos.Add(new CharacterSelectionInfo(character, level, id));
							}
							else
							{
								infos.Add(new CharacterSelectionInfo(character, EPlayerIntelligenceLevel.Online, id));
							}
						}

						// Orders online players by their online id, giving every client the same
						// order.
						infos.Sort((x, y) => x.LocalPlayerId.CompareTo(y.LocalPlayerId));
					}
					else
					{
						if (m_CharacterSelectionInfo != null)
						{
							// The menu's selection is consumed once. Later calls fall back to a
							// random local setup.
							infos = m_CharacterSelectionInfo;
							m_CharacterSelectionInfo = null;
						}
						else
						{
							infos = GetClassicLocalCharacterSelectionInfo();
						}
					}
				
					break;

				case EGameMode.Story:
					for (int i = 0; i < Data.CurrentChapter.startingCharacters.Count; i++)
					{
						TCharacter t = MonoSingleton<TemplateManager>.Instance.GetTemplate<TCharacter>(Data.CurrentChapter.startingCharacters[i].character);
						if ((int)MonoSingleton<Game>.Instance.Setup.SelectedCharacter == t.character)
						{
							infos.Add(new CharacterSelectionInfo((ECharacter)t.character, EPlayerIntelligenceLevel.Human, infos.Count + 1));
						}
						else if (t.playable)
						{
							EPlayerIntelligenceLevel level = (EPlayerIntelligenceLevel)(uint)Data.CurrentChapter.startingCharacters[i].aiSetup.intelligenceLevel;
							infos.Add(new CharacterSelectionInfo((ECharacter)t.character, level, infos.Count + 1));
						}
					}
					break; 
			}

			SetLocalSkinSetup(infos);
			return infos;
		}

		/// <summary>
		/// Offline only. Rebuilds the skin map so that it holds exactly the characters in play,
		/// each with the skin Setup.GetSkin returns. Online games keep the skins already in setup.
		/// </summary>
		private void SetLocalSkinSetup(List<CharacterSelectionInfo> infos)
		{
			if (MonoSingleton<Game>.Instance.Setup.IsOnline)
			{
				return;
			}

			MonoSingleton<Game>.Instance.Setup.Skins.Clear();
			for (int i = 0; i < infos.Count; i++)
			{
				MonoSingleton<Game>.Instance.Setup.Skins[infos[i].Character] = MonoSingleton<Game>.Instance.Setup.GetSkin(infos[i].Character);
			}
		}

		/// <summary>
		/// A draw of 0 gives medium and 1 gives hard. Any other value falls back to medium.
		/// </summary>
		public static EPlayerIntelligenceLevel GetRandomAILevel()
		{
			switch (RandomUtils.NextInt(0, 2))
			{
			case 0: return EPlayerIntelligenceLevel.AI_Medium;
			case 1: return EPlayerIntelligenceLevel.AI_Hard;
			}
			return EPlayerIntelligenceLevel.AI_Medium;
		}
		
		/// <summary>
		/// The offline classic default. The selected character is human with id 1, followed by
		/// random other playable characters as AI with ids 2, 3 and so on. With four players and
		/// Belle selected, three of the five other bandits are drawn.
		/// </summary>
		public List<CharacterSelectionInfo> GetClassicLocalCharacterSelectionInfo()
		{
			List<CharacterSelectionInfo> infos = new List<CharacterSelectionInfo>();
			
			EPlayerIntelligenceLevel chosenCharLevel = EPlayerIntelligenceLevel.Human;
			infos.Add(new CharacterSelectionInfo(MonoSingleton<Game>.Instance.Setup.SelectedCharacter, chosenCharLevel, 1));

			List<ECharacter> allowedToPlay = new List<ECharacter>();
			foreach (ECharacter character in Enum.GetValues(typeof(ECharacter)))
			{
				if (character != MonoSingleton<Game>.Instance.Setup.SelectedCharacter && IsPlayableCharacter(character))
					allowedToPlay.Add(character);
			}
			
			// Stops at the requested player count or when no unused playable characters remain,
			// whichever comes first.
			while (infos.Count != Data.NumberOfPlayers && allowedToPlay.Count > 0)
			{
				int index = RandomUtils.NextInt(0, allowedToPlay.Count);

				infos.Add(new CharacterSelectionInfo(allowedToPlay[index], GetRandomAILevel(), infos.Count + 1));
				
				allowedToPlay.RemoveAt(index);
			}
			
			return infos;
		}

		/// <summary>
		/// Stores the template ids in Data, where snapshots read them back through
		/// GetRoundTemplatesFromIds, then creates the Round objects.
		/// </summary>
		private void CreateRoundTemplates(List<TRound> roundTemplates)
		{
			List<string> roundIDs = new List<string>(roundTemplates.Count);

			for (int i = 0; i < roundTemplates.Count; i++)
			{
				roundIDs.Add(roundTemplates[i].Id);
			}
			Data.RoundTemplates = roundIDs;

			CreateRounds(roundTemplates);
		}

		private void DestroyRoundTemplates()
		{
			Data.RoundTemplates.Clear();
			Data.RoundTemplates = null;
		}

		/// <summary>
		/// Resolves the ids back to templates in order. Replay setup uses it to rebuild the saved
		/// rounds.
		/// </summary>
		private List<TRound> GetRoundTemplatesFromIds(List<string> id)
		{
			List<TRound> rounds = new List<TRound>(id.Count);

			for (int i = 0; i < id.Count; i++)
			{
				rounds.Add(MonoSingleton<TemplateManager>.Instance.GetTemplate<TRound>(id[i]));
			}

			return rounds;
		}

		/// <summary>
		/// Replaces Data.Rounds with one initialized Round per template. When the configured debug
		/// round is active, it builds a single test round from the debug steps instead.
		/// </summary>
		private void CreateRounds(List<TRound> roundTemplates)
		{
			Debug.Log("GameLogic.CreateRounds()");
			Data.Rounds = new List<Round>(roundTemplates.Count);

			if (!MonoSingleton<ApplicationManager>.Instance.Configuration.DebugRound.m_Actif)
			{
				for (int i = 0; i < roundTemplates.Count; i++)
				{
					// Null templates are skipped, so there can be fewer rounds than templates.
					if (roundTemplates[i] == null) continue;
					Round newRound = new Round();
					newRound.Initialize(roundTemplates[i]);
					Data.Rounds.Add(newRound);
				}
			}
			else
			{
				TRound test = new TRound();
				test.steps = MonoSingleton<ApplicationManager>.Instance.Configuration.DebugRound.GetSteps();
				test.type = 0;
				test.numbCardsToKeep = 0;
				test.roundName = "test";
				test.endOfRoundEvent = MonoSingleton<ApplicationManager>.Instance.Configuration.DebugRound.GetEndOfRound();

				// The same Round instance fills all five debug slots.
				Round newRound = new Round();
				newRound.Initialize(test);
				Data.Rounds.Add(newRound);
				Data.Rounds.Add(newRound);
				Data.Rounds.Add(newRound);
				Data.Rounds.Add(newRound);
				Data.Rounds.Add(newRound);

			}
		}

		/// <summary>
		/// Finalizes each round before dropping the list. Finalize calls this right after
		/// DestroyRoundTemplates.
		/// </summary>
		private void DestroyRounds()
		{
			if (Data != null)
			{
				foreach (Round r in Data.Rounds)
				{
					r.Finalize();
				}
			}
			Data.Rounds.Clear();
			Data.Rounds = null;
		}

		/// <summary>
		/// Spawns one controller per involved template, one per frame, under a new Desperados
		/// object, and sorts each into Marshal, Deputies or the Desperados map. It then links each
		/// player to its desperado and gives classic players default horse setups. It reads Train
		/// and AllPlayers, so both must be set before it runs.
		/// </summary>
		private IEnumerator InstantiateCharacters()
		{

			Debug.Log("GameLogic::InstantiateCharacters()");
			Desperados = new Dictionary<ECharacter, DesperadoController>();
			Deputies = new List<DeputyController>();
			GameObject desperados = new GameObject("Desperados");

			for (int i = 0; i < Data.CharactersInvolved.Count; i++)
			{
				BaseController newCharacter = Instantiate(CharacterDataMap.Value[(ECharacter)Data.CharactersInvolved[i].character].ControllerPrefab.target as GameObject).GetComponent<BaseController>();
				newCharacter.transform.SetParent(desperados.transform, true);
				// Parks the new character far below the scene until it is teleported or spawned on
				// a horse.
				newCharacter.transform.position = new Vector3(0f, -10000f, 0f);

				newCharacter.Initialize(Data.CharactersInvolved[i]);
				Characters.Add(newCharacter);
				switch (Data.CharactersInvolved[i].character)
				{
					case (int)ECharacter.Marshal:
						Marshal = (MarshalController)newCharacter;
						break;
					case (int)ECharacter.Deputy:
						Deputies.Add((DeputyController)newCharacter);
						break;
					default:
						DesperadoController desperado = (DesperadoController)newCharacter;

						// Dictionary.Add throws if two templates produce the same character.
						Desperados.Add(newCharacter.Character, desperado);
						Debug.Log("Desperados.Add(" + newCharacter.Character + ", " + desperado + ")");
						break;
				}

				yield return WaitForEndOfFrame;
			}

			int lastWagonIndex = Train.Wagons.Count - 1;
			int playerIndex = 0;


			for (int i = 0; i < AllPlayers.Count; i++)
			{
				PlayerEntity player = AllPlayers[i];
				if (Desperados.ContainsKey(player.Data.Character))
				{
					player.SetDesperadoController(Desperados[player.Data.Character]);
				}

				//Attribution de valeur de positions par défaut pour les classic
				if (MonoSingleton<Game>.Instance.Setup.GameMode == EGameMode.Classic)
				{
					// Classic mode has no chapter setup, so every player gets a fresh one.
					// Everyone arrives by horse at height layer 1.
					player.Setup = new CharacterSetup();
					player.Setup.comeByHorse = true;
					player.Setup.startingPosition = new TrainPosition();
					// StartingPlayerIndex is already 0 here in classic mode, so playerIndex equals
					// i. Even positions start on the last wagon and odd positions on the one
					// before it. With four players, players 0 and 2 take the last wagon and
					// players 1 and 3 take the second-to-last.
					playerIndex = (Data.StartingPlayerIndex > i ? AllPlayers.Count + i : i);
					player.Setup.startingPosition.wagonIndex = ((Data.StartingPlayerIndex % 2) == (playerIndex % 2) ? lastWagonIndex : lastWagonIndex - 1);

					player.Setup.startingPosition.wagonHeight = 1;
				}
			}
			
			// Deck, then attributes, then loot. Attaching loot casts each player's controller to
			// DesperadoController, so every player needs a desperado here.
			SetPlayerStartingDeck();
			
			AddSetupAttributesToCharacters();
			
			AddInitialLootToPlayers();

			yield return WaitForEndOfFrame;
		}

		/// <summary>
		/// Disposes each character's prefab reference and destroys its object immediately. By the
		/// time Finalize walks Desperados, those entries are already destroyed.
		/// </summary>
		private void DestroyCharacters()
		{
			for (int i = 0; i < Characters.Count; i++)
			{
				CharacterDataMap.Value[Characters[i].Character].ControllerPrefab.Dispose();
				DestroyImmediate(Characters[i].gameObject);
				Characters[i] = null;
			}

			Characters.Clear();
			Marshal = null;
		}

		/// <summary>
		/// Adds each attribute listed in a player's setup once, skipping any the controller already
		/// has.
		/// </summary>
		private void AddSetupAttributesToCharacters()
		{
			foreach (PlayerEntity player in AllPlayers)
			{
				if (player.Setup != null && player.Setup.startingAttributes != null)
				{
					foreach (int element in player.Setup.startingAttributes)
					{
						ECharacterAttribute attr = (ECharacterAttribute)element;
						if (!player.Controller.AttributeSystem.HasAttribute(attr))
							player.Controller.AttributeSystem.AddAttribute(attr);
					}
				}
			}
		}

		/// <summary>
		/// Swaps a player's deck for the setup's starting deck whenever GetTemplate returns one.
		/// Otherwise the deck is left as created.
		/// </summary>
		private void SetPlayerStartingDeck()
		{
			foreach (PlayerEntity player in AllPlayers)
			{
				if (player.Setup != null)
				{
					var introCardsTemplate = MonoSingleton<TemplateManager>.Instance.GetTemplate<TDeck>(player.Setup.startingDeck);
					if (introCardsTemplate != null)
					{
						player.SwapDeck(introCardsTemplate);
					}
				}
			}
		}

		/// <summary>
		/// Classic gives each player one pouch worth 250, held inside. Story gives numbLoots copies
		/// of each bundle's loot template. Each loot object is attached to the controller, and its
		/// data is added to the player.
		/// </summary>
		private void AddInitialLootToPlayers()
		{
			foreach (PlayerEntity player in AllPlayers)
			{
				switch (MonoSingleton<Game>.Instance.Setup.GameMode)
				{
					case EGameMode.Classic:
						LootData lootData = new LootData(ELootType.Pouch, 250, EWagonHeightLayer.Inside);
						Loot newLoot = Loot.CreateNewLootObject(lootData);
						((DesperadoController)player.Controller).AttachLoot(newLoot);
						player.AddLoot(newLoot.LootData);
						break;
					case EGameMode.Story:
						if (player.Setup != null && player.Setup.startingLoot != null)
						{
							foreach (LootTemplateBundle templateBundle in player.Setup.startingLoot)
							{
								for (int i = 0; i < templateBundle.numbLoots; i++)
								{
									TLoot templateLoot = MonoSingleton<TemplateManager>.Instance.GetTemplate<TLoot>(templateBundle.lootType);
									LootData lootData2 = new LootData((ELootType)templateLoot.lootType, templateLoot.value, EWagonHeightLayer.Inside);
									Loot newLoot2 = Loot.CreateNewLootObject(lootData2);
									((DesperadoController)player.Controller).AttachLoot(newLoot2);
									player.AddLoot(newLoot2.LootData);
								}
							}
						}
						break;
				}
			}
		}

		/// <summary>
		/// Shows the HUD, marks Data as started and raises OnGameStarted, then sets up the first
		/// round. That setup only shows the round popup; play begins when the popup closes or
		/// TriggerSchemingPhase is called.
		/// </summary>
		public void StartGame()
		{
			Debug.Log("GameLogic.StartGame()");
			HUDManager.RoundScreen.gameObject.SetActive(true);
			HUDManager.ShowHUD();

			Data.StartGame();

			RaiseOnGameStarted();

			SetupRound();
		}

		/// <summary>
		/// Handles the round popup closing. It snaps the card to the corner, unsubscribes so that
		/// it runs once per round, and launches the round.
		/// </summary>
		private void RoundScreen_OnRoundPopupClosed(AbstractHUDScreen obj)
		{
			Debug.Log("GameLogic::RoundScreen_OnRoundPopupClosed");
			MonoSingleton<Game>.Instance.Logic.HUDManager.RoundScreen.ForceRoundCardInCorner();
			HUDManager.RoundScreen.OnRoundPopupClosed -= RoundScreen_OnRoundPopupClosed;
			TriggerSchemingPhase();
		}

		public void TriggerSchemingPhase()
		{
			Debug.Log("<color=green>GameLogic.TriggerSchemingPhase(m_ReadyToLaunchSchemingPhase="+m_ReadyToLaunchSchemingPhase+")</color>");
			// Guard flag set by SetupRound. The popup-close handler and direct calls can both
			// reach this method, but the round launches only once per setup.
			if (!m_ReadyToLaunchSchemingPhase)
				return;

			m_ReadyToLaunchSchemingPhase = false;
			MonoSingleton<Game>.Instance.Logic.HUDManager.RoundScreen.ForceRoundCardInCorner();
			// Unsubscribes here as well, so a direct call leaves no stale popup handler behind.
			HUDManager.RoundScreen.OnRoundPopupClosed -= RoundScreen_OnRoundPopupClosed;

			StartCurrentRoundEvent();
			
			CommunicationLog.LogRoundStarting();
		}
	
		private void OnRoundStarted()
		{
			Debug.Log("GameLogic.OnRoundStarted()");
			// A one-shot subscription that removes itself.
			MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.OnRoundStarted -= OnRoundStarted;
			
			StartCurrentRoundEvent();
		}

		/// <summary>
		/// Starts the round, hides any loading screen and turns back on the camera movement that
		/// SetupRound turned off.
		/// </summary>
		private void StartCurrentRoundEvent()
		{
			Debug.Log("GameLogic.StartCurrentRoundEvent()");
			LaunchCurrentRound();
			ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.GameLoadingScreen].m_Screen);
			Camera camera = CameraUtils.GetCamera(ECameraCategoryType.Gameplay);
			camera.GetComponent<CameraMovement>().IsActive = true;
		}

		/// <summary>
		/// Subscribes to the round's start, start-of-round-event and end events before Execute, so
		/// the handlers are in place if Execute raises them at once. The += on OnRoundStarted binds
		/// whichever overload matches the event's delegate type.
		/// </summary>
		private void LaunchCurrentRound()
		{
			Debug.Log("GameLogic.LaunchCurrentRound()");

			Round r = Data.Rounds[Data.CurrentRoundIndex];
			r.OnRoundStarted += OnRoundStarted;
			r.OnStartOfRoundEventPhaseCompleted += OnStartOfRoundEventPhaseCompletedHandler;
			r.OnRoundEnded += OnRoundEnded;
			Data.Rounds[Data.CurrentRoundIndex].Execute();
		}

		/// <summary>
		/// Resets the step index, shows the round card popup, stops camera movement and arms the
		/// scheming launch. It does not start the round.
		/// </summary>
		private void SetupRound()
		{
			Debug.Log("<color=green>GameLogic.SetupRound()</color>");
			CurrentRound.CurrentStepIndex = 0;

			HUDManager.RoundScreen.SetCurrentRound(CurrentRound.RoundCard.RoundData);
			HUDManager.RoundScreen.OnRoundPopupClosed += RoundScreen_OnRoundPopupClosed;
			HUDManager.RoundScreen.ShowRoundPopup();

			Camera camera = CameraUtils.GetCamera(ECameraCategoryType.Gameplay);
			camera.GetComponent<CameraMovement>().IsActive = false;

			m_ReadyToLaunchSchemingPhase = true;
		}

		/// <summary>
		/// Advances the round index. Past the last round it stops the game and runs the end-of-game
		/// handling; otherwise it sets up the next round. With five rounds, ending round 4 makes
		/// the index 5, which ends the game.
		/// </summary>
		private void LaunchNextRound()
		{
			Data.CurrentRoundIndex++;

			Debug.Log("GameLogic.LaunchNextRound(CurrentRoundIndex=" + Data.CurrentRoundIndex + ")");
			if (Data.CurrentRoundIndex >= Data.Rounds.Count)
			{
				Data.StopGame();

				if (MonoSingleton<Game>.Instance.Setup.GameMode == EGameMode.Story)
				{
					// Objectives are validated for every story game, but the result is acted on
					// only outside the tutorial.
					List<StoryObjective> objectivesDone;
					bool lChapterWon = MonoSingleton<StoryObjectiveManager>.Instance.ValidateChapterObjective(out objectivesDone);

					// Non-tutorial story chapters stop here without updating play counters or
					// showing the good-game message; a won chapter is saved and its train leaves
					// for the story result screen, a lost one waits on the game-over popup.
					if (MonoSingleton<Game>.Instance.Setup.StoryTemplate.storyType != (int)EStoryType.Tutorial)
					{
						Debug.Log("GameLogic::LaunchNextRound > no play tutorial");
						if (lChapterWon)
						{
							MonoSingleton<Game>.Instance.SaveStoryProgression(true);
							TriggerEndOfGame();
						}
						return;
					}
				}

				// Tutorial chapters reach this point too and count as classic games. GamesPlayed
				// is recomputed as the sum of the story and classic counts.
				Debug.Log("Setting SaveGame values");
				int gamesCount = MonoSingleton<Savegame>.Instance.GetGameData<int>("ClassicGamesPlayed");
				MonoSingleton<Savegame>.Instance.SetGameData<int>("ClassicGamesPlayed", gamesCount + 1);

				MonoSingleton<Savegame>.Instance.SetGameData<int>("GamesPlayed",
					MonoSingleton<Savegame>.Instance.GetGameData<int>("StoryGamesPlayed") +
					MonoSingleton<Savegame>.Instance.GetGameData<int>("ClassicGamesPlayed"));

				if (MonoSingleton<Game>.Instance.Setup.IsOnline)
				{
					gamesCount = MonoSingleton<Savegame>.Instance.GetGameData<int>("ClassicGamesPlayedOnline");
					MonoSingleton<Savegame>.Instance.SetGameData<int>("ClassicGamesPlayedOnline", gamesCount + 1);
				}

				// The end-of-game handling and OnGameEnded both wait for the good-game message's
				// callback.
				ShowGoodGame(() =>
				{
					TriggerEndOfGame();
					RaiseGameEnded();
				});
			}
			else
			{
				SetupRound();
			}
		}

		private void ShowGoodGame(Action callback)
		{
			Debug.Log("GameLogic.ShowGoodGame()");
			HUDManager.ShowMessageGoodGame(callback);
		}

		/// <summary>
		/// Disables the HUD and locks the camera. After a one-second wait, or none, the train moves
		/// off screen, and its callback opens the winner screen.
		/// </summary>
		public void TriggerEndOfGame()
		{
			HUDManager.DisableAllHudInteractibleElements();
			Debug.Log("GameLogic.TriggerEndOfGame()");
			CameraUtils.GameplayCamera.BlockAllCameraInput();

			float delay = 1f;
			// Skips the one-second wait when ShowWagonsOnScreen returns true.
			if (CameraUtils.GameplayCamera.ShowWagonsOnScreen(new List<int>() { 0 }, false, 2))
			{
				delay = 0f;
			}

			CharacterActionSequence sequence = new CharacterActionSequence(() =>
			{
				Train.MoveTrainOffScreen(ShowWinnerScreen);
			});
			sequence.Append(new WaitCharacterAction(delay, null, true));
			sequence.Execute();
		}

		private void OnStartOfRoundEventPhaseCompletedHandler(Round r)
		{
			// A one-shot handler per round that removes itself before forwarding.
			r.OnStartOfRoundEventPhaseCompleted -= OnStartOfRoundEventPhaseCompletedHandler;
			RaiseOnStartOfRoundEventPhaseCompleted(r);
		}

		private void OnRoundEnded(Round round)
		{
			Debug.Log("GameLogic.OnRoundEnded()");
			round.OnRoundEnded -= OnRoundEnded;
			round.ActionPhase.OnActionComplete -= OnActionCompleted;
			round.ActionPhase.OnPreActionStepChange -= OnPreStepChange;
			round.ActionPhase.OnActionStepChange -= OnStepChange;

			round.SchemingPhase.OnPreSchemingPhaseStepChanged -= OnPreStepChange;
			round.SchemingPhase.OnSchemingPhaseStepChanged -= OnStepChange;
			round.SchemingPhase.OnSchemingPlayerTurn -= OnSchemingPlayerTurn;
			round.ActionPhase.OnActionPlayerTurn -= OnActionPlayerTurn;

			// RoundEnded is raised before the played cards go back to their owners, so listeners
			// run while the pile still holds them.
			RaiseRoundEnded(round);

			// Cards go back to their owners and the starting player advances before the next round
			// is set up, because SetupRound relies on both.
			ReturnCardsToPlayers();
			IncrementFirstPlayerIndex();
			LaunchNextRound();
		}

		private void OnActionCompleted(ActionData data)
		{
			RaiseActionCompleted(data);
		}

		private void OnPreStepChange(ERoundStepType stepType)
		{
			RaiseOnPreStepChanged(stepType);
		}

		/// <summary>
		/// Updates the HUD step marker from CurrentStepIndex before forwarding the event.
		/// </summary>
		private void OnStepChange(ERoundStepType stepType)
		{
			MonoSingleton<Game>.Instance.Logic.HUDManager.RoundScreen.SetCurrentStep(MonoSingleton<Game>.Instance.Logic.CurrentStepIndex);
			RaiseOnStepChanged(stepType);
		}


		private void OnActionPlayerTurn(ECharacter character)
		{
			Debug.Log("GameLogic.OnActionPlayerTurn(character=" + character + ")");
			RaiseOnPlayerTurn(character, false);
		}

		private void OnSchemingPlayerTurn(ECharacter character)
		{
			Debug.Log("GameLogic.OnSchemingPlayerTurn(character=" + character + ")");
			RaiseOnPlayerTurn(character, false);
		}


		#region return cards

		private void ReturnCardsToPlayers()
		{
			// Empties the shared played-card pile and hands each card back to the player whose
			// character owns it.
			List<ActionData> cards = CardPlayed.DrawCard(CardPlayed.CardCount);
			for (int i = 0; i < AllPlayers.Count; i++)
				AllPlayers[i].Deck.ReturnCard(cards.FindAll(x => x.Owner == AllPlayers[i].Data.Character));
		}

		#endregion


		/// <summary>
		/// Copies Players, so sorting does not reorder the game's own list. Totals are summed again
		/// inside every comparison.
		/// </summary>
		private List<PlayerEntity> GetBestLooter()
		{
			List<PlayerEntity> bestLooter = new List<PlayerEntity>(Data.Players);

			// Sorts by total loot value, highest first. Players with equal totals compare as 0.
			bestLooter.Sort((x, y) =>
			{
				int xValue = 0;
				int yValue = 0;

				foreach (LootData ld in x.Data.Loots)
				{
					xValue += ld.LootValue;
				}

				foreach (LootData ld in y.Data.Loots)
				{
					yValue += ld.LootValue;
				}

				if (xValue < yValue)
				{
					return 1;
				}
				else if (xValue > yValue)
				{
					return -1;
				}
				else
				{
					return 0;
				}
			});

			return bestLooter;
		}

		/// <summary>
		/// Stops the game sounds and sets every wagon's left-side fire off before the results
		/// appear.
		/// </summary>
		private void Dispose()
		{
			StopGameSounds();

			for (int i = 0; i < Train.Wagons.Count; i++)
			{
				Train.Wagons[i].SetOnFire(false, ESide.Left);
			}
		}

		/// <summary>
		/// Awards the best shooter. A non-tutorial story game then opens the story result screen.
		/// Any other game is marked over and quits to the result screen with a copy of Players.
		/// </summary>
		public void ShowWinnerScreen()
		{
			Debug.Log("GameLogic.ShowWinnerScreen()");
			Dispose();
			FindBestShooter();

			if (MonoSingleton<Game>.Instance.Setup.GameMode == EGameMode.Story && MonoSingleton<Game>.Instance.Setup.StoryTemplate.storyType != (int)EStoryType.Tutorial)
			{
				ShowStoryWinnerScreen();
				return;
			}

			m_gameIsOver = true;
			MonoSingleton<Game>.Instance.QuitGame(EEndGameReason.QuitResultScreen, EScreen.ResultScreen, false, new List<PlayerEntity>(Players));
		}
			
		private void ShowStoryWinnerScreen()
		{
			MonoSingleton<Game>.Instance.HideScreen(EScreen.GameHudScreen);
			MonoSingleton<Game>.Instance.ShowScreen(EScreen.ResultScreenStory);
		}

		/// <summary>
		/// Moves every wagon's loot to players: all of it to the selected character's player when
		/// havePlayerWin, otherwise each piece to a random active player. It then randomizes
		/// bullets and shows the results.
		/// </summary>
		public void FinishGameWithRandomResult(bool havePlayerWin)
		{
			List<Loot> lootToGiveUp = new List<Loot>();
			foreach (Wagon w in Train.Wagons)
			{
				lootToGiveUp.AddRange(w.RemoveAllLoots());
			}

			foreach (Loot l in lootToGiveUp)
			{
				PlayerEntity chosenPlayer =	havePlayerWin ? 
											GetPlayerWithCharacter(MonoSingleton<Game>.Instance.Setup.SelectedCharacter) : 
											Players[RandomUtils.NextInt(Players.Count)];
				chosenPlayer.AddLoot(l.LootData);
			}

			foreach (PlayerEntity p in Players)
			{
				// Assigns each player a random bullets-left value from RandomUtils.NextInt(7).
				p.Data.BulletsLeft = RandomUtils.NextInt(7);
			}

			ShowWinnerScreen();
		}

		/// <summary>
		/// Removes any earlier award from each player before recounting, so repeated calls do not
		/// stack it. With shot counts 0, 3, 3 and 2, both players with 3 get the award.
		/// </summary>
		public List<Player> FindBestShooter()
		{
			// The threshold starts at 1, so players who fired no shots never get the award. Tied
			// players all receive it.
			int shotsFired = 1;
			List<Player> bestShooters = new List<Player>();
			foreach (PlayerEntity c in Data.Players)
			{
				c.RemoveBestShotAward();
				int bulletFired = c.Data.BulletsFired;
				if (bulletFired > shotsFired)
				{
					shotsFired = bulletFired;
					bestShooters.Clear();
					bestShooters.Add(c);
				}
				else if (bulletFired == shotsFired)
				{
					bestShooters.Add(c);
				}
			}

			foreach (Player player in bestShooters)
			{
				player.GiveBestShotAward();
			}
			return bestShooters;
		}

		#region Event Handling

		public void PauseGame()
		{
			// Pausing is ignored in online games.
			if (MonoSingleton<Game>.Instance.Setup.IsOnline)
			{
				return;
			}

			m_GameIsPaused = true;
		}

		/// <summary>
		/// Acts only when paused, so a resume without a pause does not call Round.ResumeGame.
		/// </summary>
		public void ResumeGame()
		{
			Debug.Log("GameLogic.ResumeGame()");
			if (m_GameIsPaused)
			{
				m_GameIsPaused = false;
				if (CurrentRound != null)
				{
					CurrentRound.ResumeGame();
				}
			}
		}

		/// <summary>
		/// Relays the round's phase events through this class while the round lasts, raises
		/// RoundStarted, and moves the music to its scheming phase.
		/// </summary>
		private void OnRoundStarted(Round round)
		{
			Debug.Log("GameLogic.OnRoundStarted()");
			// Every phase subscription made here is removed again in OnRoundEnded.
			round.OnRoundStarted -= OnRoundStarted;
			round.ActionPhase.OnActionComplete += OnActionCompleted;
			round.ActionPhase.OnPreActionStepChange += OnPreStepChange;
			round.ActionPhase.OnActionStepChange += OnStepChange;

			round.SchemingPhase.OnPreSchemingPhaseStepChanged += OnPreStepChange;
			round.SchemingPhase.OnSchemingPhaseStepChanged += OnStepChange;
			round.SchemingPhase.OnSchemingPlayerTurn += OnSchemingPlayerTurn;
			round.ActionPhase.OnActionPlayerTurn += OnActionPlayerTurn;
			
			RaiseRoundStarted(round);

			MonoSingleton<SoundManager>.Instance.SetGameMusicToGamePhase(ERoundPhase.Scheming, 4f);
		}
		#endregion

		private void PauseApplication()
		{
			if (MonoSingleton<Game>.Instance.Setup.IsOnline)
			{
				MonoSingleton<Game>.Instance.QuitGame(EEndGameReason.QuitPauseScreen, EScreen.MainMenuScreen, false, null);
			}
		}

		#region Debug

		/// <summary>
		/// Finds a round template with that name that differs from the current round's data. It
		/// inserts the new round at index 0, force-ends the current round and executes the new one,
		/// then shows it on the HUD.
		/// </summary>
		public void ForceRound(string nameValue)
		{
			List<TRound> rounds = MonoSingleton<TemplateManager>.Instance.GetTemplateListByType<TRound>();
			foreach (TRound tr in rounds)
			{
				if (tr.Name.Equals(nameValue) && !Data.CurrentRound.RoundCard.RoundData.Equals(tr))
				{
					Round newRound = new Round();
					newRound.Initialize(tr);

					// The forced round is inserted at index 0 and becomes the current round.
					Data.Rounds.Insert(0, newRound);
					Data.CurrentRound.ForceRoundEnd();
					Data.CurrentRoundIndex = 0;
					Data.CurrentRound.Execute();
					MonoSingleton<Game>.Instance.Logic.HUDManager.RoundScreen.SetCurrentRound(tr);
					break;
				}
			}
		}

		/// <summary>
		/// By default every human first becomes a hard AI, then the named character's player
		/// becomes human.
		/// </summary>
		public void PossessPlayer(ECharacter player, bool replaceCurrentHuman = true)
		{
			if (replaceCurrentHuman)
				ReplaceHumanByAI(EPlayerIntelligenceLevel.AI_Hard);
			SwapPlayerAgent(player, EPlayerIntelligenceLevel.Human);
		}

		public void ReplaceHumanByAI(EPlayerIntelligenceLevel level)
		{
			ECharacter human;
			// Repeats until no human is left. Each swap turns one human into an AI, so the loop
			// ends.
			do
			{
				human = GetHumanPlayer();
				if (human != ECharacter.None) 
					SwapPlayerAgent(human, level);
			}
			while (human != ECharacter.None);
		}

		/// <summary>
		/// Returns the first active human's character, or None when every active player is an AI.
		/// </summary>
		public ECharacter GetHumanPlayer()
		{
			for (int i = 0; i < Data.Players.Count; i++)
				if (Data.Players[i].IntelligenceLevel == EPlayerIntelligenceLevel.Human)
					return Data.Players[i].Controller.Character;
			return ECharacter.None;
		}

		/// <summary>
		/// Does nothing when no active player has that character.
		/// </summary>
		private void SwapPlayerAgent(ECharacter character, EPlayerIntelligenceLevel level)
		{
			PlayerEntity player = GetPlayerWithCharacter(character);
			if (player != null) player.SwapAgent(level);
		}

		#endregion

		/// <summary>
		/// Stops the sounds and moves the audio listener back onto the sound manager. For classic
		/// games it clears the start-of-round events that TriggerVariants appended, then clears the
		/// current round's step.
		/// </summary>
		public void GameCleanup()
		{
			StopGameSounds();
			MonoSingleton<SoundManager>.Instance.SetAudioListenerParent(MonoSingleton<SoundManager>.Instance.gameObject.transform);

			if (MonoSingleton<Game>.Instance.Setup.GameMode == EGameMode.Classic)
			{
				if (Data.Rounds != null)
				{
					foreach (Round round in Data.Rounds)
					{
						// Clears the event lists that TriggerVariants appended to.
						if (round.RoundCard.RoundData.startOfRoundEvents != null)
						{
							round.RoundCard.RoundData.startOfRoundEvents.Clear();
						}
					}
				}
			}

			if (Data.CurrentRound != null)
			{
				if (Data.CurrentRound.CurrentStep != null)
					Data.CurrentRound.CurrentStep.Clear();
			}
		}
	}
}
