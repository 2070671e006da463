/*
 * Works out where a desperado can move along the train, plays that move, and moves the deputies
 * after a shot. GetMovementRange and GetPossiblePositions turn a CharacterPosition into the wagons
 * it can reach by scanning outward in both directions. ActionMove frames the camera and brings
 * human characters to the front layer in SetUpAction. ExecuteAction then builds a
 * CharacterActionSequence whose completion runs EndActionExecute. ActionMoveDeputies passes its
 * own ExecuteAction as the sequence callback, so it moves one deputy per pass until no shot
 * happened or the index passes the deputy count.
 */
using com.garrarel;
using com.garrarel.coltexpress;
using BelmeZa;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>A player can move on the train by several wagons.
/// Depending on whether he is on the roof or inside, he can move a different number of wagons.
/// ActionMove.GetPossiblePositions(CharacterPosition currentPos) gives the possible moves.
/// </summary>
namespace com.garrarel.coltexpress
{
    /// <summary>
    /// The move target is read from Data.TargetPosition. When it is null, ExecuteAction plays a
    /// failed move and leaves the position unchanged.
    /// </summary>
    public class ActionMove : GameAction
    {
        /// <summary>
        /// GetMovementRange and the human camera framing in SetUpAction both use these ranges:
        /// three wagons on the roof, one inside.
        /// </summary>
        protected const int MOVEMENT_RANGE_TOP    = 3;
        protected const int MOVEMENT_RANGE_INSIDE = 1;

        protected const float ICON_OFFSET_TOP = 10f;

        public ActionMove()
            : base()
        {
        }

        /////////////////
        // Static Methods
        /////////////////
        #region Static Methods

        public static int GetMovementRange(CharacterPosition pos)
        {
            // A null position gets range 0, so a caller looping up to the range tries no wagon.
            if (pos == null)
            {
                return 0;
            }

            // when the character is locked on the train, it can't move
            if (!MonoSingleton<Game>.Instance.Logic.Train.WagonIndexIsOnTrain(pos.WagonIndex))
            {
                // A character whose wagon index is not on the train gets range 0, so it cannot
                // move.
                return 0;
            }

            // For example, a character on the roof of wagon 2 gets 3 and scans wagons up to 5 and
            // down to -1; inside it gets 1 and scans wagons 3 and 1.
            return pos.IsOnTop ? ActionMove.MOVEMENT_RANGE_TOP : ActionMove.MOVEMENT_RANGE_INSIDE;
        }

        public static List<CharacterPosition> GetPossiblePositions(CharacterPosition currentPos)
        {
            // The list comes back empty when the position is null or its wagon is off the train.
            // Otherwise it lists forward wagons first, then backward ones.
            List<CharacterPosition> possiblePositions = new List<CharacterPosition>(Game.Instance.Logic.Train.Wagons.Count);

            if (currentPos == null)
            {
                return possiblePositions;
            }

            int movementRange = ActionMove.GetMovementRange(currentPos);
            int currentWagon = currentPos.WagonIndex;

            // This check is needed before Wagons is indexed below. A range of 0 alone would not
            // stop that lookup from going out of bounds.
            if (!MonoSingleton<Game>.Instance.Logic.Train.WagonIndexIsOnTrain(currentWagon))
            {
                return possiblePositions;
            }

            Wagon currentWagonRef = MonoSingleton<Game>.Instance.Logic.Train.Wagons[currentWagon];

            // The forward scan tries wagons current+1 up to current+range. Example: on the roof of
            // wagon 1 in a 5-wagon train, it tries 2, 3 and 4. If wagon 3 has no roof, only 2 is
            // added.
            for (int i = 1; i <= movementRange; ++i)
            {
                int nextWagon = i + currentWagon;
                // Out-of-range indices are skipped with continue rather than break. Since the
                // index only grows, every later index in this loop is skipped as well.
                if (nextWagon < 0 || nextWagon >= MonoSingleton<Game>.Instance.Logic.Train.Wagons.Count)
                {
                    continue;
                }
                Wagon nextWagonRef = MonoSingleton<Game>.Instance.Logic.Train.Wagons[nextWagon];

                // A roofless wagon ends the whole direction for a roof move, so wagons past it are
                // unreachable even if they have roofs.
                if (currentPos.IsOnTop && nextWagonRef.HasRoof == false)
                {	// if the character is on the top of the train and there is no roof, then it is not going to be able to go through the bridge
                    break;
                }

                // The skip uses continue, not break. A wagon whose detached state differs from the
                // start wagon is left out, but a later wagon with a matching state can still be
                // added.
                if (nextWagonRef.IsDetached != currentWagonRef.IsDetached)
                {	// can't go through bridges
                    continue;
                }

                // The new position keeps the current floor and always uses the Back depth layer.
                possiblePositions.Add(new CharacterPosition(nextWagon, currentPos.Floor, EWagonDepthLayer.Back));

                // The deputy's wagon has already been added at this point. The break only stops
                // wagons beyond it from being offered.
                if (MonoSingleton<Game>.Instance.Logic.Train.WagonHasDeputy(nextWagon, currentPos.IsOnTop))
                {
                    // we can't have the desperado enter the deputy's wagon
                    break;
                }
            }

            // The backward scan mirrors the forward one with currentWagon - i. Example: inside at
            // wagon 0, the only candidate is -1, which is skipped, so only the forward wagon 1 can
            // appear.
            for (int i = 1; i <= movementRange; ++i)
            {
                int backwardWagon = currentWagon - i;
                if (backwardWagon < 0 || backwardWagon >= MonoSingleton<Game>.Instance.Logic.Train.Wagons.Count)
                {
                    continue;
                }

                Wagon backwardWagonRef = MonoSingleton<Game>.Instance.Logic.Train.Wagons[backwardWagon];

                if (currentPos.IsOnTop && backwardWagonRef.HasRoof == false)
                {	// if the character is on the top of the train and there is no roof, then it is not going to be able to go through the bridge
                    break;
                }

                if (backwardWagonRef.IsDetached != currentWagonRef.IsDetached)
                {	// can't go through bridges
                    continue;
                }

                possiblePositions.Add(new CharacterPosition(backwardWagon, currentPos.Floor, EWagonDepthLayer.Back));

                if (MonoSingleton<Game>.Instance.Logic.Train.WagonHasDeputy(backwardWagon, currentPos.IsOnTop))
                {
                    // we can't have the desperado enter the deputy's wagon
                    break;
                }
            }

            return possiblePositions;
        }
        #endregion

        ///////////////////////
        // Public Methods
        ///////////////////////
        #region Public Methods

        public List<CharacterPosition> GetPossiblePositions()
        {
            // This instance form runs the static scan from the acting controller's current
            // position.
            return ActionMove.GetPossiblePositions(m_controller.Position);
        }
        #endregion

        ///////////////////////
        // Private Methods
        ///////////////////////
        #region Private Methods

        protected override void SetUpAction()
        {
            // A wrong action type is logged and overwritten with Move, and setup then carries on.
            if (this.Data.ActionType != EActionType.Move)
            {
                Debug.LogError("ActionMove - SetupAction - Got ActionData of type " + this.Data.ActionType + " instead of type Move");
                Data.ActionType = EActionType.Move;
            }

            // Only human players get camera framing and the change to the front depth layer. Other
            // players go straight to their agent at 189.
            if (m_player.IntelligenceLevel == EPlayerIntelligenceLevel.Human)
            {
                Train train = MonoSingleton<Game>.Instance.Logic.Train;
                List<int> wagonIds = new List<int>();
                wagonIds.Add(m_controller.Position.WagonIndex);
                if(m_controller.Position.IsOnTop)
                {
                    // On the roof, the camera frames the current wagon and the range ends clamped
                    // to the train. Example: wagon 1 with last index 4 gives 1, 0 and 4. This
                    // framing ignores roof, detached and deputy limits.
                    wagonIds.Add(Mathf.Max(0, m_controller.Position.WagonIndex - MOVEMENT_RANGE_TOP));
                    wagonIds.Add(Mathf.Min(train.LastWagonIndex, m_controller.Position.WagonIndex + MOVEMENT_RANGE_TOP));
                }
                else
                {
                    // Inside, a neighbour is added only if it exists on that side of the train.
                    if(m_controller.Position.WagonIndex < train.LastWagonIndex)
                    {
                        wagonIds.Add(m_controller.Position.WagonIndex + MOVEMENT_RANGE_INSIDE);
                    }
                    if(m_controller.Position.WagonIndex > 0)
                    {
                        wagonIds.Add(m_controller.Position.WagonIndex - MOVEMENT_RANGE_INSIDE);
                    }
                }

                // Clamping can repeat an index. For example, the roof of wagon 0 gives 0, 0 and 3,
                // which becomes 0 and 3 here.
                wagonIds = wagonIds.Distinct().ToList();

                CameraUtils.GameplayCamera.ShowWagonsOnScreen(wagonIds, m_controller.Position.IsOnTop, wagonIds.Count == 1 ? 1 : 0);

                // Agent setup starts only in the completion callback of the depth change. The
                // human is therefore in the Front layer before choosing, and setup completes once
                // the agent's own callback fires.
                m_controller.GetChangeDepthAction(EWagonDepthLayer.Front, delegate()
                {
                    m_player.Agent.SetupAction(this, delegate()
                    {
                        WaitAndRaiseSetupCompleted();
                    });
                }).Execute();
            }
            else
            {
                // Non-human players skip the depth change here, so ExecuteAction adds it for them
                // at 206.
                m_player.Agent.SetupAction(this, delegate()
                {
                    WaitAndRaiseSetupCompleted();
                });
            }
        }

        /// <summary>
        /// This runs as the sequence's completion. It applies HitCharactersOnFire to the moving
        /// character and reports completion only from that call's callback.
        /// </summary>
        private void EndActionExecute()
        {
            List<BaseController> targetCharacters = new List<BaseController>() { m_controller };
            HitCharactersOnFire(targetCharacters, delegate() { RaiseExecuteComplete(); });
        }

        public override void ExecuteAction()
        {
            CharacterActionSequence charSeqAction = new CharacterActionSequence(EndActionExecute);

            // This mirrors SetUpAction, which moved only humans to the Front layer, so every
            // player starts the move from the front.
            if (m_player.IntelligenceLevel != EPlayerIntelligenceLevel.Human)
            {
                charSeqAction.Append(m_controller.GetChangeDepthAction(EWagonDepthLayer.Front));
            }

            // With no target, the sequence plays a pause, a confused effect, a look to the other
            // side and back, and a return to the Back layer. WagonIndex is never changed.
            if (this.Data.TargetPosition == null)
            {	// move failed -> there is no possible position
                List<int> wagonIds = new List<int>() { m_controller.Position.WagonIndex };
                // The pause defaults to one second. It is replaced by Game's
                // m_NoCamMovementWaitTime when ShowWagonsOnScreen returns true.
                float waitingTime = 1f;
                if (CameraUtils.GameplayCamera.ShowWagonsOnScreen(wagonIds, m_controller.Position.IsOnTop, 1))
                {
                    waitingTime = Game.Instance.m_NoCamMovementWaitTime;
                }

                charSeqAction.Append(new WaitCharacterAction(waitingTime, null, false));
                charSeqAction.Append(m_controller.GetShowConfusedFXAction());

                // The character turns toward the other side together with the effect, then turns
                // back. It therefore ends facing its original side.
                if (this.m_controller.Position.Rotation == ESide.Left)
                {
                    charSeqAction.Join(m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateRight));
                    charSeqAction.Append(m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateLeft));
                }
                else
                {
                    charSeqAction.Join(m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateLeft));
                    charSeqAction.Append(m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateRight));
                }

                charSeqAction.Append(m_controller.GetChangeDepthAction(EWagonDepthLayer.Back));
                charSeqAction.Execute();
            }
            else
            {	// move success

                List<int> wagonsToLookAt = new List<int>() {
                    m_controller.Position.WagonIndex,
                    Data.TargetPosition.WagonIndex
                };

                // The achievement step runs once per wagon crossed, for human players only. For
                // example, moving from wagon 1 to 4 calls Complete three times.
                if (m_player.IntelligenceLevel == EPlayerIntelligenceLevel.Human)
                {
                    // Unlock : Frequent Traveller
                    int nDelta = Mathf.Abs(m_controller.Position.WagonIndex - Data.TargetPosition.WagonIndex);
                    for (int i = 0; i < nDelta; ++i)
                        MonoSingleton<AchievementManager>.Instance.Complete(EAchievement.Frequent_Traveller, true);
                }

                // right is true when the target has the higher index. It picks both the turn
                // direction and translateDir.
                bool right = m_controller.Position.WagonIndex < Data.TargetPosition.WagonIndex;
                EWagonHeightLayer floor = m_controller.Position.Floor;
                ECharacterTransformationType translateDir = right ? ECharacterTransformationType.MoveRight : ECharacterTransformationType.MoveLeft;

                // Translation Time - splitted into Move - Pause - Translation
                // First half of the move
                charSeqAction.Append(new WaitCharacterAction(1f, null, true))
                    .Append(m_controller.GetRotationCharacterAction(translateDir == ECharacterTransformationType.MoveLeft ? ECharacterTransformationType.RotateLeft : ECharacterTransformationType.RotateRight));

                // Different move animations depending of the current position of the character
                if (floor == EWagonHeightLayer.Under)
                {	// the character is under the cover -> it runs under it and we need to play the cover animation too
                    // Under the cover, the sequence fades the cover out, plays the sound, slides
                    // to the x midpoint between the target wagon's left and right extremes, and
                    // fades the cover back in.
                    charSeqAction.Append(m_controller.GetAnimationAction(EAnimation.CoverFadeOut, false))
                        .Append(new WaitCharacterAction(0.0f, delegate()
                        {
                            MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Action_MoveInside", null);
                        }, true))
                        .Append(m_controller.GetTranslationCharacterAction(new Vector3((MonoSingleton<Game>.Instance.Logic.Train.Wagons[Data.TargetPosition.WagonIndex].PositionLeftExtreme.position.x +
                                                                               MonoSingleton<Game>.Instance.Logic.Train.Wagons[Data.TargetPosition.WagonIndex].PositionRightExtreme.position.x) / 2.0f,
                                                                              m_controller.transform.position.y,
                                                                              m_controller.transform.position.z), MonoSingleton<AnimationTimeBank>.Instance.DesperadoMoveAnimationTime))
                        .Append(m_controller.GetAnimationAction(EAnimation.CoverFadeIn, false, delegate()
                        {
                            // The logical wagon index changes only when the fade-in completes,
                            // after the visual move.
                            m_controller.Position.WagonIndex = Data.TargetPosition.WagonIndex;
                        }));
                    charSeqAction.Execute();
                    // This early return skips the shared second half, so an Under move neither
                    // goes back to the Back layer nor calls the camera at 328.
                    return;
                }
                else if (Game.Instance.Logic.Train.GetOfficer(Data.TargetPosition.WagonIndex, Data.TargetPosition.Floor).Count > 0)
                {   // the officer is in the target wagon -> it will be on the other side of it
                    // desperadoGoLeft stays false whenever the target wagon has a deputy on that
                    // level. Otherwise it is true for a move to a higher index, which sends the
                    // character to the target's WagonClimbRight x instead of WagonClimbLeft.
                    bool desperadoGoLeft = false;
                    if (!MonoSingleton<Game>.Instance.Logic.Train.WagonHasDeputy(Data.TargetPosition.WagonIndex, Data.TargetPosition.IsOnTop))
                    {   // If there is deputy, then we cannot use the GoLeft
                        desperadoGoLeft = m_controller.Position.WagonIndex < Data.TargetPosition.WagonIndex;
                    }

                    charSeqAction.Append(m_controller.GetAnimationAction(EAnimation.Move, false));
                    // Play SFX when moving between wagons
                    charSeqAction.Join(new PlaySoundCharacterAction("SFX_Action_MoveInside"));
                    // Doors are opened only for an inside move. The door sequence runs alongside
                    // the move and translation.
                    if (m_controller.Position.Floor == EWagonHeightLayer.Inside)
                    {
                        charSeqAction.Join(Wagon.GetMoveCharOpenDoorSequence(m_controller.Position.WagonIndex, Data.TargetPosition.WagonIndex));
                    }
                    charSeqAction.Join(m_controller.GetTranslationCharacterAction(new Vector3(
                                                                          desperadoGoLeft ? MonoSingleton<Game>.Instance.Logic.Train.Wagons[Data.TargetPosition.WagonIndex].WagonClimbRight.position.x : MonoSingleton<Game>.Instance.Logic.Train.Wagons[Data.TargetPosition.WagonIndex].WagonClimbLeft.position.x,
                                                                          m_controller.transform.position.y,
                                                                          m_controller.transform.position.z), 1f))
                        .Append(new WaitCharacterAction(0.0f, delegate()
                        {   // update desperado wagon index and move officer
                            // The removal must run before the index update below, because it looks
                            // up the wagon through the still-old WagonIndex.
                            MonoSingleton<Game>.Instance.Logic.Train.Wagons[m_controller.Position.WagonIndex].RemoveDesperadoFromWagon(m_controller.gameObject, floor, m_controller.Position.Depth, false, true);
                            m_controller.Position.WagonIndex = Data.TargetPosition.WagonIndex;
                        }, true))
                        .Append(DesperadoController.GetOfficerSeq(m_controller, Data.TargetPosition.WagonIndex, m_controller.Position.Floor, ref wagonsToLookAt, desperadoGoLeft, null));
                }
                else
                {  // there is no officer in the wagon, we can just move the desperado
                    // With no officer in the target, the controller's own movement action does the
                    // move. It is followed by the AfterTranslationPauseTime pause.
                    charSeqAction.Append(m_controller.GetMovementCharacterAction(Data.TargetPosition.WagonIndex));
                    // Open the doors when moving between wagons (inside only)
                    if (m_controller.Position.Floor == EWagonHeightLayer.Inside)
                    {
                        charSeqAction.Join(Wagon.GetMoveCharOpenDoorSequence(m_controller.Position.WagonIndex, Data.TargetPosition.WagonIndex));
                    }
                    charSeqAction.Append(new WaitCharacterAction(MonoSingleton<AnimationTimeBank>.Instance.AfterTranslationPauseTime, null, true));
                }

                // Second Half of the move
                charSeqAction.Append(m_controller.GetChangeDepthAction(EWagonDepthLayer.Back))
                    .Join(new WaitCharacterAction(0f, delegate()
                        {
                            // The roof check runs inside the callback, so it reads IsOnTop when
                            // the sequence reaches this step, not when it is built.
                            if (m_controller.Position.IsOnTop)
                            {
                                m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateRight).Execute();
                            }
                        }, true));

                // The camera is pointed while the sequence is being built, before it runs. It
                // reads wagonsToLookAt after GetOfficerSeq received the list by ref.
                CameraUtils.GameplayCamera.ShowWagonsOnScreen(wagonsToLookAt, m_controller.Position.IsOnTop);

                charSeqAction.Execute();
            }
        }

        public override string GetActionLogInfo()
        {
            // Either position may be null, and it then shows as "null" so logging cannot throw on
            // it.
            string currentPos = m_controller.Position == null ? "null" : m_controller.Position.WagonIndex + ", " + m_controller.Position.Floor;
            string targetPos = Data.TargetPosition == null ? "null" : Data.TargetPosition.WagonIndex + ", " + Data.TargetPosition.Floor;
            string ret = Data.Owner + " execute action " + Data.ActionType + " from wagon " + currentPos + " to wagon " + targetPos;
            return ret;
        }
        #endregion
    }
}

/// <summary>
/// Moves each deputy one wagon in turn after a shot, chaining passes through its sequence's
/// completion callback.
/// </summary>
public class ActionMoveDeputies : GameAction
{
    /// <summary>
    /// Index of the next deputy to move. It is reset in setup and advanced once per pass in
    /// ExecuteAction.
    /// </summary>
    int m_DeputyIndex = 0;

    public ActionMoveDeputies()
        : base()
    {
    }

    protected override void SetUpAction()
    {
        m_DeputyIndex = 0;
        // Deputy moves need no agent choice, so setup completes at once.
        RaiseSetupComplete();
    }

    public override void ExecuteAction()
    {
        // This is the exit of the callback chain. Example: with two deputies, passes at index 0
        // and 1 move them, and the third call at index 2 ends. Clearing the flag means the next
        // turn needs a new shot to move deputies.
        if (Game.Instance.Logic.DidShotHappenInTurn == false || m_DeputyIndex >= Game.Instance.Logic.Deputies.Count)
        {	// the deputy's moves only when the desperado makes a "loud" action and only moves one time per "loud" action
            Game.Instance.Logic.DidShotHappenInTurn = false;
            RaiseExecuteComplete();
            return;
        }

        // The opening wait is one second, or zero when ShowAllWagonsOnScreen returns true.
        float waitTime = 1f;
        if (CameraUtils.GameplayCamera.ShowAllWagonsOnScreen())
        {
            waitTime = 0f;
        }

        // Passing ExecuteAction as the completion callback makes each finished deputy move start
        // the next pass.
        CharacterActionSequence charSeq = new CharacterActionSequence(ExecuteAction);
        charSeq.Append(new WaitCharacterAction(waitTime, null, true));

        DeputyController deputy = Game.Instance.Logic.Deputies[m_DeputyIndex];
        // The target is worked on a clone, so changing its WagonIndex does not change the deputy's
        // own position.
        CharacterPosition targetPos = deputy.Position.Clone() as CharacterPosition;
        // The target is always exactly one wagon from the deputy, as chosen by
        // FindRandomDeputyTargetPositionOffset.
        targetPos.WagonIndex = deputy.Position.WagonIndex + FindRandomDeputyTargetPositionOffset(deputy);
        // For the camera, we need to look at the initial position and the final position
        List<int> wagonsToLookAt = new List<int>();
        wagonsToLookAt.Add(deputy.Position.WagonIndex);
        wagonsToLookAt.Add(targetPos.WagonIndex);

        charSeq.Append(DesperadoController.MoveOfficerSeq(deputy, targetPos, ref wagonsToLookAt, false, null, false));

        charSeq.Execute();
        // The index is advanced after this deputy's sequence has been started. The next pass
        // therefore picks the following deputy.
        m_DeputyIndex++;
    }

    public override string GetActionLogInfo()
    {
        // Only owner and type are logged, because a deputy move has no chosen target in Data.
        string ret = Data.Owner + " execute action " + Data.ActionType;
        return ret;
    }

    private int FindRandomDeputyTargetPositionOffset(DeputyController deputy)
    {
        int offset;

        // A deputy on the last wagon steps back and one on wagon 0 steps forward. Any other deputy
        // takes a random direction.
        if (deputy.Position.WagonIndex == Game.Instance.Logic.Train.Wagons.Count - 1)
        {
            offset = -1;
        }
        else if (deputy.Position.WagonIndex == 0)
        {
            offset = 1;
        }
        else
        {
            // A draw below 0.5 gives +1; any other draw gives -1.
            offset = RandomUtils.NextFloat() < 0.5f ? 1 : -1;
        }
        return offset;
    }
}
