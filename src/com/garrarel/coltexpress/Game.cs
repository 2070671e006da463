/*
 * Game is a persistent singleton component that starts, quits, restarts and tears down a game
 * session, routes screen display through one set of methods that also records screen analytics,
 * and reacts to online errors and to the app being paused or resumed. Starting a game runs a chain
 * of one-shot ScreenManager.OnLevelChanged handlers. LoadGameScene loads an empty menu scene, then
 * the Gameplay scene, then instantiates the GameLogic prefab and calls Logic.CreateGame. Quitting
 * runs the reverse chain, through an empty scene and then the empty menu scene, and ends on the
 * screen stored in m_OnQuitScreen. Each handler unsubscribes itself before subscribing the next
 * one, so each step fires once per chain. Setup lives as long as this object, while Logic and
 * m_GameLogic exist only between game creation and DestroyGameCoRoutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RentaBex.Common.Plugin.Domain.Data;
using RentaBex.Online.Unity3d;
using com.zenmerix.async;
using com.garrarel.coltexpress.ia;
using com.garrarel.coltexpress.templates;
using com.garrarel.coltexpress.Tutorial;
using ZenmeRix.DoW.ColtExpress.Messages;
using BelmeZa;
using UnityEngine;

using Coroutine = UnityEngine.Coroutine;
using Object = System.Object;
using Random = UnityEngine.Random;
using TutorialManager = allalor.coltexpress.Tutorial.TutorialManager;
using com.zenmerix.menu;
using UnityEngine.SceneManagement;
using S = com.garrarel.coltexpress.templates.TGameSettings.TDisplaySettings;
namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Reached through MonoSingleton&lt;Game&gt;.Instance, including from its own methods; Init
	/// below is the base class's setup hook and runs before Start.
	/// </summary>
	public class Game : MonoSingleton <Game> 
	{
		public const int SAVE_VERSION = 1;
		public const int MIN_PLAYER_COUNT = 3;
		public const int CHAPTER_COUNT_PER_PERSO = 5;

        /// <summary>
        /// Created once in Init and reused across games, so its fields (mode, chapter, selected
        /// character, online flag) carry over from one game to the next and are read after a game
        /// ends.
        /// </summary>
        public GameSetup Setup { get; private set; }
        /// <summary>
        /// Set when the Gameplay scene loads or by CreateReplayLogic, and cleared to null by
        /// DestroyGameCoRoutine; QuitGameCoroutine and RestartGame take their short path when it is
        /// null.
        /// </summary>
        public GameLogic Logic { get; private set; }
        /// <summary>
        /// GameTimeActive and GameTimeGameplay are written by other code; in this class they are
        /// only read, when LogGameStop reports them.
        /// </summary>
        public float GameTimeActive { get; set; }
        public float GameTimeGameplay { get; set; }
        /// <summary>
        /// Score and Rank are reported by LogGameStop only in Classic mode.
        /// </summary>
        public int Score { get; set; }
        public int Rank { get; set; }

        /// <summary>
        /// False both when no logic exists and when the logic exists but reports it is not running.
        /// </summary>
        public bool GameIsRunning
        {
            get { return Logic != null && Logic.IsRunning; }
        }

        #region online
        /// <summary>
        /// Assigned outside this class; DestroyGame resets its state to None when a game ends.
        /// </summary>
        public MatchMakingManager MatchMaking;
        public OnlineVersionChecker OnlineVersionChecker { get; private set; }
        /// <summary>
        /// Resources path loaded through RData.FromPath, both for normal games and for replays.
        /// </summary>
        const string GAMELOGIC_PREFAB_PATH = "Prefabs/Game/GameLogic";

        #endregion online
        /// <summary>
        /// The instantiated GameLogic prefab; Logic is its GameLogic component, and both are
        /// released together in DestroyGameCoRoutine.
        /// </summary>
        private GameObject m_GameLogic;
        /// <summary>
        /// Screen that the quit chain shows once the menu scene is loaded. None means no screen is
        /// shown, which is how RestartGame stops OnSceneLoaded from opening a menu.
        /// </summary>
        private EScreen m_OnQuitScreen;
        /// <summary>
        /// Init info for m_OnQuitScreen; OnSceneLoaded ignores it when the target is StoryScreen
        /// and passes the selected character instead.
        /// </summary>
        private object m_onQuitScreenInitInfo;
        /// <summary>
        /// m_CurrentScreen, m_ScreenAppearTime, m_LastScreen and m_ScreenCount hold AddScreen's
        /// tracking state: the last requested screen, when it was requested, and how many
        /// transitions have been logged.
        /// </summary>
        private EScreen m_CurrentScreen;
        private float m_ScreenAppearTime;
        private EScreen m_LastScreen;
        private int m_ScreenCount;
        /// <summary>
        /// CreateGame stores these two values because the scene loads finish later, inside
        /// OnGameplaySceneLoaded.
        /// </summary>
        private EScreen m_ScreenToClose;
        private List<CharacterSelectionInfo> m_CharacterSelectionInfo;

        // templates
        private TGameSettings m_DefaultGameSettings;
        /// <summary>
        /// Resolved on first access from the first TGameSettings template and cached after that, so
        /// later reads keep returning that first instance.
        /// </summary>
        public TGameSettings DefaultGameSettings
        {
            get
            {
                if (m_DefaultGameSettings == null)
                {
                    m_DefaultGameSettings = MonoSingleton<TemplateManager>.Instance.GetTemplateListByType<TGameSettings>()[0];
                }
                return m_DefaultGameSettings;
            }
        }

        public float m_GameSpeed = 2f;
        public float m_NoCamMovementWaitTime = 0.25f;

        /// <summary>
        /// Setup and OnlineVersionChecker are created here, so they exist before Start subscribes
        /// the error handlers.
        /// </summary>
        protected override void Init()
        {
            Setup = new GameSetup();
            OnlineVersionChecker = new OnlineVersionChecker();

            m_CurrentScreen = EScreen.None;

            // ApplicationManager may not exist yet when Init runs, so the pause and resume
            // subscription is deferred to a coroutine that waits for it.
            StartCoroutine(WaitEndInitManager());
        }

        private ErrorPopup m_ErrorPopup;
        private bool m_ManualLogout = false;
        /// <summary>
        /// Hooks online socket errors, REST account errors and server disconnects into the error
        /// handling region, and adds the top menu bar whenever one of the main menus loads.
        /// </summary>
        void Start()
        {
            MonoSingleton<DoWOnlineManager>.Instance.ServerConnection.ErrorEvent += OnOnlineErrorHandler;
            MonoSingleton<DoWAccountManager>.Instance.OnErrorEvent += OnRestAPIErrorReceive;
            MonoSingleton<DoWOnlineManager>.Instance.Menu.DisconnectedFromServerEvent += OnDisconnectedFromServerEvent;

            ScreenManager.OnScreenLoaded += ScreenManager_OnScreenLoaded_ForMenuTop;
        }


        /// <summary>
        /// Pause and resume handlers are removed only when ApplicationManager still exists, so
        /// teardown does not reach for a manager that has already gone.
        /// </summary>
        public void OnDestroy()
        {
            if (MonoSingleton<ApplicationManager>.IsInstantiated)
            {
                MonoSingleton<ApplicationManager>.Instance.ApplicationPaused -= OnApplicationPauseDuringGamePlay;
                MonoSingleton<ApplicationManager>.Instance.ApplicationResumed -= OnApplicationResumeDuringGamePlay;
            }
        }

        /// <summary>
        /// Polls once per end of frame until ApplicationManager exists, for at most 10000 frames,
        /// and then subscribes in either case. Each waiting frame logs the remaining count.
        /// </summary>
        private IEnumerator WaitEndInitManager()
        {
            WaitForEndOfFrame wait = new WaitForEndOfFrame();
            int security = 10000;
            while (!MonoSingleton<ApplicationManager>.IsInstantiated && security>0)
            {
                Debug.Log(security);
                security--;
                yield return wait;
            }
            // These handlers act only while the Gameplay scene is active (see the pause region).
            MonoSingleton<ApplicationManager>.Instance.ApplicationPaused += OnApplicationPauseDuringGamePlay;
            MonoSingleton<ApplicationManager>.Instance.ApplicationResumed += OnApplicationResumeDuringGamePlay;     
            security = 10000;
        }
        #region GloClasses

        /// <summary>
        /// Only stores the arguments and starts the scene chain. The screen to close is hidden
        /// later, once the Gameplay scene has loaded, and the character list, null included, is
        /// passed unchanged to Logic.CreateGame.
        /// </summary>
        public void CreateGame(EScreen aScreenToClose = EScreen.None, List<CharacterSelectionInfo> aList = null)
		{
			Debug.Log("Game.CreateGame()");
			m_ScreenToClose = aScreenToClose;
			m_CharacterSelectionInfo = aList;
			LoadGameScene();
		}


		/// <summary>
		/// Loads the game logic without creating a game: a replay sets its game up from the saved
		/// snapshot instead (GameLogic.LoadAndLaunchReplay).
		/// </summary>
		public void CreateReplayLogic()
		{
			// Unlike OnGameplaySceneLoaded, no scene change happens here and Logic.CreateGame is
			// not called; DestroyGame tears this instance down the same way.
			m_GameLogic = Instantiate(RData.FromPath(GAMELOGIC_PREFAB_PATH, typeof(GameObject)).target) as GameObject;
			Logic = m_GameLogic.GetComponent<GameLogic>();
		}

		/// <summary>
		/// Resets matchmaking at once, but the teardown itself runs as a coroutine over later
		/// frames and the caller does not wait for it. RestartGame calls DestroyGameCoRoutine
		/// directly when it must wait.
		/// </summary>
		public void DestroyGame(EEndGameReason aReason)
		{
			Debug.Log("Game::DestroyGame "+aReason.ToString());
			MonoSingleton<Game>.Instance.MatchMaking.ChangeStateSimple(MatchMakingManager.EMatchMakingState.None);
			StartCoroutine(DestroyGameCoRoutine(aReason));
		}

		private IEnumerator DestroyGameCoRoutine(EEndGameReason aReason)
		{
            Debug.Log("Game::DestroyGameCoRoutine " + aReason.ToString());

			// The character skin achievement is granted only for these three endings. For example,
			// quitting a game played as Doc completes SkinDoc; a character with no case here
			// leaves None, and nothing is completed.
			if( (aReason == EEndGameReason.GameQuit) || (aReason == EEndGameReason.NextChapterResultScreen) || (aReason == EEndGameReason.RetryResultScreen))
			{
				EAchievement achievement = EAchievement.None;
				switch (MonoSingleton<Game>.Instance.Setup.SelectedCharacter)
				{
				case ECharacter.Belle:
					achievement = EAchievement.SkinBelle;
					break;
				case ECharacter.Cheyenne:
					achievement = EAchievement.SkinCheyenne;
					break;
				case ECharacter.Django:
					achievement = EAchievement.SkinDjango;
					break;
				case ECharacter.Doc:
					achievement = EAchievement.SkinDoc;
					break;
				case ECharacter.Ghost:
					achievement = EAchievement.SkinGhost;
					break;
				case ECharacter.Tuco:
					achievement = EAchievement.SkinTuco;
				break;
				}

				if (achievement != EAchievement.None)
				{
					MonoSingleton<AchievementManager>.Instance.Complete(achievement);
				}
			}

			// Logged before Logic.DestroyGame and before Logic is cleared, because LogGameStop
			// reads the player count and the round and step indexes from Logic.
			LogGameStop(aReason);

			// Waits for the logic's own teardown before its GameObject is destroyed.
			yield return Logic.DestroyGame();
			Logic = null;

			Destroy(m_GameLogic);
			m_GameLogic = null;
			Logic = null;
		}

		/// <summary>
		/// Receives every screen's animation-in event while subscribed, but acts only on the
		/// default transition. It then unsubscribes, so later transitions do not reopen the loading
		/// screen. Priority 20 with hideOther false puts the loading screen above the transition
		/// without removing it.
		/// </summary>
		private void OnTransitionInDone(RData aTriggeringScreenRData, UIScreen aTriggeringScreen)
		{
            RDataAndLayer defaultTransition = EScreenMap.Value[EScreen.DefaultTransition];
            if ( aTriggeringScreenRData.Equals(defaultTransition.m_Screen))
			{
				// Show the loading screen on top of the transition screen
				ScreenManager.OnScreenAnimationInDone -= OnTransitionInDone;
				MonoSingleton<Game>.Instance.ShowScreen(EScreen.GameLoadingScreen, null, 20, false);
				MonoSingleton<Game>.Instance.HideScreen(EScreen.MenuTopScreen);
				MonoSingleton<Game>.Instance.HideScreen(EScreen.StoryScreen);
				MonoSingleton<Game>.Instance.HideScreen(EScreen.MainMenuScreen);
				if(Setup.IsOnline)
				{
					MonoSingleton<Game>.Instance.HideScreen(EScreen.MatchMakingScreen);
				}
			}
		}

		/// <summary>
		/// Builds the match-stop analytics event from Setup and Logic, so it must run while Logic
		/// is still set. It also records the end reason as LastQuitReason on the analytics manager.
		/// </summary>
		private void LogGameStop(EEndGameReason aReason)
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			// Classic games report "classic"; other modes report character and one-based chapter,
			// padded to two digits. For example, Belle at chapter index 2 gives "Belle_03", and
			// index 9 gives "Belle_10".
			data["map_id"] = (MonoSingleton<Game>.Instance.Setup.GameMode == EGameMode.Classic) ? "classic" : MonoSingleton<Game>.Instance.Setup.SelectedCharacter + "_" + (MonoSingleton<Game>.Instance.Setup.CurrentChapterIndex+1).ToString("00");
			data["Player_Count_Human"] = MonoSingleton<Game>.Instance.Logic.HumanPlayerCount.ToString();
			data["Time_Active"] = MonoSingleton<Game>.Instance.GameTimeActive.ToString();
			data["Time_Gameplay"] = MonoSingleton<Game>.Instance.GameTimeGameplay.ToString();
			data["GameRound"] = (MonoSingleton<Game>.Instance.Logic.CurrentRoundIndex + 1).ToString();
			// -1 when no round is active; otherwise the one-based step, for example step index 0
			// gives "1".
			data["GameTurn"] = ((MonoSingleton<Game>.Instance.Logic.CurrentRound != null) ? (MonoSingleton<Game>.Instance.Logic.CurrentStepIndex + 1) : -1).ToString();
			data["EndReason"] = aReason.ToString();
			MonoSingleton<AmplitudeManager>.Instance.LastQuitReason = aReason;
			data["IsOnline"] = MonoSingleton<Game>.Instance.Setup.IsOnline.ToString();
            // "QuickPlay" only for quick-play Classic games; every other case reports the mode
            // name.
            data["Game_Mode"] = (MonoSingleton<Game>.Instance.Setup.GameMode == EGameMode.Classic && MonoSingleton<Game>.Instance.Setup.IsQuickPlay) ? "QuickPlay" : MonoSingleton<Game>.Instance.Setup.GameMode.ToString();
            if (MonoSingleton<Game>.Instance.Setup.GameMode == EGameMode.Classic)
			{
				data["Score"] = MonoSingleton<Game>.Instance.Score.ToString();
				data["Rank"] = MonoSingleton<Game>.Instance.Rank.ToString();
			}
			else if(MonoSingleton<Game>.Instance.Setup.GameMode == EGameMode.Story)
			{
				// Story type name followed by the one-based chapter, for example chapter index 0
				// gives the type name followed by "1".
				data["Chapter"] = ((EStoryType) MonoSingleton<Game>.Instance.Setup.StoryTemplate.storyType).ToString() + (MonoSingleton<Game>.Instance.Setup.CurrentChapterIndex + 1).ToString();
			}
			data["match_session_id"] = MonoSingleton<Game>.Instance.Setup.SessionId;
			MonoSingleton<AmplitudeManager>.Instance.LogEvent(AmplitudeEvent.MatchStop, data);
		}

		/// <summary>
		/// Resets the launch method, clears tutorials and saves story progress synchronously,
		/// before the teardown coroutine starts, while Setup still describes the finished game.
		/// </summary>
		public void QuitGame(EEndGameReason aReason, EScreen aOnQuitNextScreen = EScreen.MainMenuScreen, bool aSuccess = false, object aScreenInitInfo = null)
		{
			Debug.Log("Game::QuitGame " + aReason + " for " + aOnQuitNextScreen);
			MonoSingleton<Game>.Instance.Setup.LaunchMethod = ELaunchMethod.Main;
			MonoSingleton<TutorialManager>.Instance.ClearAllTutorials();
			CommunicationLog.ResetFilePathToDefault();

			SaveStoryProgression(aSuccess);
			StartCoroutine(QuitGameCoroutine(aOnQuitNextScreen, aReason, aScreenInitInfo));
		}

		/// <summary>
		/// Restarts the same game without going through a menu screen; see RestartGame.
		/// </summary>
		public void Retry(EEndGameReason aReason)
		{
			StartCoroutine(RestartGame(aReason));
		}

		/// <summary>
		/// Without logic, it jumps straight to the menu-scene step. With logic, it cleans up,
		/// starts the unawaited DestroyGame, and loads the empty scene. The handler is subscribed
		/// before ChangeLevel so that the level-changed event cannot be missed.
		/// </summary>
		public IEnumerator QuitGameCoroutine(EScreen aOnQuitNextScreen, EEndGameReason aReason,object aScreenInitInfo)
		{
            Debug.Log("Game::QuitGameCoroutine " + aReason + " for " + aOnQuitNextScreen);

            m_OnQuitScreen = aOnQuitNextScreen;
			m_onQuitScreenInitInfo = aScreenInitInfo;
			if(Logic == null)
			{
				// The scene name is not read by the handler, so an empty string stands in.
				OnEmptySceneLoaded(string.Empty);
			}
			else
			{
				Logic.GameCleanup();
				DestroyGame(aReason);

				RData vScene = ESceneMap.Value[EScene.EmptyScene];

				ScreenManager.OnLevelChanged += OnEmptySceneLoaded;

				yield return ScreenManager.Instance.ChangeLevel(vScene);
			}
		}

		/// <summary>
		/// Acts only for a successful Story game. The stored count under the story template's name
		/// is how many chapters are unlocked, and finishing chapter index N implies N+1. For
		/// example, stored 2 and finishing index 2 gives 3 &gt; 2, which unlocks and saves 3.
		/// Replaying index 0 gives 1, which is not greater, so only the milestone event and the
		/// play counters are recorded.
		/// </summary>
		public void SaveStoryProgression(bool aSuccess)
		{
			Debug.Log("Game::SaveStoryProgression > Mode Story : " + (MonoSingleton<Game>.Instance.Setup.GameMode == EGameMode.Story) + ". Story success: " + aSuccess);
			if(MonoSingleton<Game>.Instance.Setup.GameMode == EGameMode.Story && aSuccess)
			{
				Debug.Log("Game::SaveStoryProgression > Story : " + MonoSingleton<Game>.Instance.Setup.StoryTemplate.Name + " chapter "+ MonoSingleton<Game>.Instance.Setup.CurrentChapterIndex + " DONE!!");

				int vUnlockedChapters = MonoSingleton<Savegame>.Instance.GetGameData<int>(MonoSingleton<Game>.Instance.Setup.StoryTemplate.Name);
				int vNewChapters = MonoSingleton<Game>.Instance.Setup.CurrentChapterIndex + 1;

				Dictionary<string, string> milestoneData = new Dictionary<string, string>();
				milestoneData["milestone_type"] = "story";
				milestoneData["milestone_value"] = MonoSingleton<Game>.Instance.Setup.StoryTemplate.Name + "_" + vNewChapters;
				MonoSingleton<AmplitudeManager>.Instance.LogEvent(AmplitudeEvent.Milestone, milestoneData);


				if (vNewChapters > vUnlockedChapters)
				{
					MonoSingleton<AchievementManager>.Instance.Complete(EAchievement.Comic, true);
					Dictionary<string, string> achievementData = new Dictionary<string, string>();
					// Story type name without "Story", plus "_Comic_" and vNewChapters+1. For
					// example, BelleStory finishing index 2 gives "Belle_Comic_4".
					achievementData["AchievementId"] = ((EStoryType)MonoSingleton<Game>.Instance.Setup.StoryTemplate.storyType).ToString().Replace("Story", string.Empty) + "_Comic_" + (vNewChapters + 1);
					achievementData["Award"] = EAchievementCompletion.Gold.ToString();
					MonoSingleton<AmplitudeManager>.Instance.LogEvent(AmplitudeEvent.AchievementDone, achievementData);

					MonoSingleton<Savegame>.Instance.SetGameData<int>(MonoSingleton<Game>.Instance.Setup.StoryTemplate.Name, vNewChapters, SaveData.ESaveType.Both);

					MonoSingleton<AchievementManager>.Instance.Complete(EAchievement.Story_Teller, true);

					// Index 4 and above covers the fifth chapter onward. A story type with no case
					// below leaves the id empty, but the event is still logged.
					if (MonoSingleton<Game>.Instance.Setup.CurrentChapterIndex >= 4)
					{
						string vHeroName = string.Empty;
						switch ((EStoryType)MonoSingleton<Game>.Instance.Setup.StoryTemplate.storyType)
						{
							case EStoryType.BelleStory:
								vHeroName = "VolleyGun";
								break;
							case EStoryType.CheyenneStory:
								vHeroName = "Amulet";
								break;
							case EStoryType.DocStory:
								vHeroName = "Last Car";
								break;
							case EStoryType.GhostStory:
								vHeroName = "Flames";
								break;
							case EStoryType.TucoStory:
								vHeroName = "Flat-Bed Car";
								break;
							case EStoryType.DjangoStory:
								vHeroName = "Dynamite";
								break;
						}
						Dictionary<string, string> heroData = new Dictionary<string, string>();
						heroData["AchievementId"] = vHeroName;
						heroData["Award"] = EAchievementCompletion.Gold.ToString();
						MonoSingleton<AmplitudeManager>.Instance.LogEvent(AmplitudeEvent.AchievementDone, heroData);
					}

				}

				// The story counter is incremented; GamesPlayed is then recomputed as the sum of
				// story and classic counts rather than incremented. For example, story 4 after the
				// increment plus classic 7 gives 11.
				int vStoryGamesPlayed = MonoSingleton<Savegame>.Instance.GetGameData<int>("StoryGamesPlayed");
				MonoSingleton<Savegame>.Instance.SetGameData("StoryGamesPlayed", vStoryGamesPlayed + 1, SaveData.ESaveType.Both);
				MonoSingleton<Savegame>.Instance.SetGameData("GamesPlayed", MonoSingleton<Savegame>.Instance.GetGameData<int>("StoryGamesPlayed") + MonoSingleton<Savegame>.Instance.GetGameData<int>("ClassicGamesPlayed"), SaveData.ESaveType.Both);
			}
		}


        #endregion

        #region screen API

		/// <summary>
		/// Every ShowScreen, ChangeScreen and ShowAndGetScreen overload first calls AddScreen for
		/// analytics and saving, then forwards to ScreenManager with the RData that EScreenMap
		/// holds for the enum value.
		/// </summary>
		public Coroutine ShowScreen(EScreen aScreen)
		{
			AddScreen(aScreen);
			return ScreenManager.Instance.ShowScreen(EScreenMap.Value[aScreen].m_Screen);
		}

		public Coroutine ShowScreen(EScreen aScreen, ScreenManager.Layer aLayer)
		{
			AddScreen(aScreen);
			return ScreenManager.Instance.ShowScreen(EScreenMap.Value[aScreen].m_Screen, aLayer);
		}

		public Coroutine ShowScreen(EScreen aScreen, object aInitInfos)
		{
			AddScreen(aScreen);
			return ScreenManager.Instance.ShowScreen(EScreenMap.Value[aScreen].m_Screen, aInitInfos);
		}

		public Coroutine ShowScreen(EScreen aScreen, Action<UIScreen> aCallback, int aPriority, bool aHideOther)
		{
			AddScreen(aScreen);
			return ScreenManager.Instance.ShowScreen(EScreenMap.Value[aScreen].m_Screen, aCallback, aPriority, aHideOther);
		}

		public Coroutine ShowScreen(EScreen aScreen, object aInitInfos, Action<UIScreen> aCallback, ScreenManager.Layer aLayer,
			int aPriority, bool aHideOther)
		{
			AddScreen(aScreen);
			return ScreenManager.Instance.ShowScreen(EScreenMap.Value[aScreen].m_Screen, aInitInfos, aCallback, aLayer, aPriority, aHideOther);
		}

		public Coroutine ShowScreen(EScreen aScreen, Action<UIScreen> aCallback)
		{
			AddScreen(aScreen);
			return ScreenManager.Instance.ShowScreen(EScreenMap.Value[aScreen].m_Screen, aCallback);
		}

		public Coroutine ShowScreen(EScreen aScreen, object aInitInfos, ScreenManager.Layer aLayer)
		{
			AddScreen(aScreen);
			return ScreenManager.Instance.ShowScreen(EScreenMap.Value[aScreen].m_Screen, aInitInfos, aLayer);
		}

		public Coroutine ShowScreen(EScreen aScreen, object aInitInfos, int aPriority, bool aHideOther)
		{
			AddScreen(aScreen);
			return ScreenManager.Instance.ShowScreen(EScreenMap.Value[aScreen].m_Screen, aInitInfos, aPriority, aHideOther);
		}

		public Coroutine ShowScreen(EScreen aScreen, Action<UIScreen> aCallback, ScreenManager.Layer aLayer)
		{
			AddScreen(aScreen);
			return ScreenManager.Instance.ShowScreen(EScreenMap.Value[aScreen].m_Screen, aCallback, aLayer);
		}

		public Coroutine ShowScreen(EScreen aScreen, object aInitInfos, Action<UIScreen> aCallback)
		{
			AddScreen(aScreen);
			return ScreenManager.Instance.ShowScreen(EScreenMap.Value[aScreen].m_Screen, aInitInfos, aCallback);
		}

		/// <summary>
		/// Hide overloads skip AddScreen, so hiding a screen leaves the tracked current screen
		/// unchanged.
		/// </summary>
		public Coroutine HideScreen(EScreen aScreen)
		{
			return ScreenManager.Instance.HideScreen(EScreenMap.Value[aScreen].m_Screen);
		}

		/// <summary>
		/// aScreen is not used; the given UIScreen instance is what gets hidden.
		/// </summary>
		public Coroutine HideScreen(EScreen aScreen, UIScreen aUIScreen)
		{
			return ScreenManager.Instance.HideScreen(aUIScreen);
		}

		public Coroutine HideScreen(EScreen aScreen, ScreenManager.Layer aLayer)
		{
			return ScreenManager.Instance.HideScreen(EScreenMap.Value[aScreen].m_Screen, aLayer);
		}

		/// <summary>
		/// Hides everything on the layer that EScreenMap assigns to aScreen, not only that screen.
		/// </summary>
		public Coroutine HideScreenLayer(EScreen aScreen)
		{
			return ScreenManager.Instance.HideScreenLayer(EScreenMap.Value[aScreen].m_Layer);
		}

		public Coroutine ChangeScreenWithoutTransition(EScreen aScreen, object aScreenInfo)
		{
			AddScreen(aScreen);
			return ScreenManager.Instance.ChangeScreenWithoutTransition(EScreenMap.Value[aScreen].m_Screen, aScreenInfo);
		}

		public Coroutine ChangeScreenWithoutTransition(EScreen aScreen)
		{
			AddScreen(aScreen);
			return ScreenManager.Instance.ChangeScreenWithoutTransition(EScreenMap.Value[aScreen].m_Screen);
		}

		public Coroutine ChangeScreen(EScreen aScreen)
		{
			AddScreen(aScreen);
			return ScreenManager.Instance.ChangeScreen(EScreenMap.Value[aScreen].m_Screen);
		}

		public Coroutine ChangeScreen(EScreen aScreen, object aScreenInfos)
		{
			AddScreen(aScreen);
			return ScreenManager.Instance.ChangeScreen(EScreenMap.Value[aScreen].m_Screen, aScreenInfos);
		}

		/// <summary>
		/// Forwards null as the screen info so that the callback lands in the right parameter.
		/// </summary>
		public Coroutine ChangeScreen(EScreen aScreen, Action<UIScreen> aCallback)
		{
			AddScreen(aScreen);
			return ScreenManager.Instance.ChangeScreen(EScreenMap.Value[aScreen].m_Screen, null, aCallback);
		}

		public Coroutine ChangeScreen(EScreen aScreen, object aScreenInfos, Action<UIScreen> aCallback)
		{
			AddScreen(aScreen);
			return ScreenManager.Instance.ChangeScreen(EScreenMap.Value[aScreen].m_Screen, aScreenInfos, aCallback);
		}

		/// <summary>
		/// The returned coroutine yields the shown UIScreen instance to the caller.
		/// </summary>
		public BelmeZa.Coroutine<UIScreen> ShowAndGetScreen(EScreen aScreen)
		{
			AddScreen(aScreen);
			return ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[aScreen].m_Screen);
		}

		public BelmeZa.Coroutine<UIScreen> ShowAndGetScreen(EScreen aScreen, object aInitInfos)
		{
			AddScreen(aScreen);
			return ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[aScreen].m_Screen, aInitInfos);
		}

		/// <summary>
		/// Screens on the analytics manager's exclusion list skip both the save and the tracking.
		/// Every other request saves the game, then logs the previous screen and how long it was
		/// up. For example, MainMenu requested at t=10 and StoryScreen at t=25 log MainMenu, 15
		/// seconds, and the count so far.
		/// </summary>
		private void AddScreen(EScreen aScreen)
		{
			if (MonoSingleton<AmplitudeManager>.Instance.m_ExcludedScreenToTrack.Contains(aScreen))
				return;

			MonoSingleton<Savegame>.Instance.Save();

			m_LastScreen = m_CurrentScreen;
			m_CurrentScreen = aScreen;

			// The first tracked screen after Init has no predecessor, so it only starts the timer
			// and is not counted.
			if (m_LastScreen == EScreen.None)
			{
				m_ScreenAppearTime = Time.time;
				return;
			}

			m_ScreenCount++;

			Dictionary<string, string> data = new Dictionary<string, string>();
			data["ScreenPrevious"] = m_LastScreen.ToString();
			data["ScreenPreviousSec"] = (Time.time - m_ScreenAppearTime).ToString();
			data["ScreenCurrent"] = m_CurrentScreen.ToString();
			data["Screen_Count"] = m_ScreenCount.ToString();

			MonoSingleton<AmplitudeManager>.Instance.LogEvent(AmplitudeEvent.ScreenDisplay, data);
			m_ScreenAppearTime = Time.time;
		}

		/// <summary>
		/// Adds the top bar when the main, story or classic menu loads, unless it is already
		/// present; this keeps the bar from being duplicated. The bar goes through ShowScreen, so
		/// it is also tracked.
		/// </summary>
		private void ScreenManager_OnScreenLoaded_ForMenuTop(RData arg1, UIScreen arg2)
		{
            Debug.Log("Game::ScreenManager_OnScreenLoaded_ForMenuTop " + arg1.name);
			if (arg1 == EScreenMap.Value[EScreen.MainMenuScreen].m_Screen
			    || arg1 == EScreenMap.Value[EScreen.StoryScreen].m_Screen
                || arg1 == EScreenMap.Value[EScreen.ClassicModeScreen].m_Screen
                )
			{
				if(!ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.MenuTopScreen].m_Screen))
					ShowScreen(EScreen.MenuTopScreen);
			}
		}

		/// <summary>
		/// The popup offers only OK, because the cancel button is turned off.
		/// </summary>
		public void ShowNeedToUpdatePopup()
		{
			MonoSingleton<Game>.Instance.ShowScreen(
				EScreen.ErrorPopupScreen,
				(screen) => {
					ErrorPopup popup = screen as ErrorPopup;
					popup.Title = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LOGIN_OOPS");
					popup.Text = LocalizationUtil.LocalizeString(ELocalizationSection.InGame, "LABEL_INGAME_INFO_GAMEUPDATE");
					popup.SetCancelButtonActive(false);
				}
				);
		}

		/// <summary>
		/// If the player is already connected, the callback runs at once. Otherwise the login
		/// popup's layer is cleared first, and the callback runs only when authentication completes
		/// inside the new popup.
		/// </summary>
		public void ShowLoginPopup(Action successCallback)
		{
			if (MonoSingleton<DoWOnlineManager>.Instance.PlayerIsConnected)
			{
                Debug.Log("Game::ShowLoginPopup no necessary");
                successCallback();
			}
			else
			{
				Debug.Log("Game::ShowLoginPopup");
				MonoSingleton<Game>.Instance.HideScreenLayer(EScreen.LoginPopup);
				MonoSingleton<Game>.Instance.ShowScreen(
					EScreen.LoginPopup,
					(x) => { var screen = x as LoginPopup; screen.OnAuthentificationCompleted += successCallback; }
				);
			}

		}

		#endregion

		#region error handling online
		/// <summary>
		/// Stores the popup in m_ErrorPopup. OnDisconnectedFromServerEvent then skips its
		/// reconnection popup, and DisplayErrorPopup(ErrorCode) reuses this instance. When
		/// ShouldBackToMainMenu holds, the OK button is relabelled to the quit text.
		/// </summary>
		public void DisplayErrorPopup(string aTitle, string aDesc,Action callback,bool aCancelBtnActive)
		{
			MonoSingleton<Game>.Instance.ShowScreen(
				EScreen.ErrorPopupScreen,
				(screen) => {
					ErrorPopup popup = screen as ErrorPopup;
					popup.Title = aTitle;
					popup.Text = aDesc;
					popup.SetCancelButtonActive(aCancelBtnActive);
					popup.OnOkClick += callback;
					
					if (ShouldBackToMainMenu())
					{
						popup.OkButtonText = LocalizationUtil.LocalizeString(ELocalizationSection.PauseScreen, "PAUSE_BTN_QUIT");
					}
					m_ErrorPopup = popup;
				}
				);
		}

		/// <summary>
		/// A refused session join gets its own popup, whose OK sends the matchmaking screen back to
		/// the menu. MasterNotFriend is ignored. Any other code reuses an open error popup when one
		/// exists, or opens a new one.
		/// </summary>
		private void DisplayErrorPopup(ErrorCode aErrorCode)
		{
			if (aErrorCode == ErrorCode.SessionJoinRefused)
			{
				GenericPopupScreenInfos infos = new GenericPopupScreenInfos();
				infos.OKCallback = () => {
					Screen_Matchmaking matchmaking = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.MatchMakingScreen].m_Screen) as Screen_Matchmaking;
					matchmaking.GoBackToMenu();
				};
				infos.DisplayCamcelBtn = false;
				infos.Title = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_INVITE_DENIED_HEADER");
				infos.Desc = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_INVITE_DENIED_DESC");
				MonoSingleton<Game>.Instance.ShowScreen(EScreen.GenericPopupScreen, infos);
			}
			else if(aErrorCode == ErrorCode.MasterNotFriend)
			{
				//nothingtodo
			}
			else
			{
				if (ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.ErrorPopupScreen].m_Screen))
				{
					// When an error popup is on screen, that instance replaces the stored
					// reference; otherwise the stored reference keeps its earlier value.
					m_ErrorPopup = (ErrorPopup)ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.ErrorPopupScreen].m_Screen);
				}

				if (m_ErrorPopup != null)
				{
					// The same code arriving again leaves the popup as it is.
					if (m_ErrorPopup.m_ErrorCode == aErrorCode)
					{
						return;
					}
					m_ErrorPopup.Title = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LOGIN_OOPS");
				    m_ErrorPopup.SetCancelButtonActive(false);
					m_ErrorPopup.SetErrorText(aErrorCode);

					if (ShouldBackToMainMenu())
					{
						m_ErrorPopup.OkButtonText = LocalizationUtil.LocalizeString(ELocalizationSection.PauseScreen, "PAUSE_BTN_QUIT");
					}
				}
				else
				{
					ShowScreen(
						EScreen.ErrorPopupScreen,
						(screen) => {
							ErrorPopup popup = screen as ErrorPopup;

							popup.Title = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LOGIN_OOPS");
							popup.SetCancelButtonActive(false);

							popup.SetErrorText(aErrorCode);
							m_ErrorPopup = popup;
							if (ShouldBackToMainMenu())
							{
								m_ErrorPopup.OkButtonText = LocalizationUtil.LocalizeString(ELocalizationSection.PauseScreen, "PAUSE_BTN_QUIT");
							}
								
						});
				}
			}
		}

		/// <summary>
		/// Any stored error popup suppresses the reconnection popup. A manual logout suppresses it
		/// once: ManualLougOut sets the flag, and the next disconnect clears it instead of
		/// prompting.
		/// </summary>
		public void OnDisconnectedFromServerEvent()
		{
			if (m_ErrorPopup != null)// any popup is displayed
			{
				return;
			}
			if (!m_ManualLogout)
				MonoSingleton<DoWOnlineManager>.Instance.ShowReconnectionPopup(() =>
				{
					NetworkErrorBehaviour(EEndGameReason.NetworkError);
				});
			else
				m_ManualLogout = false;
		}

		/// <summary>
		/// The error string is parsed as an ErrorCode name or number, so "12" maps to
		/// (ErrorCode)12. Null or empty strings are ignored, and a string that matches neither
		/// makes Enum.Parse throw.
		/// </summary>
		void OnRestAPIErrorReceive(string error)
		{
			Debug.LogError("Game::OnRestAPIErrorReceive " + error);

			if (string.IsNullOrEmpty(error))
			{
				return;
			}

			var errorCode = (ErrorCode)Enum.Parse(typeof(ErrorCode), error);
			DisplayErrorPopup(errorCode);
		}

		/// <summary>
		/// Only the numeric code is passed on, as its decimal string; the message is copied into
		/// DataError but goes no further.
		/// </summary>
		void OnOnlineErrorHandler(ErrorRequest error)
		{
			DataError vDataError = new DataError();
			vDataError.error_code = error.code.ToString();
			vDataError.error_description = error.msg;
			OnRestAPIErrorReceive(vDataError.error_code);
		}
		/// <summary>
		/// In the Gameplay scene, only online Classic games are quit and local games continue. In
		/// menus, an open custom game screen is switched to local play. Otherwise open online
		/// screens are closed, returning to the main menu when ShouldBackToMainMenu holds; when it
		/// does not, only the generic popup layer is hidden.
		/// </summary>
		public void NetworkErrorBehaviour(EEndGameReason aReason)
		{
			Debug.Log("Game::NetworkErrorBehaviour");
			if (SceneManager.GetActiveScene().name == ESceneMap.Value[EScene.Gameplay].name)
			{
				Debug.Log("Game::NetworkErrorBehaviour on Gameplay");
				if (Setup.GameMode == EGameMode.Classic && Setup.IsOnline)
				{
					Debug.Log("Game::NetworkErrorBehaviour on Gameplay in online");
					MonoSingleton<Game>.Instance.QuitGame(aReason);
				}
				else
				{
					Debug.Log("Game::NetworkErrorBehaviour on Gameplay in local");
				}
			}
			else
			{
				Debug.Log("Game::NetworkErrorBehaviour on Menu");
				if (ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.CustomGameScreen].m_Screen))
				{
					CustomGameScreen customGame = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.CustomGameScreen].m_Screen) as CustomGameScreen;

					if (customGame != null)
					{
						customGame.OnLocalClick();
					}
					return;
				}
				else
				{
					List<EScreen> vScreens = new List<EScreen>();
					List<ScreenManager.Layer> vLayer = new List<ScreenManager.Layer>();
					if (ShouldBackToMainMenu())
					{
						Debug.Log("Game::NetworkErrorBehaviour Back to MainMenu");
						// The generic popup layer is always hidden here, and several screens also
						// add the option screen's layer, so the same layer can be listed more than
						// once.
						vLayer.Add(EScreenMap.Value[EScreen.GenericPopupScreen].m_Layer);
						if (ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.LobbyScreen].m_Screen))
						{
							vScreens.Add(EScreen.LobbyScreen);
						}
						if (ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.ServerBrowser].m_Screen))
						{
							vScreens.Add(EScreen.ServerBrowser);
							vLayer.Add(EScreenMap.Value[EScreen.OptionScreen].m_Layer);
						}
						if (ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.MatchMakingScreen].m_Screen))
						{
							vScreens.Add(EScreen.MatchMakingScreen);
							vLayer.Add(EScreenMap.Value[EScreen.OptionScreen].m_Layer);
						}
						if (ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.InviteScreen].m_Screen))
						{
							vScreens.Add(EScreen.InviteScreen);
						}
						if (ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.LeaderboardScreen].m_Screen))
						{
							vScreens.Add(EScreen.LeaderboardScreen);
							vLayer.Add(EScreenMap.Value[EScreen.OptionScreen].m_Layer);
						}
						// Character selection is closed only in online setups, matching the
						// condition in ShouldBackToMainMenu.
						if (ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.CharacterSelectionScreen].m_Screen)
							&& Setup.IsOnline)
						{
							vScreens.Add(EScreen.CharacterSelectionScreen);
						}
						if (ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.LoginPopup].m_Screen))
						{
							vScreens.Add(EScreen.LoginPopup);
							vLayer.Add(EScreenMap.Value[EScreen.OptionScreen].m_Layer);
						}
						if (ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.RegisterPopup].m_Screen))
						{
							vScreens.Add(EScreen.RegisterPopup);
							vLayer.Add(EScreenMap.Value[EScreen.OptionScreen].m_Layer);
						}
						if (vLayer.Count > 0)
						{
							StartCoroutine(CleanScreenAfterError(vScreens, vLayer, true));
						}
						else
						{
							StartCoroutine(CleanScreenAfterError(vScreens, true));
						}
					}
					else
					{
						vLayer.Add(EScreenMap.Value[EScreen.GenericPopupScreen].m_Layer);
						StartCoroutine(CleanScreenAfterError(vScreens,vLayer, false));
					}
				}
			}
		}

		/// <summary>
		/// Hides the main menu and shows it again, so it is rebuilt after the online screens above
		/// it are gone.
		/// </summary>
		IEnumerator BackToMainMenuError()
		{
			yield return ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.MainMenuScreen].m_Screen);
			yield return ScreenManager.Instance.ShowScreen(EScreenMap.Value[EScreen.MainMenuScreen].m_Screen);

			if (!ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.MenuTopScreen].m_Screen))
			{
			}
		}

		/// <summary>
		/// Hides each listed screen that is still present, one at a time with a frame wait after
		/// each, and skips None entries. An empty list goes straight to the optional return to the
		/// main menu.
		/// </summary>
		IEnumerator CleanScreenAfterError(List<EScreen> aScreensToHide, bool aBackToMainMenu)
		{
			for(int i= 0; i < aScreensToHide.Count; ++i)
			{
				if(aScreensToHide[i] != EScreen.None)
				{
					if(ScreenManager.Instance.ContainsScreen(EScreenMap.Value[aScreensToHide[i]].m_Screen))
					{
						yield return ScreenManager.Instance.HideScreen(EScreenMap.Value[aScreensToHide[i]].m_Screen);
						yield return new WaitForEndOfFrame();
					}
				}
			}
			yield return new WaitForEndOfFrame();
			if (aBackToMainMenu)
				yield return BackToMainMenuError();
		}

		/// <summary>
		/// Layers are hidden before screens, each followed by a frame wait, and then the
		/// screen-list overload finishes the work.
		/// </summary>
		IEnumerator CleanScreenAfterError(List<EScreen> aScreensToHide, List<ScreenManager.Layer> aLayersToHide, bool aBackToMainMenu)
		{
			for (int i = 0; i < aLayersToHide.Count; ++i)
			{
				yield return ScreenManager.Instance.HideScreenLayer(aLayersToHide[i]);
				yield return new WaitForEndOfFrame();
			}
			yield return new WaitForEndOfFrame();
			yield return CleanScreenAfterError(aScreensToHide, aBackToMainMenu);
		}

		/// <summary>
		/// &amp;&amp; binds tighter than ||. Character selection and the default transition count
		/// only when online, while the game loading screen alone returns true even offline.
		/// </summary>
		bool ShouldBackToMainMenu()
		{
			if (ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.LobbyScreen].m_Screen)
				|| ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.MatchMakingScreen].m_Screen)
				|| ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.InviteScreen].m_Screen)
				|| ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.LeaderboardScreen].m_Screen)
				|| ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.ServerBrowser].m_Screen))
			{
				return true;
			}
			if (ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.LoginPopup].m_Screen)
				|| ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.RegisterPopup].m_Screen))
			{
				return true;
			}
			if (Setup.IsOnline
				&& (ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.CharacterSelectionScreen].m_Screen)
					|| ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.DefaultTransition].m_Screen))
				|| ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.GameLoadingScreen].m_Screen))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Marks the session as duplicated on the server connection, disconnects both the menu
		/// connection and the account, and sets the locally stored password entry to empty.
		/// </summary>
		public void DuplicateSession()
		{
			Debug.Log("Game::DuplicateSession");
			MonoSingleton<DoWOnlineManager>.Instance.ServerConnection.DuplicateSession(true);
			MonoSingleton<DoWOnlineManager>.Instance.Menu.Disconnect();
			MonoSingleton<DoWAccountManager>.Instance.Disconnect();
			MonoSingleton<Savegame>.Instance.SetGameData("password", string.Empty, SaveData.ESaveType.Local);
		}

		/// <summary>
		/// Sets the flag that makes the next disconnect skip its reconnection popup.
		/// </summary>
		public void ManualLougOut()
		{
			m_ManualLogout = true;
		}
		#endregion
		#region pause
        /// <summary>
        /// Acts only in the Gameplay scene for online games, leaving the lobby's gameplay when
        /// there is one; offline games are handled on resume.
        /// </summary>
        private void OnApplicationPauseDuringGamePlay()
        {
            Debug.Log("Game::OnApplicationPauseDuringLoading ");
            if (SceneManager.GetActiveScene().name == ESceneMap.Value[EScene.Gameplay].name)
            {
                if(Setup.IsOnline)
                {
                Debug.Log("Game::OnApplicationPauseDuringLoading IsOnline");
                    if (MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay != null)
                        MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.LeaveGame();
                }
            }
        }

        /// <summary>
        /// Online: shows the reconnection popup, whose callback hides any in-game screens still
        /// present and quits to the main menu with NetworkError. Offline: opens the HUD pause menu,
        /// unless the pause layer already has a screen or an active tutorial blocker covers the
        /// view.
        /// </summary>
        private void OnApplicationResumeDuringGamePlay()
        {
            if (SceneManager.GetActiveScene().name == ESceneMap.Value[EScene.Gameplay].name)
            {
                Debug.Log("Game::OnApplicationResumeDuringGamePlay");
                if (Setup.IsOnline)
                {
                    Debug.Log("Game::OnApplicationResumeDuringGamePlay is Online");
                    MonoSingleton<DoWOnlineManager>.Instance.ShowReconnectionPopup(() =>
                    {
                        {
                            if (ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.GameHudScreen].m_Screen))
                            {
                                ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.GameHudScreen].m_Screen);
                            }
                            if (ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.GameplayExtraElements].m_Screen))
                            {
                                ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.GameplayExtraElements].m_Screen);
                            }
                            if (ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.RoundScreen].m_Screen))
                            {
                                ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.RoundScreen].m_Screen);
                            }
                            if (ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.AchievementScreen].m_Screen))
                            {
                                ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.AchievementScreen].m_Screen);
                            }
                            QuitGame(EEndGameReason.NetworkError, EScreen.MainMenuScreen);

                        }
                    });
                }
                else
                {
                    Debug.Log("Game::OnApplicationResumeDuringGamePlay is not Online");
                    if ( ScreenManager.Instance.GetTopScreenOnLayer(ScreenManager.Layer.PauseMenu) == null)
                    {
                        TutorialScreenController s = ScreenManager.Instance.GetTopScreenOnLayer(ScreenManager.Layer.Tutorial) as TutorialScreenController;

                        // Unity's bool conversion is false for a null or destroyed object, so with
                        // no tutorial screen the pause menu still opens.
                        if (s && s.ScreenBlockerRectTransform.gameObject.activeSelf)
                            return;
                        ((ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.GameHudScreen].m_Screen) as HUDManager)).ShowPauseMenu(true);
                    }
                }
            }
        }
        #endregion
        #region res loader

        /// <summary>
        /// Both handlers are subscribed before the level change starts. Loading an empty scene
        /// first lets the transition animation play while the old scene is released, and the
        /// Gameplay scene is loaded from there.
        /// </summary>
        private void LoadGameScene()
		{
			ScreenManager.OnLevelChanged += OnEmptySceneLoadedGoToGamePlay;
			ScreenManager.OnScreenAnimationInDone += OnTransitionInDone;
			// Load an empty scene so the animation can play smoothly
			ScreenManager.Instance.ChangeLevel(ESceneMap.Value[EScene.EmptySceneMenu]);
		}

		/// <summary>
		/// Unsubscribes itself and subscribes the next step before starting the load, so that the
		/// next event goes to OnGameplaySceneLoaded.
		/// </summary>
		private void OnEmptySceneLoadedGoToGamePlay(string newScene)
		{
			ScreenManager.OnLevelChanged -= OnEmptySceneLoadedGoToGamePlay;
			ScreenManager.OnLevelChanged += OnGameplaySceneLoaded;

			ScreenManager.Instance.ChangeLevel(ESceneMap.Value[EScene.Gameplay]);
		}

		/// <summary>
		/// Last step of the start chain: hides the screen passed to CreateGame once, then builds
		/// the logic and creates the game from the stored character info.
		/// </summary>
		private void OnGameplaySceneLoaded( string newScene )
		{
			ScreenManager.OnLevelChanged -= OnGameplaySceneLoaded;
			if(m_ScreenToClose != EScreen.None)
			{
				MonoSingleton<Game>.Instance.HideScreen(m_ScreenToClose);
				m_ScreenToClose = EScreen.None;
			}
				

	    	RData logicRdata = RData.FromPath(GAMELOGIC_PREFAB_PATH, typeof(GameObject));

            m_GameLogic = Instantiate(logicRdata.target) as GameObject;

			Logic = m_GameLogic.GetComponent<GameLogic>();
			Logic.CreateGame(m_CharacterSelectionInfo);
		}

		/// <summary>
		/// Tutorials are closed and the random seed is set to the current millisecond, a value from
		/// 0 to 999. With logic present, teardown is awaited directly rather than through
		/// DestroyGame, so matchmaking is not reset. m_OnQuitScreen is set to None so that no menu
		/// opens on the way.
		/// </summary>
		private IEnumerator RestartGame(EEndGameReason aReason)
		{
			if (MonoSingleton<TutorialManager>.Instance.CurrentTutorial)
			{
				MonoSingleton<TutorialManager>.Instance.CurrentTutorial.QuitTutorial();
			}
			MonoSingleton<TutorialManager>.Instance.ClearAllTutorials();
			RandomUtils.Seed = DateTime.Now.Millisecond;
			if (Logic == null)
			{
				OnEmptySceneLoadedRestart(string.Empty);
			}
			else
			{
				Logic.GameCleanup();
				m_OnQuitScreen = EScreen.None;
				yield return DestroyGameCoRoutine(aReason);
				RData vScene = ESceneMap.Value[EScene.EmptyScene];

				ScreenManager.OnLevelChanged += OnEmptySceneLoadedRestart;

				// From the empty scene, the restart chain unloads assets and then reruns
				// LoadGameScene. That rerun reuses the character info from the last CreateGame,
				// and m_ScreenToClose is already None.
				yield return ScreenManager.Instance.ChangeLevel(vScene);
			};
		}

		private void OnEmptySceneLoadedRestart(string newScene)
		{
			ScreenManager.OnLevelChanged -= OnEmptySceneLoadedRestart;
			StartCoroutine(WaitRealoadScene());
		}

		private IEnumerator WaitRealoadScene()
		{

            yield return StartCoroutine(WaitForUnloadAsset(LoadGameScene));
		}

		/// <summary>
		/// Second step of the quit chain: from the empty scene it loads the empty menu scene, where
		/// OnSceneLoaded picks the next screen.
		/// </summary>
		private void OnEmptySceneLoaded(string newScene)
		{
			ScreenManager.OnLevelChanged -= OnEmptySceneLoaded;
			ScreenManager.OnLevelChanged += OnSceneLoaded;

			ScreenManager.Instance.ChangeLevel(ESceneMap.Value[EScene.EmptySceneMenu]);
		}

		/// <summary>
		/// Shows the stored quit screen, if any, without a transition. StoryScreen receives the
		/// selected character so that it opens on that story.
		/// </summary>
		private void OnSceneLoaded(string newScene)
		{
			ScreenManager.OnLevelChanged -= OnSceneLoaded;
           
			if (m_OnQuitScreen != EScreen.None)
			{
                Object screenInitInfo = null;
                if(m_OnQuitScreen ==EScreen.StoryScreen)
                {
                    screenInitInfo = Setup.SelectedCharacter;
                }
                else
                {
                    screenInitInfo = m_onQuitScreenInitInfo;
                }
				// Subscribed before the change, so that the transition screen is hidden once the
				// main menu or story screen has loaded.
				ScreenManager.OnScreenLoaded += ScreenManager_OnScreenLoaded_QuitGamePlay;
				ChangeScreenWithoutTransition(m_OnQuitScreen, screenInitInfo);
			}
			StartCoroutine(WaitOnSceneLoaded());
		}

		/// <summary>
		/// Stays subscribed until the main menu or story screen loads; other screens loading first
		/// leave it in place.
		/// </summary>
		private void ScreenManager_OnScreenLoaded_QuitGamePlay(RData arg1, UIScreen arg2)
		{
			if (arg1 == EScreenMap.Value[EScreen.MainMenuScreen].m_Screen
			    || arg1 == EScreenMap.Value[EScreen.StoryScreen].m_Screen)
			{
				ScreenManager.OnScreenLoaded -= ScreenManager_OnScreenLoaded_QuitGamePlay;
				HideScreen(EScreen.DefaultTransition);
			}
		}

		/// <summary>
		/// Menu music starts unless the player returns to the story screen. m_OnQuitScreen is
		/// cleared only after the asset unload finishes.
		/// </summary>
		private IEnumerator WaitOnSceneLoaded()
		{
			if (m_OnQuitScreen != EScreen.StoryScreen)
			{
				MonoSingleton<SoundManager>.Instance.PlayMenuMusic(false);
			}
			yield return StartCoroutine(WaitForUnloadAsset(null));
			m_OnQuitScreen = EScreen.None;
		}


		#endregion


		/// <summary>
		/// Waits two frames, unloads unused Resources and waits for that to finish, waits two more
		/// frames, forces a garbage collection, waits two more, and only then runs the callback,
		/// which may be null. One WaitForEndOfFrame instance is reused for every wait.
		/// </summary>
		public IEnumerator WaitForUnloadAsset(Action aCallback = null)
		{
            WaitForEndOfFrame vEndOfFrame = new WaitForEndOfFrame();

            Debug.Log("******WaitForUnloadAsset start *****");
			yield return vEndOfFrame;
			yield return vEndOfFrame;

			yield return Resources.UnloadUnusedAssets();
			yield return vEndOfFrame;
			yield return vEndOfFrame;

			System.GC.Collect();
			yield return vEndOfFrame;
			yield return vEndOfFrame;

			if (aCallback != null)
			{
				aCallback();
			}
			Debug.Log("******WaitForUnloadAsset end *****");
		}

		/// <summary>
		/// Same sequence as the overload above, but the callback receives aArg once the unload and
		/// collection are done.
		/// </summary>
		public IEnumerator WaitForUnloadAsset(Action<Object> aCallback,Object aArg)
		{
			Debug.Log("******WaitForUnloadAsset start *****");
			WaitForEndOfFrame vEndOfFrame = new WaitForEndOfFrame();
			yield return vEndOfFrame;
			yield return vEndOfFrame;

			yield return Resources.UnloadUnusedAssets();
			yield return vEndOfFrame;
			yield return vEndOfFrame;

			System.GC.Collect();
			yield return vEndOfFrame;
			yield return vEndOfFrame;

			if (aCallback != null)
			{
				aCallback(aArg);
			}
			Debug.Log("******WaitForUnloadAsset end *****");
		}

    }
}
