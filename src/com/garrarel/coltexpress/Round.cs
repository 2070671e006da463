/*
 * Runs one round of the train game through its phases in a fixed order: optional start-of-round
 * events, the scheming phase, the action phase, then end-of-round effects (dynamite, fire spread)
 * and the round card's end event. Initialize builds the step list from templates and wires the two
 * phase objects. Execute starts the flow, and each completion callback launches the next stage.
 * CurrentPhase records the stage so ResumeGame can pick it up again after a pause. Start-of-round
 * events sit in a queue and run one at a time through setup and execute callbacks. In story mode,
 * per-round objectives and scripted agent actions are loaded before play starts.
 */
using com.garrarel.coltexpress.templates.AI.Condition;
using com.garrarel.coltexpress.templates.Rounds;
using com.garrarel.coltexpress.templates.Story;
using com.garrarel.coltexpress.templates.Tutorial;
using allalor.coltexpress.Tutorial;
using BelmeZa;
using GarraRel.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	public class Round
	{
		// Triggered when the main elements of the round get initialized
		public event Action<Round> OnRoundStarted;
		
		// Triggered when the setup of a "pre round" event or of a "event step" has completed
		// in that case, it means all character are ready to play and start the "round" in itself
		public event Action<Round> OnStartOfRoundEventPhaseCompleted;

		// Triggered when round is properly ended
		public event Action<Round> OnRoundEnded;

		/// <summary>
		/// Created by Initialize and set to null by Finalize, so it is only usable between those
		/// two calls.
		/// </summary>
		public SchemingPhase SchemingPhase { get; private set; }
		public ActionPhase ActionPhase { get; private set; }

		/// <summary>
		/// Filled by the action phase's completion callback. Execute resets it to null and Finalize
		/// clears it.
		/// </summary>
		public List<ActionData> Actions
		{
			get { return m_actions; }
		}
		
		/// <summary>
		/// Assigned only by SetupStory in story mode. In other modes it keeps whatever value it
		/// already had, which is null if it was never set.
		/// </summary>
		public TRoundSetup StoryRoundSetup
		{
			get { return m_storyRoundSetup; }
		}

        public RoundCard RoundCard
		{
			get { return m_RoundCard; }
		}

		/// <summary>
		/// Returns None when no step is current, that is when the index is -1 or past the last
		/// step, instead of throwing.
		/// </summary>
		public ERoundStepType CurrentStepType
		{
			get
			{
				if (m_CurrentStepIndex != -1 && m_CurrentStepIndex < m_StepList.Length)
				{
					return m_StepList[m_CurrentStepIndex].Type;
				}
				return ERoundStepType.None;
			}
		}

		/// <summary>
		/// The setter stores the value without a range check. Out-of-range values make CurrentStep
		/// return null and CurrentStepType return None.
		/// </summary>
		public int CurrentStepIndex
		{
			get
			{
				return m_CurrentStepIndex;
			}
			set
			{
				m_CurrentStepIndex = value;
			}
		}

		public Step CurrentStep
		{
			get
			{
				if (m_CurrentStepIndex != -1 && m_CurrentStepIndex < m_StepList.Length)
				{
					return m_StepList[m_CurrentStepIndex];
				}
				return null;
			}
		}

		public int StepCount
		{
			get
			{
				return m_StepList.Length;
			}
		}

		/// <summary>
		/// Unlike CurrentStep, the indexer does no bounds check, so an invalid index throws.
		/// </summary>
		public Step this[int param] { get { return m_StepList[param]; } }

        private bool m_isInitialized;

        private RoundCard m_RoundCard;
		/// <summary>
		/// Kept in a field so the setup and execute handlers can unsubscribe from the same
		/// GameAction they subscribed to.
		/// </summary>
		private GameAction m_roundEvent;
		/// <summary>
		/// Queue of pending start-of-round events. The one at index 0 is in progress and is removed
		/// once its execution ends.
		/// </summary>
		private List<GameAction> m_StartOfRoundEvents = new List<GameAction>();

		private List<ActionData> m_actions;
        private TRoundSetup m_storyRoundSetup;

        // CurrentPhase : this is is phase we are currently playing
        // Used when going pausing/exiting/resuming the game
        // NB : the phase is already incremented, check the base phase to figure the current one
        public ERoundPhase CurrentPhase;

		/// <summary>
		/// One Step per template id in the round data, in the same order.
		/// </summary>
		private Step[] m_StepList;

		private int m_CurrentStepIndex;
		/// <summary>
		/// True while an event's setup or execution is in flight. ResumeGame checks it so an event
		/// that is still running is not started a second time.
		/// </summary>
		private bool m_eventPhaseRunning;

		public Round()
		{
			
		}

		/// <summary>
		/// Initialize can run again on the same Round. The handlers on the previous phase objects
		/// are detached first so those objects stop calling back into this round.
		/// </summary>
		public void Initialize(TRound data)
		{
			Debug.Log("Round.Initialize()");
			if (m_isInitialized)
			{
				SchemingPhase.OnSchemingPhaseCompleted -= OnSchemingComplete;
				ActionPhase.OnActionPhaseCompleted -= OnActionPhaseCompleted;
			}
            
            // This rewrites data.steps in place, so the caller's list also ends up with the
            // replaced template ids.
            ReplaceInvalidSteps(data.steps);

            m_StepList = new Step[data.steps.Count];

            for (int i = 0; i < data.steps.Count; i++)
            {
                // Each id is looked up as a TStep template, and its stepType selects the Step
                // instance.
                Step step = Step.GetStep((ERoundStepType)MonoSingleton<TemplateManager>.Instance.GetTemplate<TStep>(data.steps[i]).stepType);
                m_StepList[i] = step;
            }

            SchemingPhase = new SchemingPhase(this);
            SchemingPhase.OnSchemingPhaseCompleted += OnSchemingComplete;

			ActionPhase = new ActionPhase(this);
            ActionPhase.OnActionPhaseCompleted += OnActionPhaseCompleted;

            m_RoundCard = new RoundCard(data);
            m_isInitialized = true;
		}

		private void ReplaceInvalidSteps(List<string> stepsTemplate)
		{
			for (int i = 0; i < stepsTemplate.Count; i++)
			{
				stepsTemplate[i] = ConvertStepToAllowedType(stepsTemplate[i]);
			}
		}

		/// <summary>
		/// Returns the template unchanged when the setup sets no restriction (null or empty list)
		/// or when its type is allowed. Otherwise it swaps in a fixed template for the first
		/// allowed type. For example, with allowed [Tunnel, Normal] and a Reverse step, it returns
		/// the Tunnel id. If the first allowed type is none of the four listed cases, the template
		/// is also returned unchanged.
		/// </summary>
		private static string ConvertStepToAllowedType(string stepTemplate)
		{
			ERoundStepType steptype = (ERoundStepType)MonoSingleton<TemplateManager>.Instance.GetTemplate<TStep>(stepTemplate).stepType;

			List<ERoundStepType> stepTypeAllowed = Game.Instance.Setup.StepTypeAllowed;
			if (stepTypeAllowed == null)
				return stepTemplate;

			if (stepTypeAllowed.Count == 0)
				return stepTemplate;

			if (stepTypeAllowed.Contains(steptype))
				return stepTemplate;
			
			UnityEngine.Debug.Log("<color = green> Step of type "+steptype+ " not allowed. Replace with " + stepTypeAllowed[0] + "</color>");
			// replace with first element
			switch (stepTypeAllowed[0])
			{
				case ERoundStepType.Normal:
					return "575979f60068442e0000014a";

				case ERoundStepType.Tunnel:
					return "5758222800438d5e00000010";

				case ERoundStepType.DoubleCard:
					return "57597af20068442e00000157";

				case ERoundStepType.Reverse:
					return "57597bac0068442e00000170";
			}
			return stepTemplate;
		}

		/// <summary>
		/// Each phase's handler is detached before that phase is finalized, so no completion
		/// callback can reach this round. The step slots are nulled, but the array length and
		/// therefore StepCount stay the same.
		/// </summary>
		public void Finalize()
		{
			Debug.Log("Round.Finalize()");
            if (m_actions != null)
            {
                m_actions.Clear();
            }
			m_RoundCard = null;

			ActionPhase.OnActionPhaseCompleted -= OnActionPhaseCompleted;
			ActionPhase.Finalize();
			ActionPhase = null;

			SchemingPhase.OnSchemingPhaseCompleted -= OnSchemingComplete;
			SchemingPhase.Finalize();
			SchemingPhase = null;

			for (int i = 0; i < m_StepList.Length; i++)
				m_StepList[i] = null;
		}
		
		/// <summary>
		/// Story setup runs before anything else, and it feeds scripted cards by walking
		/// m_StepList, so Initialize must have run first. Listeners, players and the replayer are
		/// told about the new round before any event or phase starts.
		/// </summary>
		public void Execute()
		{
			Debug.Log("Round.Execute()");

            m_actions = null;
			SetupStory();

			if (OnRoundStarted != null)
				OnRoundStarted(this);

			foreach (PlayerEntity player in Game.Instance.Logic.AllPlayers)
			{
				player.OnRoundStarted();
			}

			Game.Instance.Logic.GameReplayer.AddNewRound();

			if(RoundCard.RoundData.type == 3)
			{
				// Play the tutorials of the round
				foreach (string templatePath in StoryRoundSetup.tutorials)
				{
					TTutorial tutorial = MonoSingleton<TemplateManager>.Instance.GetTemplate<TTutorial>(templatePath);
					MonoSingleton<TutorialManager>.Instance.StartTutorial(tutorial, false);
				}
			}

			// We play pre-round events if there is at least one
			if (RoundCard.RoundData.startOfRoundEvents != null && RoundCard.RoundData.startOfRoundEvents.Count > 0)
			{
				TriggerStartOfRoundEvents();
			}
			else
			{
				// The completion event is raised even when there are no events, so listeners
				// always see it before scheming begins.
				RaiseStartRoundEventPhaseCompleted();
				LaunchSchemingPhase();
			}
		}

		/// <summary>
		/// Dispatches on the saved phase. For any phase not listed here, such as RoundEnded,
		/// nothing happens.
		/// </summary>
		public void ResumeGame()
		{
			Debug.Log("Round.ResumeGame()");

			switch (CurrentPhase)
			{
				case ERoundPhase.StartOfRoundEvents:
					// If an event is still running, its own callbacks will continue the chain.
					// Calling again would start the head of the queue a second time.
					if (!m_eventPhaseRunning)
					{
						TriggerNextStartOfRoundEvents();
					}
					break;
				case ERoundPhase.Scheming:
					SchemingPhase.ResumeGame();
					break;
				case ERoundPhase.Action:
					ActionPhase.ResumeGame();
					break;
				case ERoundPhase.EndOfRoundEvent:
					// Here we can't rely on eventPhaseRunning to check whether we should play the event or not
					// Specific case : if the game is paused during the *last* sub event (the one with card = None, no animation)
					// In that case, when we resume, the previous event is not "running" (no animation) but is still in the current "state" of the round. One of the events should be raised even if the index is already on next one.
					if (!m_eventPhaseRunning)
					{
						TriggerContinuousRoundEvents();
					}
					break;
			}
		}

		/// <summary>
		/// Builds the whole queue from the round data before running it. An event type that yields
		/// no GameAction is skipped with a warning. Camera input stays blocked until the queue is
		/// empty.
		/// </summary>
		public void TriggerStartOfRoundEvents()
		{
			Debug.Log("Round.TriggerStartOfRoundEvents()");

			CameraUtils.GameplayCamera.BlockAllCameraInput();

			CurrentPhase = ERoundPhase.StartOfRoundEvents;

			m_StartOfRoundEvents = new List<GameAction>();
			foreach (string eventTemplatePath in RoundCard.RoundData.startOfRoundEvents)
			{
				TRoundEvent eventTemplate = MonoSingleton<TemplateManager>.Instance.GetTemplate<TRoundEvent>(eventTemplatePath);

				GameAction gameAction = GameAction.GetRoundActionOfType((ERoundEvent) eventTemplate.endOfRoundType);
				if (gameAction == null)
				{
					Debug.LogWarning("Round - LaunchEventPhase - Cannot get round event of type : " + m_RoundCard.EndOfRoundType);
					continue;
				}

				// create data
				ActionData data = new ActionData();
				// The template's target character, wagon position, floor and loot become the
				// ActionData the event is set up with.
				data.TargetCharacters.Add((ECharacter)eventTemplate.targetCharacter);
				data.TargetPosition = new CharacterPosition();
				data.TargetPosition.WagonIndex = eventTemplate.trainPosition.wagonIndex;
				data.TargetPosition.Floor = (EWagonHeightLayer)eventTemplate.trainPosition.wagonHeight;
				data.TargetLoot = (ELootType)eventTemplate.loot;

				gameAction.Data = data;

                gameAction.RoundEventTemplate = eventTemplate;

				m_StartOfRoundEvents.Add(gameAction);
			}
			TriggerNextStartOfRoundEvents();
		}

		private void RaiseStartRoundEventPhaseCompleted()
		{
			if (OnStartOfRoundEventPhaseCompleted != null)
				OnStartOfRoundEventPhaseCompleted(this);
		}

		/// <summary>
		/// Works only on the head of the queue. While the game is paused it returns and leaves the
		/// queue intact, and ResumeGame calls it again later. Once the queue is empty it unblocks
		/// the camera, raises the completion event and starts scheming.
		/// </summary>
		private void TriggerNextStartOfRoundEvents()
		{
			Debug.Log("Round.TriggerNextStartOfRoundEvents()");

			if (Game.Instance.Logic.m_GameIsPaused)
				return;

			// Trigger event phase
			if (m_StartOfRoundEvents.Count > 0)
			{
                // In case the event is missing, warning is already logged in LaunchEventPhase.
                if (m_StartOfRoundEvents[0] == null)
                {
                    m_StartOfRoundEvents.RemoveAt(0);
                    TriggerNextStartOfRoundEvents();
                }

				// display round messages
				if (m_StartOfRoundEvents[0].RoundEventTemplate != null && m_StartOfRoundEvents[0].RoundEventTemplate.descriptionTitleKey != string.Empty)
				{
					Game.Instance.Logic.HUDManager.ShowRoundMessage(LocalizationUtil.LocalizeString(ELocalizationSection.InGame, m_StartOfRoundEvents[0].RoundEventTemplate.descriptionTitleKey));
				}

				m_eventPhaseRunning = true;
				// The chain for each event is SetUpAction, then OnSetupEnd, then ExecuteAction,
				// then OnExecuteEnd, after which the event is removed and this method runs again.
				m_StartOfRoundEvents[0].OnSetupEnd += OnStartOfRoundEventSetupCompleted;
				m_StartOfRoundEvents[0].SetUpAction(m_StartOfRoundEvents[0].Data);
			}
			else
			{
				CameraUtils.GameplayCamera.UnblockAllCameraInput();
				RaiseStartRoundEventPhaseCompleted();
				LaunchSchemingPhase();
			}
		}

		private void OnStartOfRoundEventSetupCompleted()
		{
			// The setup handler is detached before the execute handler is attached, so one
			// action's events cannot re-enter this chain.
			m_StartOfRoundEvents[0].OnSetupEnd -= OnStartOfRoundEventSetupCompleted;
			m_StartOfRoundEvents[0].OnExecuteEnd += OnStartOfRoundEventExecuteCompleted;
			m_StartOfRoundEvents[0].ExecuteAction();
		}

		private void OnStartOfRoundEventExecuteCompleted(GameAction aAction)
		{
			aAction.OnExecuteEnd -= OnStartOfRoundEventExecuteCompleted;

			// Remove from queue
			m_StartOfRoundEvents.Remove(aAction);
			m_eventPhaseRunning = false;
			TriggerNextStartOfRoundEvents();
		}

		private void SetupStory()
		{
			if (Game.Instance.Setup.GameMode != EGameMode.Story)
				return;

			// The round setup template is chosen by the current round index within the current
			// chapter's roundsSetup list.
			m_storyRoundSetup = MonoSingleton<TemplateManager>.Instance.GetTemplate<TRoundSetup>(Game.Instance.Logic.CurrentChapter.roundsSetup[Game.Instance.Logic.CurrentRoundIndex]);
			SetupObjectiveForStory();
			SetupAgentForStory();
		}

		private void SetupAgentForStory()
		{
			if (m_storyRoundSetup == null)
				return;

			// There may be multiple agent with scripted action
			for (int i = 0; i < m_storyRoundSetup.scriptedActions.Count; i++)
			{
				// Each scripted entry names a character and the sequence of cards that character
				// will play this round.
				AddActionToPlayer((ECharacter) m_storyRoundSetup.scriptedActions[i].character, m_storyRoundSetup.scriptedActions[i].actionData);
			}
		}

		private void SetupObjectiveForStory()
		{
			if (m_storyRoundSetup == null)
				return;

			// Set objectives for the new round
			MonoSingleton<StoryObjectiveManager>.Instance.SetRoundObjectives(m_storyRoundSetup.objectives);
		}

		/// <summary>
		/// Add a scripted action (determinate the action of a player before it begein its round)
		/// </summary>
		/// <param name="character">Character of the player which will player the action.</param>
		/// <param name="scriptedAction">List of action which will be send to the script.</param>
		private void AddActionToPlayer(ECharacter character, List<AIActionData> scriptedAction)
		{
			// With an empty list the player's agent is left unchanged.
			if (scriptedAction.Count == 0)
				return;

			PlayerEntity player = Game.Instance.Logic.GetPlayerWithCharacter(character, true);
			// The player is switched to the scripted agent if needed, so the cast below yields the
			// scripted agent.
			if (player.IntelligenceLevel != EPlayerIntelligenceLevel.AI_Scripted)
				player.SwapAgent(EPlayerIntelligenceLevel.AI_Scripted, true);

			AgentScriptedAI agent = player.Agent as AgentScriptedAI;
			int index = 0;
			// Cards are fed in step order: a DoubleCard step uses two scripted actions and any
			// other step uses one. With steps [Normal, DoubleCard, Tunnel] and two actions, Normal
			// takes action 0 and DoubleCard takes action 1. The second DoubleCard card then copies
			// action 1 with type None, and the loop stops before Tunnel.
			foreach (Step step in m_StepList)
			{
				int numberOfCard = 0;
				// A None step is rejected with an exception because it has no card count.
				if (step.Type == ERoundStepType.None)
				{
					UnityEngine.Debug.LogError("Trying to add an action to player but the round type is None!!!!");
					throw new InvalidEnumArgumentException("Trying to add an action to player but the round type is None!!!!");
				}

				if (step.Type == ERoundStepType.DoubleCard)
				{
					numberOfCard = 2;
				}
				else
				{
					numberOfCard = 1;
				}

				for (int i = 0; i < numberOfCard; i++)
				{
					ActionData data;
					if (index >= scriptedAction.Count)
					{
						UnityEngine.Debug.LogWarning("Trying to add a card to player but scriptedAction does not contains anymore cards, force to add a random card (type none) !!!!");
						// OnPlayedCard does not handle a null ActionData !
						data = new ActionData(character, scriptedAction[index - 1]);
						data.ActionType = EActionType.None;
					}
					else
					{
                        data = new ActionData(character, scriptedAction[index]);
                        ++index;
					}
					agent.OnPlayedCard(data);
				}
				// Stops feeding once every scripted action is used, so later steps get no cards.
				if (index >= scriptedAction.Count)
					break;
			}
		}

        /// <summary>
        /// Forces both phases to end, scheming first.
        /// </summary>
        public void ForceRoundEnd()
        {
			SchemingPhase.ForceSchemingPhaseEnd();
			ActionPhase.ForceActionPhaseEnd();
		}

        private void LaunchSchemingPhase()
		{
			Debug.Log("Round.LaunchSchemingPhase()");

			// The phase is recorded before Execute so that a pause during scheming resumes in the
			// right place.
			CurrentPhase = ERoundPhase.Scheming;
            SchemingPhase.Execute();
		}

        private void OnSchemingComplete(List<ActionData> aActions)
        {
            // Listeners get the scheming result before the action phase is initialized with the
            // same list.
            Messenger.Broadcast<List<ActionData>>(EventMessages.OnSchemingPhaseEnded, aActions);
            LaunchActionPhase(aActions);
        }

        /// <summary>
        /// Camera movement is disabled while the round popup is shown. Online games start the
        /// action phase right away, while offline games wait until the popup is closed.
        /// </summary>
        private void LaunchActionPhase(List<ActionData> actions)
		{
            Debug.Log("Round.LaunchActionPhase()");

            ActionPhase.Initialize(actions);
            CurrentPhase = ERoundPhase.Action;

            Game.Instance.Logic.HUDManager.RoundScreen.SetCurrentStep(Game.Instance.Logic.CurrentStepIndex);
			// Display the round step title with animation when the round step popup appear.
			// For the first step, it is the same as the round end title with animation.
			Game.Instance.Logic.HUDManager.RoundScreen.OnRoundPopupClosed += RoundScreen_OnRoundPopupClicked;
			Game.Instance.Logic.HUDManager.RoundScreen.SetStealinPhaseTitle();
            Game.Instance.Logic.HUDManager.HidePlayerCards(null);
            Game.Instance.Logic.HUDManager.RoundScreen.ShowRoundPopup();
            
			foreach (PlayerEntity player in Game.Instance.Logic.AllPlayers)
			{
				player.BeginActionPhase();
			}

			Camera cam = CameraUtils.GetCamera(ECameraCategoryType.Gameplay);
			cam.GetComponent<CameraMovement>().IsActive = false;

			if (Game.Instance.Setup.IsOnline)
			{
				TriggerActionPhase();
			}
		}

		/// <summary>
		/// A one-shot handler: it detaches itself and, when offline, starts the action phase.
		/// </summary>
		private void RoundScreen_OnRoundPopupClicked(AbstractHUDScreen obj)
		{
			Debug.Log("Round.RoundScreen_OnRoundPopupClicked()");

			Game.Instance.Logic.HUDManager.RoundScreen.ForceRoundCardInCorner();
			Game.Instance.Logic.HUDManager.RoundScreen.OnRoundPopupClosed -= RoundScreen_OnRoundPopupClicked;

			if (!Game.Instance.Setup.IsOnline)
			{
				TriggerActionPhase();
			}
		}

		public void TriggerActionPhase()
		{
			ActionPhase.Execute();

			// Turns back on the camera movement that LaunchActionPhase turned off.
			CameraUtils.GameplayCamera.GetComponent<CameraMovement>().IsActive = true;
		}

		private void OnActionPhaseCompleted(List<ActionData> data)
		{
			// The completed actions are stored so Actions exposes them after the round.
			m_actions = data;
			Debug.Log("Round.OnActionPhaseCompleted()");
			Messenger.Broadcast(EventMessages.OnActionPhaseEnded);
			TriggerContinuousRoundEvents();
		}

		/// <summary>
		/// The phase is set before the pause check so that ResumeGame returns here. Inside a tunnel
		/// it only calls QuitTunnel and returns without marking events as running. With no dynamite
		/// it goes straight to fire spread. Otherwise it builds an explosion sequence whose end
		/// callback starts the fire spread.
		/// </summary>
		private void TriggerContinuousRoundEvents()
		{
			CurrentPhase = ERoundPhase.EndOfRoundEvent;

			if (Game.Instance.Logic.m_GameIsPaused)
				return;

			if (Game.Instance.Logic.BackgroundAnimator.IsInTunnel)
			{
				Game.Instance.Logic.BackgroundAnimator.QuitTunnel();
				return;
			}

			m_eventPhaseRunning = true;
			Debug.Log("Event phase started");

			// Fetch the wagon loaded with the dynamite
			int dynamiteWagonIndex = Game.Instance.Logic.Train.GetWagonWithDynamite();

			if (dynamiteWagonIndex == -1)
			{
				StartSpreadFire();
			}
			else
			{
				Wagon dynamiteWagon = Game.Instance.Logic.Train.Wagons[dynamiteWagonIndex];
				// Fetch the targets, should be close to the wagon
				List<DesperadoController> dynamiteTargets = GetDynamiteTarget(dynamiteWagonIndex);

				// Setup camera
				List<int> wagons = new List<int>();
				wagons.Add(dynamiteWagonIndex);
				// The loop runs once, adding the neighbours that exist. With the dynamite in wagon
				// 0 and last index 3, the list is [0, 1]. With it in wagon 2, the list is [2, 3,
				// 1].
				for (int i = 1; i < 2; ++i)
				{
					int nextWagon = dynamiteWagonIndex + i;
					int prevWagon = dynamiteWagonIndex - i;
					if (nextWagon <= Game.Instance.Logic.Train.LastWagonIndex)
					{
						wagons.Add(nextWagon);
					}
					if (prevWagon >= 0)
					{
						wagons.Add(prevWagon);
					}
				}
				CameraUtils.GameplayCamera.ShowWagonsOnScreen(wagons, false, wagons.Count == 5 ? 0 : 1);
				float delay = 0.0f;
				// Explode dynamite and apply damage
				// Create an action sequence with a small delay
				CharacterActionSequence sequence = new CharacterActionSequence(StartSpreadFire);
				// After a 1.5 second wait, the explosion effect plays, the dynamite loot is
				// removed and hidden, and an achievement completes if the marshal is in that
				// wagon.
				sequence.Append(new WaitCharacterAction(1.5f, () =>
				{
					// Delete the wagon dynamite loot so that it can't explode twice
					dynamiteWagon.PlayExplosionFX();
					Loot dynamiteLoot = dynamiteWagon.RemoveLoot(dynamiteWagon.FindFirstLootType(ELootType.Dynamite, EWagonHeightLayer.Inside));
					dynamiteLoot.gameObject.SetActive(false);
					if (Game.Instance.Logic.Marshal != null && dynamiteWagonIndex == Game.Instance.Logic.Marshal.Position.WagonIndex)
					{
						MonoSingleton<AchievementManager>.Instance.Complete(EAchievement.Law_Braker, true);
					}

				}, true));
				// Each target is knocked one wagon away from the dynamite. A target in the same
				// wagon goes forward or back at random. For example, dynamite in wagon 2 and a
				// target inside wagon 3 sends the target to wagon 4. Each further target starts
				// 0.5 seconds later.
				foreach (DesperadoController desperado in dynamiteTargets)
				{
					int knockbackWagonIndex = 0;
					if (dynamiteWagonIndex < desperado.Position.WagonIndex)
					{
						knockbackWagonIndex = 1;
					}
					else if (dynamiteWagonIndex > desperado.Position.WagonIndex)
					{
						knockbackWagonIndex = -1;
					}
					else
					{
						knockbackWagonIndex = RandomUtils.NextFloat(1f) <= 0.5f ? 1 : -1;
					}

					int wagonPos = desperado.Position.WagonIndex + knockbackWagonIndex;

					List<int> wagonLimitsIndexs = new List<int>();
					sequence.Join(DesperadoController.KnockBack(desperado, desperado.Position.WagonIndex, wagonPos, desperado.Position.Floor, ref wagonLimitsIndexs, EAnimation.Hit, false, delay));
					sequence.Join(new CharacterGetShotAction(desperado.Player));
					Messenger.Broadcast<ECharacter>(EventMessages.CharacterHitByDynamiteEvent, desperado.Character);
					delay += 0.5f;
				}
				
				// Play fx and explosion sound
				sequence.Join(new PlaySoundCharacterAction("SFX_Story_Django_DynamiteExplodes"));

				// The closing wait is 3 seconds when someone was hit and 2 seconds otherwise.
				sequence.Append(new WaitCharacterAction(dynamiteTargets.Count > 0 ? 3.0f : 2.0f));
				// This broadcast fires while the sequence is being built, before any step of it
				// has run.
				Messenger.Broadcast<int>(EventMessages.DynamiteExplodeEvent, dynamiteWagonIndex);
				sequence.Execute();
			}
		}

		/// <summary>
		/// A desperado inside the train counts as a target within one wagon on either side, while
		/// one on the roof counts only in the same wagon. With dynamite in wagon 2, targets are
		/// inside wagons 1 to 3 and on the roof of wagon 2.
		/// </summary>
		private List<DesperadoController> GetDynamiteTarget(int aDynamiteWagonIndex)
		{
			var t_DesperadoControllers = new List<DesperadoController>();
			foreach (KeyValuePair<ECharacter, DesperadoController> keyPair in Game.Instance.Logic.Desperados)
			{
				// Discard sharp shooter : sharp shooter is an extra character added not playerable
				if(keyPair.Value.Position==null)
					continue;

				int desperadoWagonIndex = keyPair.Value.Position.WagonIndex;
				if(keyPair.Value != null)
				{
					// The desperadoes on the roof are in the dynamited wagon
					if((keyPair.Value.Position.Floor == EWagonHeightLayer.Inside && 
					    aDynamiteWagonIndex <= desperadoWagonIndex + 1 &&
					    aDynamiteWagonIndex >= desperadoWagonIndex - 1) ||
					   (keyPair.Value.Position.Floor == EWagonHeightLayer.Roof && 
					    aDynamiteWagonIndex == desperadoWagonIndex))
					{
						t_DesperadoControllers.Add(keyPair.Value);
					}
				}
			}
			
			return t_DesperadoControllers;
		}

		private void StartSpreadFire()
		{
			// Fire spread runs first, and LaunchEventPhase is passed as its completion callback.
			Game.Instance.Logic.Train.SpreadFire(LaunchEventPhase);
		}

		/// <summary>
		/// With no end-of-round event, the round finishes at once through OnEventPhaseCompleted
		/// with null. Otherwise an empty ActionData is supplied when the event has none, and the
		/// event goes through setup and then execution.
		/// </summary>
		private void LaunchEventPhase()
		{
			Debug.Log("Round.LaunchEventPhase()");

			m_roundEvent = m_RoundCard.GetEndOfRoundEvent();
			if (m_roundEvent == null)
			{
				Debug.LogWarning("Round - LaunchEventPhase - Cannot get round event of type : " + m_RoundCard.EndOfRoundType);
				OnEventPhaseCompleted(null);
				return;
			}

			// The stored end-of-round title is shown only when it is not empty.
			if (Game.Instance.Logic.HUDManager.RoundScreen.EndOfRoundTitle.text != string.Empty)
			{
				Game.Instance.Logic.HUDManager.ShowRoundMessage(Game.Instance.Logic.HUDManager.RoundScreen.EndOfRoundTitle.text);
			}

			// Create data in case they are not set and there is no agent to request them
			ActionData data = m_roundEvent.Data;

			if (data == null)
			{
				data = new ActionData();
			}

			m_roundEvent.OnSetupEnd += OnEventSetupCompleted;
			m_roundEvent.SetUpAction(data);
		}

		private void OnEventSetupCompleted()
		{
			m_roundEvent.OnSetupEnd -= OnEventSetupCompleted;
			m_roundEvent.OnExecuteEnd += OnEventPhaseCompleted;
			m_roundEvent.ExecuteAction();
		}

		/// <summary>
		/// Marks the round ended and clears the running flag. Each player is told how many cards to
		/// keep from the round data, and OnRoundEnded is raised last.
		/// </summary>
		private void OnEventPhaseCompleted(GameAction action)
		{
			Debug.Log("Round.OnEventPhaseCompleted()");

			CurrentPhase = ERoundPhase.RoundEnded;

			m_eventPhaseRunning = false;

            if (m_roundEvent != null)
            {
                m_roundEvent.OnExecuteEnd -= OnEventPhaseCompleted;
            }
			
			Messenger.Broadcast(EventMessages.OnEndOfRoundEventPhaseEnded);

			List<PlayerEntity> players = Game.Instance.Logic.AllPlayers;
			for (int i = 0; i < players.Count; ++i)
			{
				players[i].OnRoundEnded(m_RoundCard.RoundData.numbCardsToKeep);
			}

			if (OnRoundEnded != null)
				OnRoundEnded(this);
		}
	}
}
