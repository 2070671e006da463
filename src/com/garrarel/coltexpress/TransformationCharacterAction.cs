/*
 * Turns a TransformationInfo request into an animated change of one character: moving across
 * wagons, turning, climbing between floors, changing depth, playing an animation, translating,
 * being knocked up to the roof, returning on a horse, or showing an alert or confused marker.
 * Execute dispatches on the transformation type to exactly one handler. Each handler builds
 * DOTween sequences or nested CharacterActionSequences and raises this action's callback when the
 * motion ends, or right away when there is nothing to do. Handlers read and write the controller's
 * Position, so its wagon, floor, depth and rotation at call time decide which path is taken.
 */
using DG.Tweening;
using BelmeZa;
using System;
using System.Collections.Generic;

using UnityEngine;

namespace com.garrarel.coltexpress
{
    public class TransformationCharacterAction : CharacterAction
    {
        /// <summary>
        /// Parameter set for one transformation. Which fields matter depends on TransformationType:
        /// TargetWagonIndex for moves, AnimationToPlay and TriggerCallbackOnStart for Animation,
        /// TargetPosition and TransformationTime for Translation, and TargetDepth for ChangeDepth.
        /// </summary>
        public class TransformationInfo
        {
            public ECharacterTransformationType TransformationType;

            /// <summary>
            /// A value of -1 means there is no target wagon, and MoveCharacter then only raises the
            /// callback.
            /// </summary>
            public int TargetWagonIndex;

            public int TargetWagonPositionIndex;

            /// <summary>
            /// Read by ChangeDepth. No constructor sets it, so it stays Front unless it is assigned
            /// after construction.
            /// </summary>
            public EWagonDepthLayer TargetDepth = EWagonDepthLayer.Front;

            /// <summary>
            /// When true, AnimateCharacter raises the callback before the animation starts, not
            /// when it finishes.
            /// </summary>
            public bool TriggerCallbackOnStart;

            public EAnimation AnimationToPlay;

            /// <summary>
            /// Duration in seconds for the animation player and for the Translation tween. The
            /// field initializer gives 1 when a constructor leaves it unset.
            /// </summary>
            public float TransformationTime = 1f;

            public EWagonHeightLayer TargetWagonFloor;

            public string ActionDebugName;

            public Vector3 TargetPosition;

            public TransformationInfo(ECharacterTransformationType aTransformationType)
            {
                this.TransformationType = aTransformationType;
                this.TargetWagonIndex = -1;
                this.TargetWagonPositionIndex = 0;
                this.TriggerCallbackOnStart = false;
                this.TransformationTime = 1f;
            }

            public TransformationInfo(ECharacterTransformationType aTransformationType, bool aTriggerCallbackOnStart)
            {
                this.TransformationType = aTransformationType;
                this.TargetWagonIndex = -1;
                this.TargetWagonPositionIndex = 0;
                this.TriggerCallbackOnStart = aTriggerCallbackOnStart;
            }

            /// <summary>
            /// Constructor for Translation: the character is moved in world space to
            /// aTargetPosition over aTime seconds.
            /// </summary>
            public TransformationInfo(ECharacterTransformationType aTransformationType, Vector3 aTargetPosition, float aTime)
            {
                this.TransformationType = aTransformationType;
                this.TargetPosition = aTargetPosition;
                this.TransformationTime = aTime;
            }

            public TransformationInfo(ECharacterTransformationType aTransformationType, EAnimation aAnimation, bool aTriggerCallbackOnStart)
            {
                this.TransformationType = aTransformationType;
                this.TargetWagonIndex = -1;
                this.TargetWagonPositionIndex = 0;
                this.TriggerCallbackOnStart = aTriggerCallbackOnStart;
                this.AnimationToPlay = aAnimation;
            }

            public TransformationInfo(ECharacterTransformationType aTransformationType, int aTargetWagon)
            {
                this.TransformationType = aTransformationType;
                this.TargetWagonIndex = aTargetWagon;
                this.TargetWagonPositionIndex = 0;
                this.TriggerCallbackOnStart = false;
            }

            public TransformationInfo(ECharacterTransformationType aTransformationType, int aTargetWagon, int aTargetWagonPositionIndex)
            {
                this.TransformationType = aTransformationType;
                this.TargetWagonIndex = aTargetWagon;
                this.TargetWagonPositionIndex = aTargetWagonPositionIndex;
                this.TriggerCallbackOnStart = false;
            }
        }

        private BaseController m_Controller;

        private TransformationCharacterAction.TransformationInfo m_TransformationInfo;

        public TransformationCharacterAction(BaseController aController, TransformationCharacterAction.TransformationInfo aTransformationInfo, Action aCallback = null)
        {
            this.m_Controller = aController;
            this.m_TransformationInfo = aTransformationInfo;
            this.Callback = aCallback;
        }

        public override void Execute()
        {
            this.ParseTransformation();
        }

        public void ParseTransformation()
        {
            // Each case hands control to one handler and returns, and that handler must raise the
            // callback itself.
            switch (this.m_TransformationInfo.TransformationType)
            {
                case ECharacterTransformationType.MoveLeft:
                case ECharacterTransformationType.MoveRight:
                    this.MoveCharacter();
                    return;
                case ECharacterTransformationType.RotateLeft:
                case ECharacterTransformationType.RotateRight:
                    this.RotateCharacter();
                    return;
                case ECharacterTransformationType.Climb:
                    this.Climb();
                    return;
                case ECharacterTransformationType.ChangeDepth:
                    this.ChangeDesperadoDepthLayer();
                    return;
                case ECharacterTransformationType.Animation:
                    this.AnimateCharacter();
                    return;
                case ECharacterTransformationType.Translation:
                    this.TranslateCharacter();
                    return;
                case ECharacterTransformationType.HitClimb:
                    this.HitClimb();
                    return;
                case ECharacterTransformationType.ComeBackOnHorse:
                    this.ComeBackOnHorse();
                    return;
                case ECharacterTransformationType.CharacterConfused:
                    this.ShowConfusedFX();
                    return;
                case ECharacterTransformationType.CharacterAlert:
                    this.Alert();
                    return;
                // Unhandled types only log a warning and raise the callback at once, so whatever
                // waits on this action still continues.
                default:
                    UnityEngine.Debug.LogWarning("TransformationCharacterAction with type " + this.m_TransformationInfo.TransformationType + ". Maybe you tried to change depth but it was already there!");
                    this.RaiseCallback();
                    return;
            }
        }

        private void Alert()
        {
            // The exclamation marker is shown before the sequence runs. It is hidden in the
            // sequence's completion delegate, just before this action's callback fires.
            this.m_Controller.ExclamationPoint.SetActive(true);
            CharacterActionSequence characterActionSequence = new CharacterActionSequence(delegate
            {
                this.m_Controller.ExclamationPoint.SetActive(false);
                this.RaiseCallback();
            });
            characterActionSequence.Append(m_Controller.GetAnimationAction(EAnimation.Alert, false, null, 1f));
            // The one-second wait is added with Join, which pairs it with the alert animation step
            // instead of appending it after that step.
            characterActionSequence.Join(new WaitCharacterAction(1f, null, true), string.Empty);
            characterActionSequence.Execute();
        }

        public void ShowConfusedFX()
        {
            // Shows the question marker for one second, then hides it and raises the callback. The
            // character itself does not move.
            DOTween.Sequence().AppendCallback(() =>
            {
                m_Controller.InterrogationPoint.SetActive(true);
            }).AppendInterval(1f).AppendCallback(() =>
            {
                m_Controller.InterrogationPoint.SetActive(false);
                RaiseCallback();
            });
        }

        public void AnimateCharacter()
        {
            if (this.m_TransformationInfo.TriggerCallbackOnStart)
            {
                this.RaiseCallback();
            }
            // The completion delegate checks the flag again so the callback is raised once, either
            // at the start or at the end.
            this.m_Controller.AnimationSystem.PlayAnimation(this.m_TransformationInfo.AnimationToPlay, this.m_TransformationInfo.TransformationTime, delegate
            {
                if (!this.m_TransformationInfo.TriggerCallbackOnStart)
                {
                    this.RaiseCallback();
                }
            });
        }

        public void MoveCharacter()
        {
            // The character moves one wagon at a time. For each wagon strictly between the current
            // one and the target, it slides to that wagon's near edge with a move animation and a
            // sound. The step into the target wagon itself happens in the completion callback.
            if (this.m_TransformationInfo.TargetWagonIndex != -1)
            {
                Train train = MonoSingleton<Game>.Instance.Logic.Train;
                CharacterActionSequence sequence = new CharacterActionSequence(null);
                // Moving left, for example from wagon 4 to wagon 1: the loop visits wagons 3 and 2
                // and stops 0.1 short of each one's right extreme. Wagon 1 is reached by
                // ChangeCharacterPosition in the callback.
                if (this.m_Controller.Position.WagonIndex > this.m_TransformationInfo.TargetWagonIndex)
                {
                    for (int i = this.m_Controller.Position.WagonIndex - 1; i > this.m_TransformationInfo.TargetWagonIndex; i--)
                    {
                        sequence.Append(this.m_Controller.GetTranslationCharacterAction(new Vector3(train.Wagons[i].PositionRightExtreme.position.x - 0.1f, this.m_Controller.transform.position.y, this.m_Controller.transform.position.z), MonoSingleton<AnimationTimeBank>.Instance.DesperadoMoveAnimationTime, null));
                        // The move animation is 0.2 seconds shorter than the translation it is
                        // joined to.
                        sequence.Join(this.m_Controller.GetAnimationAction(EAnimation.Move, false, null, MonoSingleton<AnimationTimeBank>.Instance.DesperadoMoveAnimationTime - 0.2f), string.Empty);
                        sequence.Join(new PlaySoundCharacterAction("SFX_Action_MoveInside"), string.Empty);
                    }
                }
                else
                {
                    // Moving right, for example from wagon 1 to wagon 4: the loop visits wagons 2
                    // and 3, stopping just inside their left extremes. For an adjacent or equal
                    // target, neither loop adds a step.
                    for (int j = this.m_Controller.Position.WagonIndex + 1; j < this.m_TransformationInfo.TargetWagonIndex; j++)
                    {
                        sequence.Append(this.m_Controller.GetTranslationCharacterAction(new Vector3(train.Wagons[j].PositionLeftExtreme.position.x + 0.1f, this.m_Controller.transform.position.y, this.m_Controller.transform.position.z), MonoSingleton<AnimationTimeBank>.Instance.DesperadoMoveAnimationTime, null));
                        sequence.Join(this.m_Controller.GetAnimationAction(EAnimation.Move, false, null, MonoSingleton<AnimationTimeBank>.Instance.DesperadoMoveAnimationTime - 0.2f), string.Empty);
                        sequence.Join(new PlaySoundCharacterAction("SFX_Action_MoveInside"), string.Empty);
                    }
                }
                sequence.Append(new PlaySoundCharacterAction("SFX_Action_MoveInside"));
                sequence.SetCallback(delegate
                {
                    this.m_Controller.AnimationSystem.PlayAnimation(EAnimation.Move, MonoSingleton<AnimationTimeBank>.Instance.DesperadoMoveAnimationTime, null);
                    // Floor and depth are kept, and this.Callback is passed on so that it fires
                    // when the final step completes.
                    this.m_Controller.ChangeCharacterPosition(new CharacterPosition(this.m_TransformationInfo.TargetWagonIndex, this.m_Controller.Position.Floor, this.m_Controller.Position.Depth), MonoSingleton<AnimationTimeBank>.Instance.DesperadoMoveAnimationTime - 0.2f, this.Callback);
                });
                sequence.Execute();
                return;
            }
            // With no target wagon (-1), nothing moves and the callback is raised at once.
            this.RaiseCallback();
        }

        private void Climb()
        {
            List<int> wagonsToShow = new List<int>();
            // The camera frames the character's current wagon before the climb starts.
            wagonsToShow.Add(m_Controller.Position.WagonIndex);
            CameraUtils.GameplayCamera.ShowWagonsOnScreen(wagonsToShow, false, 2);
            // This flag is cleared again only at the end of the branch where no officer waits on
            // the arriving floor.
            this.m_Controller.Position.InMovement = true;
            // The character is removed from its wagon's record for its current floor and depth
            // before any motion starts.
            MonoSingleton<Game>.Instance.Logic.Train.Wagons[this.m_Controller.Position.WagonIndex].RemoveDesperadoFromWagon(this.m_Controller.gameObject, this.m_Controller.Position.Floor, this.m_Controller.Position.Depth, false, true);
            Sequence sequence = DOTween.Sequence();
            // The climb point is on the wagon's left, so a character that is not already facing
            // left is turned 180 degrees first.
            if (this.m_Controller.Position.Rotation != ESide.Left)
            {
                sequence.Append(this.m_Controller.CharacterVisual.transform.DOLocalRotate(new Vector3(0f, 180f, 0f), 0.25f, RotateMode.Fast));
            }
            sequence.AppendCallback(delegate
            {
                MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Action_MoveInside", this.m_Controller.gameObject);
                this.m_Controller.AnimationSystem.PlayAnimation(EAnimation.Move, MonoSingleton<AnimationTimeBank>.Instance.MoveToEdgeOfWagonTime, null);
            }).Append(this.m_Controller.transform.DOMoveX(MonoSingleton<Game>.Instance.Logic.Train.Wagons[this.m_Controller.Position.WagonIndex].WagonClimbLeft.position.x, MonoSingleton<AnimationTimeBank>.Instance.MoveToEdgeOfWagonTime, false)).AppendInterval(MonoSingleton<AnimationTimeBank>.Instance.MoveToEdgeOfWagonPause).AppendCallback(delegate
            {
                MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Action_MoveQuick", null);
            });
            // After the pause at the ladder, the visual turns back to zero yaw over
            // RotateToClimbTime.
            sequence.Append(this.m_Controller.CharacterVisual.transform.DOLocalRotate(Vector3.zero, MonoSingleton<AnimationTimeBank>.Instance.RotateToClimbTime, RotateMode.Fast));
            // Only in wagon 0 is the character also shifted 0.65 along local z and 0.4 to the left
            // during that turn.
            if (this.m_Controller.Position.WagonIndex == 0)
            {
                sequence.Join(this.m_Controller.transform.DOLocalMoveZ(this.m_Controller.transform.position.z + 0.65f, MonoSingleton<AnimationTimeBank>.Instance.RotateToClimbTime, false));
                sequence.Join(this.m_Controller.transform.DOMoveX(this.m_Controller.transform.position.x - 0.4f, MonoSingleton<AnimationTimeBank>.Instance.RotateToClimbTime, false));
            }
            sequence.AppendCallback(delegate
            {
                this.m_Controller.AnimationSystem.PlayAnimation(EAnimation.ClimbStart, 1f, null);
                // The door sequence follows the direction of travel: climbing down when on top,
                // climbing up otherwise.
                if (this.m_Controller.Position.IsOnTop)
                {
                    Wagon.GetClimbDownOpenDoorSequence(this.m_Controller.Position.WagonIndex).Execute();
                }
                else
                {
                    Wagon.GetClimbUpOpenDoorSequence(this.m_Controller.Position.WagonIndex).Execute();
                }
            }).Append(this.m_Controller.CharacterVisual.transform.DOPunchRotation(new Vector3(0f, 20f, 0f), MonoSingleton<AnimationTimeBank>.Instance.RotateToClimbPunchRotationTime, 10, 1f)).AppendInterval(MonoSingleton<AnimationTimeBank>.Instance.AfterClimbRotationPause).AppendCallback(delegate
            {
                // Rotation is recorded as Right to match the zero yaw that the visual was turned
                // to.
                this.m_Controller.Position.Rotation = ESide.Right;
                // A separate sequence starts inside this callback, so the outer sequence ends
                // while the climb itself is still running.
                Sequence s = DOTween.Sequence();
                // The vertical move targets the other floor's height, the wagon base when starting
                // on top and the roof otherwise, and keeps x and z unchanged.
                s.AppendCallback(() =>
                {
                    MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Action_MoveLadder", this.m_Controller.gameObject);
                }).Append(this.m_Controller.transform.DOMove(new Vector3(this.m_Controller.transform.position.x, this.m_Controller.Position.IsOnTop ? MonoSingleton<Game>.Instance.Logic.Train.Wagons[this.m_Controller.Position.WagonIndex].WagonBaseHeight.position.y : MonoSingleton<Game>.Instance.Logic.Train.Wagons[this.m_Controller.Position.WagonIndex].WagonRoofHeight.position.y, this.m_Controller.gameObject.transform.position.z), MonoSingleton<AnimationTimeBank>.Instance.ClimbAnimationTime, false)).InsertCallback(0.2f, delegate
                {
                    // ClimbEnd starts 0.2 seconds into the vertical move, and its completion
                    // decides what happens on arrival.
                    this.m_Controller.AnimationSystem.PlayAnimation(EAnimation.ClimbEnd, 1f, delegate
                    {
                        // Position.Floor still holds the floor being left, so the officer check looks
                        // at the other floor, the one the character arrives on.
                        if (MonoSingleton<Game>.Instance.Logic.Train.GetOfficer(this.m_Controller.Position.WagonIndex, (this.m_Controller.Position.Floor == EWagonHeightLayer.Roof) ? EWagonHeightLayer.BehindWall : EWagonHeightLayer.Roof).Count > 0)
                        {
                            List<int> wagonsToShow2 = new List<int>();
                            wagonsToShow.Add(this.m_Controller.Position.WagonIndex);
                            // When an officer is on the arriving floor, the officer sequence from
                            // DesperadoController takes over, and this action's callback fires
                            // when that sequence ends.
                            CharacterActionSequence characterActionSequence = new CharacterActionSequence(this.Callback);
                            characterActionSequence.Append(DesperadoController.GetOfficerSeq((DesperadoController)this.m_Controller, this.m_Controller.Position.WagonIndex, this.m_Controller.Position.IsOnTop ? EWagonHeightLayer.BehindWall : EWagonHeightLayer.Roof, ref wagonsToShow2, false, null));
                            characterActionSequence.Execute();
                            // The camera is given the list that was passed to GetOfficerSeq by
                            // reference.
                            CameraUtils.GameplayCamera.ShowWagonsOnScreen(wagonsToShow2, false, 2);
                        }
                        else
                        {
                            // With no officer present, the character pauses, then walks into the
                            // new position, whose floor flips between Roof and BehindWall.
                            DOTween.Sequence().AppendInterval(MonoSingleton<AnimationTimeBank>.Instance.PauseTimeAfterClimb).AppendCallback(delegate
                            {
                                MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Action_MoveInside", this.m_Controller.gameObject);
                                this.m_Controller.AnimationSystem.PlayAnimation(EAnimation.Move, MonoSingleton<AnimationTimeBank>.Instance.MoveToEdgeOfWagonTime, null);
                                this.m_Controller.ChangeCharacterPosition(new CharacterPosition(this.m_Controller.Position.WagonIndex, this.m_Controller.Position.IsOnTop ? EWagonHeightLayer.BehindWall : EWagonHeightLayer.Roof, this.m_Controller.Position.Depth), MonoSingleton<AnimationTimeBank>.Instance.MoveToEdgeOfWagonTime, this.Callback);
                                this.m_Controller.Position.InMovement = false;
                            });
                        }
                    });
                });
            });
        }

        private void HitClimb()
        {
            // The character is removed from its wagon's record before being knocked upward.
            MonoSingleton<Game>.Instance.Logic.Train.Wagons[this.m_Controller.Position.WagonIndex].RemoveDesperadoFromWagon(this.m_Controller.gameObject, this.m_Controller.Position.Floor, this.m_Controller.Position.Depth, false, true);
            this.m_Controller.AnimationSystem.PlayAnimation(EAnimation.Hit, 1f, null);
            Sequence sequence = DOTween.Sequence();
            float x = this.m_Controller.transform.position.x;
            // If an officer is on this wagon's roof, the character is pushed to the wagon's left
            // extreme instead of keeping its current x.
            if (MonoSingleton<Game>.Instance.Logic.Train.GetOfficer(this.m_Controller.Position.WagonIndex, EWagonHeightLayer.Roof).Count > 0)
            {
                x = MonoSingleton<Game>.Instance.Logic.Train.Wagons[this.m_Controller.Position.WagonIndex].PositionLeftExtreme.position.x;
            }
            // The target height is wagon 0's roof height, whatever wagon the character is in, and
            // the move lasts 1 second.
            sequence.Append(this.m_Controller.transform.DOMove(new Vector3(x, MonoSingleton<Game>.Instance.Logic.Train.Wagons[0].WagonRoofHeight.position.y, this.m_Controller.transform.position.z), 1f, false));
            // Only a character that faces left is turned back to zero yaw, with a small punch
            // rotation afterward.
            if (this.m_Controller.Position.Rotation == ESide.Left)
            {
                sequence.Append(this.m_Controller.CharacterVisual.transform.DORotate(new Vector3(0f, 0f, 0f), 0.15f, RotateMode.Fast));
                sequence.Append(this.m_Controller.CharacterVisual.transform.DOPunchRotation(new Vector3(0f, 20f, 0f), 0.2f, 5, 1f));
            }
            sequence.AppendCallback(delegate
            {
                // Only Floor and Rotation are written back to the controller: the visual now faces
                // right. The cloned position with Back depth is discarded.
                CharacterPosition position = this.m_Controller.Position.Clone() as CharacterPosition;
                position.Floor = EWagonHeightLayer.Roof;
                position.Depth = EWagonDepthLayer.Back;
                position.Rotation = ESide.Right;
                this.m_Controller.Position.Floor = EWagonHeightLayer.Roof;
                this.m_Controller.Position.Rotation = ESide.Right;
            });
            sequence.AppendCallback(delegate
            {
                this.RaiseCallback();
            });
        }

        private void ComeBackOnHorse()
        {
            // HorseManager places the character on a horse at the last wagon and is given
            // RaiseCallback to call when it is done.
            MonoSingleton<Game>.Instance.Logic.HorseManager.SpawnCharacterOnHorse(this.m_Controller, MonoSingleton<Game>.Instance.Logic.Train.LastWagonIndex, new Action(this.RaiseCallback));
        }

        private void RotateCharacter()
        {
            switch (this.m_TransformationInfo.TransformationType)
            {
                case ECharacterTransformationType.RotateLeft:
                    // If the character already faces left, there is no motion and the callback is
                    // raised at once.
                    if (this.m_Controller.Position != null && this.m_Controller.Position.Rotation == ESide.Left)
                    {
                        this.RaiseCallback();
                        return;
                    }
                    if (this.m_Controller.Position == null)
                    {
                        // A character with no position gets a placeholder with wagon -1 and no
                        // floor, so that the rotation can be stored.
                        this.m_Controller.Position = new CharacterPosition(-1, EWagonHeightLayer.None, EWagonDepthLayer.Back);
                    }
                    // The rotation is written before the tween starts, so Position already reports
                    // the new side while the turn is still animating.
                    this.m_Controller.Position.Rotation = ESide.Left;
                    DOTween.Sequence().AppendCallback(() =>
                    {
                        MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Action_MoveQuick", null);
                    }).Append(this.m_Controller.CharacterVisual.transform.DORotate(new Vector3(0f, 180f, 0f), 0.15f, RotateMode.Fast)).Append(this.m_Controller.CharacterVisual.transform.DOPunchRotation(new Vector3(0f, 20f, 0f), 0.2f, 5, 1f)).AppendCallback(delegate
                    {
                        this.RaiseCallback();
                    });
                    return;
                case ECharacterTransformationType.RotateRight:
                    // Mirror of the left case: right means zero yaw instead of 180.
                    if (this.m_Controller.Position != null && this.m_Controller.Position.Rotation == ESide.Right)
                    {
                        this.RaiseCallback();
                        return;
                    }
                    if (this.m_Controller.Position == null)
                    {
                        this.m_Controller.Position = new CharacterPosition(-1, EWagonHeightLayer.None, EWagonDepthLayer.Back);
                    }
                    this.m_Controller.Position.Rotation = ESide.Right;
                    DOTween.Sequence().AppendCallback(() =>
                    {
                        MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Action_MoveQuick", null);
                    }).Append(this.m_Controller.CharacterVisual.transform.DORotate(new Vector3(0f, 0f, 0f), 0.15f, RotateMode.Fast)).Append(this.m_Controller.CharacterVisual.transform.DOPunchRotation(new Vector3(0f, 20f, 0f), 0.2f, 5, 1f)).AppendCallback(delegate
                    {
                        this.RaiseCallback();
                    });
                    return;
                default:
                    this.RaiseCallback();
                    return;
            }
        }

        private void ChangeDesperadoDepthLayer()
        {
            // The depth changes only when a position exists, differs from TargetDepth and is not
            // on the Under floor. Otherwise the callback is raised at once.
            if (this.m_Controller.Position != null && this.m_Controller.Position.Depth != this.m_TransformationInfo.TargetDepth && this.m_Controller.Position.Floor != EWagonHeightLayer.Under)
            {
                // The change takes 1 second and passes this.Callback on, so it fires when the
                // change completes.
                this.m_Controller.ChangeCharacterPosition(new CharacterPosition(this.m_Controller.Position.WagonIndex, this.m_Controller.Position.Floor, this.m_TransformationInfo.TargetDepth), 1f, this.Callback);
                return;
            }
            this.RaiseCallback();
        }

        private void TranslateCharacter()
        {
            // The character moves in world space to TargetPosition over TransformationTime, then
            // the callback is raised. Neither Position nor the animation is updated.
            DOTween.Sequence().Append(this.m_Controller.transform.DOMove(this.m_TransformationInfo.TargetPosition, this.m_TransformationInfo.TransformationTime, false)).AppendCallback(() =>
            {
                this.RaiseCallback();
            });
        }
    }
}
