/*
 * Resolves a handgun shot: choosing who can be hit, framing the camera and bringing candidates
 * forward during setup, then building the animated shot. GetPossibleTargets gathers every
 * desperado and deputy from Game.Instance.Logic and filters them by floor, wagon distance and
 * attributes. SetUpAction uses that list to move the camera and change depth layers, then hands
 * control to the player's Agent with WaitAndRaiseSetupCompleted as the callback. ExecuteAction
 * reads the first entry of Data.TargetControllers and builds a CharacterActionSequence whose
 * completion runs EndActionExecute, HitCharactersOnFire and finally RaiseExecuteComplete. Without
 * a target or a bullet, the sequence plays a failed shot instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BelmeZa;
using com.garrarel.dorrezo;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Represents the ShootHandGun action.
	/// </summary>
	public class ActionShootHandGun : GameAction
	{
        /// <summary>
        /// Initializes a new instance of <see cref="ActionShootHandGun"/>.
        /// </summary>
        public ActionShootHandGun()
		{
		}

        /// <summary>
        /// Compares two characters by their wagon distance from the shooter.
        /// </summary>
        /// <param name="shooterPos">The position of the shooter.</param>
        /// <param name="x">The first character.</param>
        /// <param name="y">The second character.</param>
        /// <returns>
        /// Return 1 if x is farther, -1 if y is farther, 0 otherwise.
        /// </returns>
        private static int SortList(CharacterPosition shooterPos, BaseController x, BaseController y)
        {
            // Distance is the absolute wagon gap, so direction is ignored and callers split
            // targets into forward and backward lists before sorting. Example: shooter in wagon 2,
            // x in 4 and y in 1 gives distances 2 and 1, so the method returns 1 and y sorts
            // first.
            var xDistance = Mathf.Abs(x.Position.WagonIndex - shooterPos.WagonIndex);
            var yDistance = Mathf.Abs(y.Position.WagonIndex - shooterPos.WagonIndex);
            if (xDistance > yDistance)
            {
                return 1;
            }
            else if (xDistance < yDistance)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Gets all the possible target for a desperado's character
        /// </summary>
        /// <param name="aTargets">All characters, except his controller</param>
        /// <param name="aShooter">The controller of the character that do the action.</param>
        /// <returns>
        /// Return the list of possible targets.
        /// </returns>
        public static List<BaseController> GetPossibleTargets(List<BaseController> aTargets, DesperadoController aShooter)
		{
            List<BaseController> possibleTargets = new List<BaseController>(aTargets.Count);
            CharacterPosition shooterPos = aShooter.Position;

            // A shooter under a wagon can only hit characters inside the same wagon. No distance
            // sorting, ShootUpDown step or AI filter applies here, and the shooter never matches
            // because its floor is Under, not Inside.
            if (aShooter.Position.Floor == EWagonHeightLayer.Under)
            {
                return aTargets.FindAll(t => t.Position != null && t.Position.WagonIndex == aShooter.Position.WagonIndex && t.Position.Floor == EWagonHeightLayer.Inside);
            }
            else
            {
                // Drops characters with no position, anyone under a wagon, and the shooter.
                // Characters on other floors still pass here, but GetFirstTargets keeps only those
                // on the shooter's floor.
                possibleTargets = aTargets.FindAll(x => !(x.Position == null || x.Position.Floor == EWagonHeightLayer.Under || (x == aShooter)));

                // A character in the shooter's own wagon has a difference of zero and lands in
                // neither list, so same-wagon targets can only come from the ShootUpDown step
                // below.
                List<BaseController> forwardTargets = possibleTargets.FindAll(x => (x.Position.WagonIndex - shooterPos.WagonIndex > 0));
                forwardTargets.Sort((x, y) => SortList(shooterPos, x, y));

                List<BaseController> backwardTargets = possibleTargets.FindAll(x => (x.Position.WagonIndex - shooterPos.WagonIndex < 0));
                backwardTargets.Sort((x, y) => SortList(shooterPos, x, y));

                // The list is rebuilt from the nearest forward group followed by the nearest
                // backward group.
                possibleTargets.Clear();
                possibleTargets.AddRange(GetFirstTargets(forwardTargets, aShooter));
                possibleTargets.AddRange(GetFirstTargets(backwardTargets, aShooter));
                

                // ShootUpDown adds every character on any other floor of the shooter's wagon,
                // including characters under the wagon that were removed above. These additions
                // have no distance limit.
                if (aShooter.Player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.ShootUpDown) && !aShooter.Player.Data.HasAmulet)
                {
                    var otherFloorTargets = aTargets.FindAll(x => x.Position != null && x.Position.Floor != aShooter.Position.Floor && (x != aShooter));
                    var otherFloorShootableTargets = otherFloorTargets.FindAll(x => x.Position.WagonIndex == shooterPos.WagonIndex);
                    possibleTargets.AddRange(otherFloorShootableTargets);
                }

                // For non-human players with more than one candidate, and outside NightTime,
                // characters with ChooseAnotherTarget are removed unless every candidate has it,
                // so this filter never empties the list. Example: A has it and B does not, so only
                // B remains; if both have it, both stay.
                if (aShooter.Player.IntelligenceLevel != EPlayerIntelligenceLevel.Human && possibleTargets.Count > 1 && !aShooter.AttributeSystem.HasAttribute(ECharacterAttribute.NightTime))
                {
                    if (!possibleTargets.All(pt => pt.AttributeSystem.HasAttribute(ECharacterAttribute.ChooseAnotherTarget)))
                    {
                        possibleTargets = possibleTargets.Where(pt => !pt.AttributeSystem.HasAttribute(ECharacterAttribute.ChooseAnotherTarget)).ToList();
                    }
                }

                return possibleTargets;
            }
        }

        /// <summary>
        /// Get the character that can be shoot in priority
        /// </summary>
        /// <param name="aTargets">The ordered list of targets</param>
        /// <param name="aShooter">The controller of the character that do the action.</param>
        /// <returns>
        /// Return a list of possible shooted with a range equal from the shooter.
        /// </returns>
        private static List<BaseController> GetFirstTargets(List<BaseController> aTargets, DesperadoController aShooter)
        {
            List<BaseController> firstPossibleTargets = new List<BaseController>();

            // Starting at int.MaxValue lets the first same-floor target at any distance be
            // accepted. Because the list is sorted by ascending distance, only targets at that
            // same distance are added after it, and the first farther target ends the scan.
            int currentDistance = int.MaxValue;
            foreach (var target in aTargets)
            {
                var distance = Mathf.Abs(target.Position.WagonIndex - aShooter.Position.WagonIndex);
                // A shooter who is not on the roof only reaches adjacent wagons. Example: shooter
                // inside wagon 3, with sorted targets inside wagon 4, on the roof of wagon 4, and
                // in wagon 5. The inside target at 4 is added. The roof target is skipped by the
                // floor test without changing currentDistance. Wagon 5 stops the loop.
                if (distance > currentDistance || (!aShooter.Position.IsOnTop && distance > 1))
                {
                    break;
                }
                else if (distance > 0 && target.Position.Floor == aShooter.Position.Floor)
                {
                    currentDistance = distance;
                    firstPossibleTargets.Add(target);
                }
            }

            return firstPossibleTargets;
        }


        /// <summary>
        /// Collects the values of the Desperados collection and all Deputies, then applies the
        /// static filter with this action's controller as the shooter. The shooter is in the list
        /// but the filter excludes it.
        /// </summary>
        public List<BaseController> GetPossibleTargets()
        {
            List<BaseController> allCharacters = new List<BaseController>();
            foreach (var character in Game.Instance.Logic.Desperados.Values)
            {
                allCharacters.Add(character);
            }
            foreach (var character in Game.Instance.Logic.Deputies)
            {
                allCharacters.Add(character);
            }

            return GetPossibleTargets(allCharacters, m_controller);
        }

        /// <summary>
        /// Recomputes the candidates and sends every one that is not in selectedCharacters back to
        /// the Back depth layer. All the changes go into one bundle whose completion raises
        /// RaiseSetupComplete.
        /// </summary>
        public void DiscardNonSelectedCharacters(List<BaseController> selectedCharacters)
        {
            List<BaseController> possibleTargets = GetPossibleTargets();

            CharacterActionBundle bundle = new CharacterActionBundle(RaiseSetupComplete);

            for (int i = 0; i < possibleTargets.Count; i++)
            {
                if (selectedCharacters.Contains(possibleTargets[i]))
                    continue;

                bundle.Add(possibleTargets[i].GetChangeDepthAction(EWagonDepthLayer.Back));
            }

            bundle.Execute();
        }
      
        /// <summary>
        /// Setup the action's necessary data to execute.
        /// </summary>
        protected override void SetUpAction()
        {
            // Each setup starts with no recorded target characters.
            Data.TargetCharacters.Clear();

            List<BaseController> possibleTargets = GetPossibleTargets();


            if (m_player.IntelligenceLevel == EPlayerIntelligenceLevel.Human)
            {
                // The wagons to frame are each candidate's wagon plus the shooter's, with
                // duplicates removed. Example: targets in wagons 2 and 4 and the shooter in 3 give
                // [2, 4, 3].
                List<int> wagonsInvolved = possibleTargets.Select(d => d.Position.WagonIndex).ToList();
                wagonsInvolved.Add(m_controller.Position.WagonIndex);
                wagonsInvolved = wagonsInvolved.Distinct().ToList();

                //shooting on top ? then we need to increase the maximum displayed wagons if there are enough space (only looking at character/wagons in that case)
                bool canCameraShowTop = m_controller.Position.IsOnTop;
                // When only the shooter's wagon is involved, the camera is asked for one extra
                // wagon that has no target in it.
                int notTargetedWagonNb = wagonsInvolved.Count == 1 ? 1 : 0;
                bool targettedCharacterOnTopWagon = m_controller.Position.IsOnTop;
                if (m_controller.AttributeSystem.HasAttribute(ECharacterAttribute.ShootUpDown))
                {
                    var topPossibleTargets = possibleTargets.FindAll(x => x.Position.IsOnTop);
                    //Character shuoting on top ? then we show the top of the wagon if we can
                    if (topPossibleTargets.Count > 0 && wagonsInvolved.Count < 4)
                    {
                        //Mathf.Approximately not used because not precise enough
                        if (((float)Math.Round((float)Screen.width / Screen.height, 2)) == ((float)Math.Round(16f / 9f, 2)))
                        {
                            // The roof view is forced only when the screen ratio rounds to the
                            // same two decimals as 16:9. Example: 1920x1080 gives 1.78 and
                            // matches, while 2560x1080 gives 2.37 and does not.
                            targettedCharacterOnTopWagon = true;
                        }
                        // Pads the view up to three wagons. Example: one involved wagon adds 2,
                        // two add 1, and three add 0.
                        notTargetedWagonNb = 3 - wagonsInvolved.Count;
                    }
                }

                //does a target stand on another level (top or not) than the shooter ?
                bool canShowIcon = possibleTargets.Exists(t => t.Position.IsOnTop != m_controller.Position.IsOnTop);
                // If any candidate stands on a different level from the shooter, the roof-view
                // flag is dropped and one more wagon is requested instead.
                CameraUtils.GameplayCamera.ShowWagonsOnScreen(wagonsInvolved, canShowIcon ? false : targettedCharacterOnTopWagon, notTargetedWagonNb + (canShowIcon ? 1 : 0));

                // Control passes to the Agent only after every depth change in the bundle has
                // finished, so a human sees the candidates and the shooter in front before
                // choosing.
                CharacterActionBundle bundle = new CharacterActionBundle(() =>
                {
                    m_player.Agent.SetupAction(this, WaitAndRaiseSetupCompleted);
                });

                for (int i = 0; i < possibleTargets.Count; i++)
                {
                    bundle.Add(possibleTargets[i].GetChangeDepthAction(EWagonDepthLayer.Front));
                }

                bundle.Add(m_controller.GetChangeDepthAction(EWagonDepthLayer.Front));

                bundle.Execute();
            }
            else
            {
                // AI players skip the camera and depth work and go straight to the Agent.
                m_player.Agent.SetupAction(this, WaitAndRaiseSetupCompleted);
            }
        }

        /// <summary>
        /// Do the action.
        /// </summary>
        private void EndActionExecute(List<BaseController> aInvoledCharacters)
        {
            // involvedCharacters holds the shooter and, after a powerful shot, the knocked-back
            // desperado as well.
            HitCharactersOnFire(aInvoledCharacters, RaiseExecuteComplete);
        }

        public override void ExecuteAction()
        {
            // The lambda below reads this list when the sequence completes, so the desperado added
            // in the powerful-shot branch is included.
            List<BaseController> involvedCharacters = new List<BaseController>() { m_controller };

            ActionButtonCreator.ClearAllButtons();

            // CameraWaitTime is a static value on GameAction. It can be set back to zero below
            // when the camera call handles the waiting itself.
            GameAction.CameraWaitTime = 1.0f; //shoot need some extra time

            CharacterActionSequence sequence = new CharacterActionSequence(() =>
                EndActionExecute(involvedCharacters));

            // For AI players the shooter and its targets come to the front together at the start,
            // because SetUpAction does this only for humans.
            if (m_player.IntelligenceLevel != EPlayerIntelligenceLevel.Human)
            {
                sequence.Append(m_controller.GetChangeDepthAction(EWagonDepthLayer.Front));

                foreach (BaseController target in Data.TargetControllers)
                {
                    sequence.Join(target.GetChangeDepthAction(EWagonDepthLayer.Front));
                }
            }

            // The shot goes ahead only with a chosen target and at least one bullet left;
            // otherwise the failed-shot animation plays.
            if (Data.TargetControllers.Count != 0 && m_controller.Player.Data.BulletsLeft > 0)
            {
                // Only the first target controller is used, and it counts as a deputy when its
                // Character is Deputy.
                bool targetIsDeputy = Data.TargetControllers[0].Character == ECharacter.Deputy;
                if (!targetIsDeputy)
                {
                    TargetDesperado();
                }
                else
                {
                    TargetDeputy();
                }


                DesperadoController desperado = null;
                BaseController baseTarget = Data.TargetControllers[0];
                if (!targetIsDeputy)
                {
                    // Any target that is not a deputy is cast to DesperadoController.
                    desperado = (DesperadoController)Data.TargetControllers[0];
                }


                List<string> sounds = new List<string>();
                sounds.Add("SFX_Action_Shoot_Fire");

                if (baseTarget != null)
                {
                    // Belle and Cheyenne get the female hurt sound; every other character gets the
                    // male one.
                    sounds.Add((baseTarget.Character == ECharacter.Belle
                        || baseTarget.Character == ECharacter.Cheyenne) ? "SFX_Action_FemaleHurt" : "SFX_Action_MaleHurt");
                }
                else
                {
                    sounds.Add("SFX_Action_MaleHurt");
                }

                List<int> wagonIndexForEnsureVisibility = new List<int>() { baseTarget.Position.WagonIndex, m_controller.Position.WagonIndex };

                // A powerful shot pushes the target one wagon further along the shot, so that
                // wagon is framed too, clamped to the train. Example: shooter in 1, target in 3,
                // last index 3 gives min(3, 4) = 3. Shooter in 4, target in 0 gives max(0, -1) =
                // 0. When both are in the same wagon, the target's wagon is used.
                if (m_controller.AttributeSystem.HasAttribute(ECharacterAttribute.PowerfullShot) && !m_controller.AttributeSystem.HasAttribute(ECharacterAttribute.Amulet))
                {
                    int maxWagonCameraOffsetIndex = baseTarget.Position.WagonIndex;

                    if (m_controller.Position.WagonIndex < baseTarget.Position.WagonIndex)
                    {
                        maxWagonCameraOffsetIndex = Mathf.Min(Game.Instance.Logic.Train.LastWagonIndex, baseTarget.Position.WagonIndex + 1);
                    }
                    else if (m_controller.Position.WagonIndex > baseTarget.Position.WagonIndex)
                    {
                        maxWagonCameraOffsetIndex = Mathf.Max(0, baseTarget.Position.WagonIndex - 1);
                    }

                    wagonIndexForEnsureVisibility.Add(maxWagonCameraOffsetIndex);
                }

                // From under a wagon, the hit, the wiggle and the sound play at once, with no
                // turning toward each other. The early return skips the bullet removal and the
                // camera logic further down.
                if (m_controller.Position.Floor == EWagonHeightLayer.Under)
                {
                    sequence.Join(baseTarget.GetAnimationAction(EAnimation.Hit));
                    sequence.Join(m_controller.GetAnimationAction(EAnimation.CoverWiggle));
                    sequence.Join(new PlaySoundCharacterAction(sounds));
                    // The zero-length wait delays removing a deputy until the joined animations
                    // have played. The deputy is then taken out of the logic list and its object
                    // is hidden.
                    sequence.Append(new WaitCharacterAction(0f, () =>
                    {
                        if (targetIsDeputy)
                        {
                            Game.Instance.Logic.Deputies.Remove((DeputyController)baseTarget);
                            baseTarget.gameObject.SetActive(false);
                        }
                    }));
                    if (!targetIsDeputy)
                    {
                        sequence.Append(desperado.GetChangeDepthAction(EWagonDepthLayer.Back));
                    }
                    sequence.Execute();

                    CameraUtils.GameplayCamera.ShowWagonsOnScreen(wagonIndexForEnsureVisibility, false);
                    return;
                }

                // The wait gives the camera time to move before the characters turn.
                sequence.Append(new WaitCharacterAction(EActionVariable.CameraWaitTime));

                if (!targetIsDeputy)
                {
                    // Shooter and target turn to face each other: the shooter faces right when the
                    // target has a higher wagon index. In the same wagon, the shooter turns left
                    // and the target turns right.
                    sequence.Append(desperado.GetRotationCharacterAction(m_controller.Position.WagonIndex < baseTarget.Position.WagonIndex ? ECharacterTransformationType.RotateLeft : ECharacterTransformationType.RotateRight));
                }
                sequence.Join(m_controller.GetRotationCharacterAction(m_controller.Position.WagonIndex < baseTarget.Position.WagonIndex ? ECharacterTransformationType.RotateRight : ECharacterTransformationType.RotateLeft))
                        .Append(new WaitCharacterAction(AnimationTimeBank.Instance.PauseAfterCharacterFaceEachOtherBeforeShoot));

                if (m_controller.AttributeSystem.HasAttribute(ECharacterAttribute.PowerfullShot) && !m_controller.AttributeSystem.HasAttribute(ECharacterAttribute.Amulet)
                    && !targetIsDeputy)
                {
                    involvedCharacters.Add(desperado);
                    // shootDirection is +1 when the target has a higher wagon index, -1 when it is
                    // lower, and 0 in the same wagon. Example: shooter in 1 and target in 2 give a
                    // targetWagon of 3.
                    int shootDirection = 0;

                    if (m_controller.Position.WagonIndex < desperado.Position.WagonIndex)
                    {
                        shootDirection = 1;
                    }
                    else if (m_controller.Position.WagonIndex > desperado.Position.WagonIndex)
                    {
                        shootDirection = -1;
                    }

                    int targetWagon = desperado.Position.WagonIndex + shootDirection;

                    sequence.Append(m_controller.GetAnimationAction(EAnimation.ShootStart));
                    sequence.Append(new WaitCharacterAction(AnimationTimeBank.Instance.ShootPauseBetweenDjangoPowerStartShootAndShoot));

                    // The target's CharacterGetShotAction runs as the callback of the Shoot
                    // animation.
                    sequence.Append(m_controller.GetAnimationAction(EAnimation.Shoot, false, () =>
                        new CharacterGetShotAction(desperado.Player, m_controller.Player.Data.Character).Execute()));

                    sequence.Join(new PlaySoundCharacterAction(sounds));
                    // wagonIndexForEnsureVisibility is passed by ref, so KnockBack can change the
                    // wagon list that the camera call below uses.
                    sequence.Join(DesperadoController.KnockBack(desperado, desperado.Position.WagonIndex, targetWagon, desperado.Position.Floor, ref wagonIndexForEnsureVisibility, EAnimation.Hit, true, 0, null, m_controller));
                    sequence.Append(new WaitCharacterAction(AnimationTimeBank.Instance.ShootPauseBetweenDjangoPowerShootAndShootEnd));
                    sequence.Append(m_controller.GetAnimationAction(EAnimation.ShootEnd));
                    sequence.Join(m_controller.GetChangeDepthAction(EWagonDepthLayer.Back, null));

                    if (m_controller.Position.IsOnTop)
                    {
                        sequence.Join(m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateRight));
                    }
                }
                else
                {
                    // The nested hitSequence is appended as a single step, so the shot, its sound
                    // and the target's hit play together between the lying animations.
                    CharacterActionSequence hitSequence = new CharacterActionSequence();

                    // For a ShootUpDown shot inside the same wagon, a cross-floor variant is
                    // chosen by whether the shooter is on the roof; otherwise the plain Shoot
                    // animation plays. The two later animation choices follow the same rule.
                    EAnimation animation = m_controller.AttributeSystem.HasAttribute(ECharacterAttribute.ShootUpDown) && m_controller.Position.WagonIndex == baseTarget.Position.WagonIndex
                        ? (m_controller.Position.IsOnTop ? EAnimation.StandingToStandingOnTopSameWagon : EAnimation.StandingOnTopToStandingSameWagon)
                        : EAnimation.Shoot;

                    hitSequence.Append(m_controller.GetAnimationAction(animation, false, () =>
                                       {
                                           // A deputy receives a broadcast
                                           // CharacterShootsOtherCharacter message instead of a
                                           // CharacterGetShotAction.
                                           if (!targetIsDeputy)
                                               new CharacterGetShotAction(desperado.Player, m_controller.Player.Data.Character).Execute();
                                           else
                                               Messenger.Broadcast(EventMessages.CharacterShootsOtherCharacter, baseTarget, m_controller.Player.Data.Character);
                                       }));

                    hitSequence.Join(new PlaySoundCharacterAction(sounds));
                    hitSequence.Join(baseTarget.GetAnimationAction(EAnimation.Hit));

                    animation = m_controller.AttributeSystem.HasAttribute(ECharacterAttribute.ShootUpDown) && m_controller.Position.WagonIndex == baseTarget.Position.WagonIndex
                        ? (m_controller.Position.IsOnTop ? EAnimation.StandingToLayingOnTopSameWagon : EAnimation.StandingOnTopToLayingSameWagon)
                        : EAnimation.StandingToLaying;

                    sequence.Append(m_controller.GetAnimationAction(animation))
                            .Append(new WaitCharacterAction(0f))
                            .Append(hitSequence)
                            .Append(new WaitCharacterAction(0f));

                    animation = m_controller.AttributeSystem.HasAttribute(ECharacterAttribute.ShootUpDown) && m_controller.Position.WagonIndex == baseTarget.Position.WagonIndex
                        ? (m_controller.Position.IsOnTop ? EAnimation.UncoverLayingSameWagonOnTop : EAnimation.UncoverLayingSameWagon)
                        : EAnimation.UncoverToStanding;

                    sequence.Append(m_controller.GetAnimationAction(animation))
                            .Append(m_controller.GetChangeDepthAction(EWagonDepthLayer.Back));

                    // A desperado target goes back to the Back layer with the shooter. A deputy
                    // does not, because the wait step below removes it.
                    if (!targetIsDeputy)
                    {
                        sequence.Join(baseTarget.GetChangeDepthAction(EWagonDepthLayer.Back));
                    }

                    // Characters on the roof are turned back to face right at the end of the shot.
                    if (!targetIsDeputy && baseTarget.Position.IsOnTop)
                    {
                        sequence.Join(baseTarget.GetRotationCharacterAction(ECharacterTransformationType.RotateRight));
                    }

                    if (m_controller.Position.IsOnTop)
                    {
                        sequence.Join(m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateRight));
                    }

                    sequence.Append(new WaitCharacterAction(0f, () =>
                    {
                        if (targetIsDeputy)
                        {
                            Game.Instance.Logic.Deputies.Remove((DeputyController)baseTarget);
                            baseTarget.gameObject.SetActive(false);
                        }
                    }));
                }

                // The bullet is removed while the sequence is being built, before any of it plays.
                m_controller.Player.RemoveBullet();

                // For a ShootUpDown shot inside the same wagon, the roof view is turned off and
                // one extra wagon is requested; otherwise the roof view follows the shooter. When
                // the call returns true, CameraWaitTime is set to zero.
                if (CameraUtils.GameplayCamera.ShowWagonsOnScreen(wagonIndexForEnsureVisibility, m_controller.Position.WagonIndex == baseTarget.Position.WagonIndex
                    && m_controller.AttributeSystem.HasAttribute(ECharacterAttribute.ShootUpDown) ? false : m_controller.Position.IsOnTop,
                    m_controller.Position.WagonIndex == baseTarget.Position.WagonIndex
                    && m_controller.AttributeSystem.HasAttribute(ECharacterAttribute.ShootUpDown) ? 1 : 0))
                {
                    GameAction.CameraWaitTime = 0.0f; //We don't need cameraWaitTime because shoot_hand_gun uses show_wagon waiting period
                }

                sequence.Execute();
            }
            else
            {
                // On a miss, only the shooter's wagon is framed.
                NoTarget(sequence);
                List<int> wagonIndex = new List<int>() { m_controller.Position.WagonIndex };
                CameraUtils.GameplayCamera.ShowWagonsOnScreen(wagonIndex, m_controller.Position.IsOnTop);
                sequence.Execute();
            }
        }

        public override string GetActionLogInfo()
        {
            // Targets are listed from Data.TargetCharacters, which in this class only
            // TargetDesperado fills, so a deputy shot logs as having no target.
            string info = Data.Owner.ToString() + " execute action " + Data.ActionType.ToString();
            if (Data.TargetCharacters.Count == 0)
                info += " with no target";
            else
            {
                info += " on target ";
                foreach (var targetCharacter in Data.TargetCharacters)
                {
                    info += targetCharacter.ToString() + " ";
                }
            }

            return info;
        }

        /// <summary>
        /// The shot bandit is kept by his character, as the action log and a replay read it.
        /// </summary>
        private void TargetDesperado()
        {
            // The whole list is replaced with a single entry, so only one character is recorded
            // even if several controllers were chosen.
            Data.TargetCharacters = new List<ECharacter>() { Data.TargetControllers[0].Character };
        }

        private void TargetDeputy()
        {
        }

        private void NoTarget(CharacterActionSequence currentSequence)
        {
            // A shooter under a wagon wiggles with the confused effect between two short waits and
            // returns before the standing animations below.
            if (m_controller.Position.Floor == EWagonHeightLayer.Under)
            {
                currentSequence.Append(new WaitCharacterAction(0.3f));
                currentSequence.Append(m_controller.GetAnimationAction(EAnimation.CoverWiggle));
                currentSequence.Join(m_controller.GetShowConfusedFXAction());
                currentSequence.Append(new WaitCharacterAction(0.3f));
                return;
            }

            currentSequence.Append(m_controller.GetAnimationAction(EAnimation.ShootStart));
            currentSequence.Append(new WaitCharacterAction(AnimationTimeBank.Instance.ShootPauseAfterShootStartFail));

            currentSequence.Append(m_controller.GetShowConfusedFXAction());

            // The shooter turns to the opposite side and then back to where it faced before.
            // Example: facing Left, it turns right, then left again.
            if (m_controller.Position.Rotation == ESide.Left)
            {
                currentSequence.Join(m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateRight));
                currentSequence.Append(m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateLeft));
            }
            else
            {
                currentSequence.Join(m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateLeft));
                currentSequence.Append(m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateRight));
            }

            currentSequence.Append(m_controller.GetAnimationAction(EAnimation.ShootEnd));
            currentSequence.Append(m_controller.GetAlertAction());
            currentSequence.Join(new PlaySoundCharacterAction("SFX_Action_PunchMiss"));
            // The failed shot ends with an alert and the miss sound, and the shooter returns to
            // the Back layer.
            currentSequence.Append(m_controller.GetChangeDepthAction(EWagonDepthLayer.Back));
        }
    }
}
