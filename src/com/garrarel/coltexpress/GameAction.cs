/*
 * Gives every turn action and round event a common base. The two factories map an enum value to a
 * fresh subclass instance. Assigning Data resolves the owner's player and desperado controller,
 * and SetUpAction(data) then does the shared AI sound and camera work before the subclass's own
 * setup. A subclass ends setup through RaiseSetupComplete, directly or a frame later, and ends
 * execution through RaiseExecuteComplete. Those are the only places that fire OnSetupEnd and
 * OnExecuteEnd. HitCharactersOnFire is a shared closing step that applies fire damage before
 * handing control back through a callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.garrarel.coltexpress.templates.Rounds;
using BelmeZa;
using UnityEngine;

namespace com.garrarel.coltexpress
{
    /// <summary>
    /// Base for turn and round-event actions. Setup ends with OnSetupEnd and execution with
    /// OnExecuteEnd.
    /// </summary>
    public abstract class GameAction
    {
        /// <summary>
        /// Shared across all actions; a volley sets it to 1 and drops it to 0 once the camera is
        /// already in place.
        /// </summary>
        public static float CameraWaitTime = 0;

        /// <summary>
        /// Starts as an empty delegate so it is not null on a new instance. RaiseSetupComplete
        /// still checks for null because ClearAllGameActionsEventListeners can set it to null.
        /// </summary>
        public event Action OnSetupEnd = delegate
        {
        };

        /// <summary>
        /// Has no default handler, so it stays null until someone subscribes. The action passes
        /// itself so a listener can tell which action ended.
        /// </summary>
        public event Action<GameAction> OnExecuteEnd;

        /// <summary>
        /// Written only by the Data setter, which resets it to null before each lookup.
        /// </summary>
        protected DesperadoController m_controller;

        protected PlayerEntity m_player;

        private ActionData m_data;

        public TRoundEvent RoundEventTemplate;

        /// <summary>
        /// Called by the public SetUpAction(data) after Data is assigned. Listeners of OnSetupEnd
        /// are only reached if the override ends in RaiseSetupComplete or
        /// WaitAndRaiseSetupCompleted.
        /// </summary>
        protected abstract void SetUpAction();

        /// <summary>
        /// OnExecuteEnd fires only if the override eventually reaches RaiseExecuteComplete.
        /// </summary>
        public abstract void ExecuteAction();

        public abstract string GetActionLogInfo();

        /// <summary>
        /// Returns the value boxed, so for CameraWaitTime callers must unbox it as float. The value
        /// is read at the moment of the call, so it reflects the latest assignment to the static
        /// field.
        /// </summary>
        public static object GetActionVariable(EActionVariable aVariableType)
        {
            switch (aVariableType)
            {
                case EActionVariable.CameraWaitTime:
                    return CameraWaitTime;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Each call builds a new instance with no Data. Any type without a case, ShootGatlingGun
        /// among them, gives null, so callers must check the result.
        /// </summary>
        public static GameAction GetActionOfType(EActionType type)
        {
            switch (type)
            {
                case EActionType.Move:
                    return new ActionMove();

                case EActionType.Climb:
                    return new ActionClimb();

                case EActionType.Shoot:
                    return new ActionShoot();

                case EActionType.Punch:
                    return new ActionPunch();

                case EActionType.Loot:
                    return new ActionLoot();

                case EActionType.MoveSheriff:
                    return new ActionMoveSheriff();

                case EActionType.DrawCards:
                    return new ActionDrawCards();

                case EActionType.ShootVolleyGun:
                    return new ActionShootVolleyGun();

                case EActionType.HorseComeBack:
                    return new ActionHorseComeBack();

                case EActionType.MoveDeputies:
                    return new ActionMoveDeputies();

                default:
                    return null;
            }
        }

        /// <summary>
        /// Like GetActionOfType, each call builds a new, unconfigured instance, and an event with
        /// no case gives null.
        /// </summary>
        public static GameAction GetRoundActionOfType(ERoundEvent type)
        {
            switch (type)
            {
                case ERoundEvent.TrainBraking:
                    return new TrainBrakingEndOfRoundEvent();

                case ERoundEvent.AngryMarshal:
                    return new AngryMarshalEndOfRoundEvent();

                case ERoundEvent.HostageTakingOfTheConductor:
                    return new HostageTakingOfTheConductorEndOfRoundEvent();

                case ERoundEvent.MarshalRevenge:
                    return new MarshalRevengeEndOfRoundEvent();

                case ERoundEvent.PassengerRebellion:
                    return new PassengerRebellionEndOfRoundEvent();

                case ERoundEvent.Pickpoketing:
                    return new PickpocketingEndOfRoundEvent();

                case ERoundEvent.SwivelArm:
                    return new SwivelArmEndOfRoundEvent();

                case ERoundEvent.TakeItAll:
                    return new TakeItAllEndOfRoundEvent();

                case ERoundEvent.CharmCharacter:
                    return new CharacterCharmedRoundEvent();

                case ERoundEvent.CharmAllTheCharacters:
                    return new CharmAllOfTheCharactersRoundEvent();

                case ERoundEvent.UncharmAllTheCharacters:
                    return new UncharmAllOfTheCharactersRoundEvent();

                case ERoundEvent.StartWagonFire:
                    return new StartFireRoundEvent();

                case ERoundEvent.UnhookLastWagon:
                    return new UnhookLastWagonEndOfRoundEvent();

                case ERoundEvent.SpawnLoot:
                    return new SpawnLootRoundEvent();

                case ERoundEvent.DetachWagon:
                    return new DetachWagonRoundEvent();

                case ERoundEvent.NoManUnder:
                    return new NoManUnderRoundEvent();

                default:
                    return null;
            }
        }

        /// <summary>
        /// Each factory call makes a new instance, so this clears only the events of those new
        /// objects.
        /// </summary>
        public static void ClearAllGameActionsEventListeners()
        {
            // Iterates every declared enum value; values the factory maps to null are skipped.
            foreach (object value in Enum.GetValues(typeof(EActionType)))
            {
                var action = GameAction.GetActionOfType((EActionType)value);
                if (action != null)
                {
                    // The declaring class may assign its own field-like events directly, which
                    // drops every subscriber at once.
                    action.OnExecuteEnd = null;
                    action.OnSetupEnd = null;
                }
            }
            foreach (object value in Enum.GetValues(typeof(ERoundEvent)))
            {
                var action = GameAction.GetRoundActionOfType((ERoundEvent)value);
                if (action != null)
                {
                    action.OnExecuteEnd = null;
                    action.OnSetupEnd = null;
                }
            }
        }

        /// <summary>
        /// Setting Data resolves the owner player; m_controller stays null when that player's
        /// controller is not exactly DesperadoController.
        /// </summary>
        public ActionData Data
        {
            get => m_data;
            set
            {
                m_data = value;
                // A null value only clears m_data; m_player and m_controller keep what the
                // previous assignment set.
                if (m_data == null)
                {
                    return;
                }
                m_player = MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(Data.Owner);
                // Cleared first, so a failed lookup cannot leave the previous owner's controller
                // in place.
                m_controller = null;
                if (m_player && m_player.Controller.GetType() == typeof(DesperadoController))
                {
                    m_controller = (DesperadoController)m_player.Controller;
                }
            }
        }

        public void SetUpAction(ActionData data)
        {
            Data = data;
            // Owners without a desperado controller skip the starting position, the AI sound and
            // the camera.
            if (m_controller == null)
            {
                SetUpAction();
                return;
            }
            // Captured before the subclass setup runs, so it records where the owner stood when
            // the action began.
            data.OwnerStartingPosition = m_controller.Position;
            if (m_controller.Player.IntelligenceLevel != EPlayerIntelligenceLevel.Human)
            {
                MonoSingleton<SoundManager>.Instance.PlaySound("UI_Game_TurnAI", null);
                // DrawCards and Punch still play the AI sound but do not move the camera here.
                if (!(data.ActionType == EActionType.DrawCards || data.ActionType == EActionType.Punch))
                {
                    List<int> wagonsToShow = new List<int>();
                    if (m_controller.Position != null)
                    {
                        wagonsToShow.Add(m_controller.Position.WagonIndex);
                        // Frames only the owner's wagon at the owner's level, with an offset of 1.
                        CameraUtils.GameplayCamera.ShowWagonsOnScreen(wagonsToShow, m_controller.Position.IsOnTop, 1);
                    }
                    else
                    {
                        // A desperado with no position is framed at the last wagon.
                        wagonsToShow.Add(MonoSingleton<Game>.Instance.Logic.Train.LastWagonIndex);
                        CameraUtils.GameplayCamera.ShowWagonsOnScreen(wagonsToShow, false, 1);
                    }
                }
            }
            SetUpAction();
        }

        /// <summary>
        /// Public wrapper so code outside the class hierarchy can end setup with the same one-frame
        /// delay.
        /// </summary>
        public void WaitCallbackCompleted()
        {
            WaitAndRaiseSetupCompleted();
        }

        protected void RaiseSetupComplete()
        {
            // IsSetup is set before listeners run, so any handler already sees the action as set
            // up.
            Data.IsSetup = true;
            if (OnSetupEnd != null)
            {
                OnSetupEnd();
            }
        }

        protected void WaitAndRaiseSetupCompleted()
        {
            // GameAction is not a MonoBehaviour, so the coroutine runs on the Game singleton
            // instead.
            MonoSingleton<Game>.Instance.StartCoroutine(WaitAndRaiseSetupCompletedCoroutine());
        }

        /// <summary>
        /// Waits one frame before raising setup complete so listeners are not run inside the
        /// caller's stack.
        /// </summary>
        private IEnumerator WaitAndRaiseSetupCompletedCoroutine()
        {
            yield return null;
            RaiseSetupComplete();
            yield break;
        }

        protected void RaiseExecuteComplete()
        {
            if (this.OnExecuteEnd != null)
            {
                this.OnExecuteEnd(this);
            }
        }

        /// <summary>
        /// Only on the last card step, anyone inside a burning wagon is hit; the callback always
        /// runs, straight away when no one is hit.
        /// </summary>
        protected void HitCharactersOnFire(List<BaseController> aCharactersInvolved, Action aCallback = null)
        {
            // Off the last card step, no fire check is done, and the callback runs at once.
            if (!this.Data.IsLastCardCharacterStep)
            {
                if (aCallback != null)
                {
                    aCallback();
                }
                return;
            }
            List<int> wagonsToShow = new List<int>();
            List<BaseController> hitCharacters = new List<BaseController>();
            using (List<BaseController>.Enumerator enumerator = aCharactersInvolved.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    BaseController character = enumerator.Current;
                    // A character is hit only when it has a position, is on the Inside floor and
                    // that wagon is on fire. For example, a character inside burning wagon 2 is
                    // hit, while one on its roof is not. A character listed twice would be hit
                    // twice.
                    if (!(character.Position == null) && !(character.Position.Floor != EWagonHeightLayer.Inside) && MonoSingleton<Game>.Instance.Logic.Train.Wagons[character.Position.WagonIndex].IsOnFire)
                    {
                        hitCharacters.Add(character);
                        wagonsToShow.Add(character.Position.WagonIndex);
                    }
                }
            }
            if (hitCharacters.Count <= 0)
            {
                if (aCallback != null)
                {
                    aCallback();
                }
                return;
            }
            // Several hit characters can share a wagon, so duplicates are removed before framing.
            wagonsToShow = wagonsToShow.Distinct<int>().ToList<int>();
            float cameraTime = 1f;
            // A single wagon is framed with an offset of 1, several with none; if already framed,
            // the wait is zero.
            if (CameraUtils.GameplayCamera.ShowWagonsOnScreen(wagonsToShow, false, wagonsToShow.Count == 1 ? 1 : 0))
            {
                cameraTime = 0f;
            }
            // aCallback may be null here and is handed straight to the sequence, which runs when
            // every step ends.
            CharacterActionSequence characterActionSequence = new CharacterActionSequence(aCallback);
            // The hit animations are joined to this wait, so they start together with the camera
            // pause rather than after it.
            characterActionSequence.Append(new WaitCharacterAction(cameraTime, null, true));
            using (List<BaseController>.Enumerator enumerator = hitCharacters.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    BaseController character = enumerator.Current;
                    // When the animation event fires, the player takes a shot credited to no
                    // character, its flame counter rises, and CharacterHitByFlames is broadcast.
                    // The cast assumes each hit character is a desperado.
                    characterActionSequence.Join(character.GetAnimationAction(EAnimation.Hit, false, delegate
                    {
                        ((DesperadoController)character).Player.GetShot(ECharacter.None);
                        // The flame counter lives on the player's data, so the player is looked up
                        // again from the character.
                        PlayerEntity playerWithCharacter = MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(character.Character);
                        playerWithCharacter.Data.NumbTimesHitByFlames++;
                        Messenger.Broadcast<ECharacter>(EventMessages.CharacterHitByFlames, character.Character);
                    }, 1f), "");
                }
            }
            // A closing one-second pause follows the joined hits before the sequence reaches
            // aCallback.
            characterActionSequence.Append(new WaitCharacterAction(1f, null, true));
            characterActionSequence.Execute();
        }

        /// <summary>
        /// Reads Data without a null check, so Data must be assigned before this is called.
        /// </summary>
        public bool HasShotCharacter()
        {
            // True for any shooting action type with at least one target controller or character.
            return (this.Data.ActionType == EActionType.Shoot || this.Data.ActionType == EActionType.ShootVolleyGun || this.Data.ActionType == EActionType.ShootGatlingGun) && (this.Data.TargetControllers.Count > 0 || this.Data.TargetCharacters.Count > 0);
        }
    }
}
