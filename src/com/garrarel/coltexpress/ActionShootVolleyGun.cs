/*
 * Runs a volley-gun shot that can hit several characters in one action. The static
 * GetPossibleTargets picks legal targets from positions and attributes; SetUpAction brings them
 * forward and hands the choice to the player's agent, and DiscardNonSelectedCharacters pushes the
 * unchosen ones back before setup completes. ExecuteAction then builds one
 * CharacterActionSequence: facing, one shot per entry in Data.TargetCharacters with bullet loss
 * and a hit or knockback, the gun dropped after the last shot, and a return to the back layer.
 * When the sequence ends, EndActionExecute handles burning characters and ActionCompleted hides
 * the gun and raises completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelmeZa;
using UnityEngine;

namespace com.garrarel.coltexpress
{
    public class ActionShootVolleyGun : GameAction
    {
        /// <summary>
        /// Orders characters by absolute wagon distance from the shooter, nearest first; equal
        /// distances compare as 0, so their relative order after List.Sort is not fixed.
        /// </summary>
        private static int SortList(CharacterPosition shooterPos, BaseController x, BaseController y)
        {
            int currentDist = Mathf.Abs(x.Position.WagonIndex - shooterPos.WagonIndex);
            int nDist = Mathf.Abs(y.Position.WagonIndex - shooterPos.WagonIndex);
            if (currentDist > nDist)
            {
                return 1;
            }
            if (currentDist < nDist)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Builds the legal target list for a shooter from any candidate set. A shooter under a
        /// wagon only reaches characters inside that same wagon. Otherwise it takes the nearest
        /// same-floor characters in each direction, adds same-wagon characters on other floors with
        /// ShootUpDown, and may then drop ChooseAnotherTarget characters for non-human shooters.
        /// </summary>
        public static List<BaseController> GetPossibleTargets(List<BaseController> aTargets, DesperadoController aShooter, bool aForceCanTargetBelle = false)
        {
            List<BaseController> targetList = new List<BaseController>(aTargets.Count);
            CharacterPosition shooterPos = aShooter.Position;
            if (aShooter.Position.Floor == EWagonHeightLayer.Under)
            {
                return aTargets.FindAll(t => t.Position != null && t.Position.WagonIndex == aShooter.Position.WagonIndex && t.Position.Floor == EWagonHeightLayer.Inside);
            }
            // Characters under a wagon, characters with no position and the shooter itself can
            // never be hit from here.
            targetList = aTargets.FindAll(x => x.Position != null && x.Position.Floor != EWagonHeightLayer.Under && x != aShooter);
            // Characters at higher wagon indices than the shooter; those in the shooter's own
            // wagon fall in neither this list nor the next.
            List<BaseController> sPotentialTargets = targetList.FindAll(x => x.Position.WagonIndex - shooterPos.WagonIndex > 0);
            sPotentialTargets.Sort((x, y) => SortList(shooterPos, x, y));
            List<BaseController> ePotentialTargets = targetList.FindAll(x => x.Position.WagonIndex - shooterPos.WagonIndex < 0);
            ePotentialTargets.Sort((x, y) => SortList(shooterPos, x, y));
            // The filtered list is reused as the result, so it is cleared before the nearest
            // targets of each direction are added.
            targetList.Clear();
            targetList.AddRange(GetFirstTargets(sPotentialTargets, aShooter));
            targetList.AddRange(GetFirstTargets(ePotentialTargets, aShooter));
            // Here aTargets is used unfiltered, so characters under the shooter's wagon are
            // included too; they cannot duplicate earlier entries, which always lie in other
            // wagons.
            if (aShooter.Player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.ShootUpDown))
            {
                List<BaseController> diffFloorTargets = aTargets.FindAll(x => x.Position != null && x.Position.Floor != aShooter.Position.Floor && x != aShooter);
                List<BaseController> sameWagonTargets = diffFloorTargets.FindAll(x => x.Position.WagonIndex == shooterPos.WagonIndex);
                targetList.AddRange(sameWagonTargets);
            }
            // Applies only when the force flag is false, the shooter is not human, there is a real
            // choice (more than one target) and the shooter lacks NightTime.
            if (!aForceCanTargetBelle && aShooter.Player.IntelligenceLevel != EPlayerIntelligenceLevel.Human && targetList.Count > 1 && !aShooter.AttributeSystem.HasAttribute(ECharacterAttribute.NightTime))
            {
                // Example: targets A (with ChooseAnotherTarget) and B give just B; if every target
                // has the attribute, the list is kept as is so it never becomes empty here.
                if (!targetList.All(pt => pt.AttributeSystem.HasAttribute(ECharacterAttribute.ChooseAnotherTarget)))
                {
                    targetList = targetList.Where(pt => !pt.AttributeSystem.HasAttribute(ECharacterAttribute.ChooseAnotherTarget)).ToList();
                }
            }
            return targetList;
        }

        /// <summary>
        /// Expects aTargets sorted by distance ascending and returns every same-floor character at
        /// the smallest distance found, so ties at that distance are all included.
        /// </summary>
        private static List<BaseController> GetFirstTargets(List<BaseController> aTargets, DesperadoController aShooter)
        {
            List<BaseController> possibleTarget = new List<BaseController>();
            int closestDist = int.MaxValue;
            foreach (BaseController character in aTargets)
            {
                int dist = Mathf.Abs(character.Position.WagonIndex - aShooter.Position.WagonIndex);
                // Stops once past the nearest hit distance, or beyond the adjacent wagon when the
                // shooter is not on a roof. Example: shooter inside wagon 2, characters inside
                // wagon 3, on the roof of 3 and inside 4 (distances 1, 1, 2): wagon 3 inside is
                // taken, the roof one is skipped by the floor test, wagon 4 breaks the loop.
                if (dist > closestDist || (!aShooter.Position.IsOnTop && dist > 1))
                {
                    break;
                }
                // Characters on another floor do not update closestDist, so they neither block nor
                // limit farther targets.
                if (dist > 0 && character.Position.Floor == aShooter.Position.Floor)
                {
                    closestDist = dist;
                    possibleTarget.Add(character);
                }
            }
            return possibleTarget;
        }

        /// <summary>
        /// Gathers every desperado and deputy in the game as candidates and runs the static filter
        /// with this action's controller as shooter.
        /// </summary>
        public List<BaseController> GetPossibleTargets(bool aForceCanGetBelle = false)
        {
            List<BaseController> targetList = new List<BaseController>();
            Game instance = MonoSingleton<Game>.Instance;
            foreach (KeyValuePair<ECharacter, DesperadoController> p in instance.Logic.Desperados)
            {
                targetList.Add(p.Value);
            }
            foreach (DeputyController deputy in instance.Logic.Deputies)
            {
                targetList.Add(deputy);
            }
            return GetPossibleTargets(targetList, m_controller, aForceCanGetBelle); 
        }

        protected override void SetUpAction()
        {
            List<BaseController> targets = GetPossibleTargets();
            if (m_player.IntelligenceLevel == EPlayerIntelligenceLevel.Human)
            {
                // The camera frames every target's wagon plus the shooter's own.
                List<int> sameFloorWagonToShow = targets.Select(d => d.Position.WagonIndex).ToList();
                sameFloorWagonToShow.Add(m_controller.Position.WagonIndex);
                bool targetUpperWagons = targets.Exists(t => t.Position.IsOnTop != m_controller.Position.IsOnTop);
                // If any target is on a different level from the shooter, the view is not
                // restricted to the roof and uses offset 2 so both levels fit.
                CameraUtils.GameplayCamera.ShowWagonsOnScreen(sameFloorWagonToShow, targetUpperWagons ? false : m_controller.Position.IsOnTop, targetUpperWagons ? 2 : 0);
                // The agent only gets the choice after targets and shooter have finished moving to
                // the front layer.
                CharacterActionBundle characterActionBundle = new CharacterActionBundle(delegate
                {
                    m_player.Agent.SetupAction(this, WaitAndRaiseSetupCompleted);
                });
                for (int i = 0; i < targets.Count; i++)
                {
                    characterActionBundle.Add(targets[i].GetChangeDepthAction(EWagonDepthLayer.Front));
                }
                characterActionBundle.Add(m_controller.GetChangeDepthAction(EWagonDepthLayer.Front));
                characterActionBundle.Execute();
            }
            else
            {
                m_player.Agent.SetupAction(this, WaitAndRaiseSetupCompleted);
            }
        }

        /// <summary>
        /// Recomputes the same target list and moves to the back layer each one not chosen in
        /// Data.TargetCharacters; setup completes when those moves finish.
        /// </summary>
        public void DiscardNonSelectedCharacters()
        {
            List<BaseController> targets = GetPossibleTargets();
            CharacterActionBundle characterActionBundle = new CharacterActionBundle(RaiseSetupComplete);
            for (int i = 0; i < targets.Count; i++)
            {
                if (!Data.TargetCharacters.Contains(targets[i].Character))
                {
                    characterActionBundle.Add(targets[i].GetChangeDepthAction(EWagonDepthLayer.Back));
                }
            }
            characterActionBundle.Execute();
        }

        /// <summary>
        /// Runs as the execution sequence's completion callback for both the miss and the hit
        /// paths.
        /// </summary>
        private void EndActionExecute(List<BaseController> aInvoledCharacters)
        {
            HitCharactersOnFire(aInvoledCharacters, ActionCompleted);
        }

        public override void ExecuteAction()
        {
            List<BaseController> involvedCharacters = new List<BaseController> { m_controller };
            // Default camera pause; set to 0 further down when ShowWagonsOnScreen returns true.
            GameAction.CameraWaitTime = 1f;
            List<ECharacter> shootedCharacters = Data.TargetCharacters;

            // The achievement needs three different characters among the targets; a repeated
            // target does not count twice.
            if (shootedCharacters.Distinct().Count() == 3)
                MonoSingleton<AchievementManager>.Instance.Complete(EAchievement.Prototype_Tester, true);

            m_controller.ShowShootVolleyGun();
            CharacterActionSequence sequence = new CharacterActionSequence(() => EndActionExecute(involvedCharacters));
            if (m_player.IntelligenceLevel == EPlayerIntelligenceLevel.Human)
            {
                sequence.Append(m_controller.GetChangeDepthAction(EWagonDepthLayer.Front));
                foreach (ECharacter target in shootedCharacters)
                {
                    // Targets are looked up in the desperado table, so each entry here must be a
                    // desperado character.
                    sequence.Join(MonoSingleton<Game>.Instance.Logic.Desperados[target].GetChangeDepthAction(EWagonDepthLayer.Front));
                }
            }
            // With no target the shooter plays a failed shot: shoot start, a pause, turning one
            // way then back, shoot end and an alert, then returns to the back layer; the sequence
            // callback still ends the action.
            if (shootedCharacters.Count == 0)
            {
                List<int> wagonToShow = new List<int>() { m_controller.Position.WagonIndex };
                CameraUtils.GameplayCamera.ShowWagonsOnScreen(wagonToShow, m_controller.Position.IsOnTop, 0);
                sequence.Append(m_controller.GetAnimationAction(EAnimation.ShootStart, false));
                sequence.Append(new WaitCharacterAction(MonoSingleton<AnimationTimeBank>.Instance.ShootPauseAfterShootStartFail, null, true));
                if (m_controller.Position.Rotation == ESide.Left)
                {
                    sequence.Append(m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateRight));
                    sequence.Append(m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateLeft));
                }
                else
                {
                    sequence.Append(m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateLeft));
                    sequence.Append(m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateRight));
                }
                sequence.Append(m_controller.GetAnimationAction(EAnimation.ShootEnd, false));
                sequence.Append(m_controller.GetAlertAction());
                sequence.Join(new PlaySoundCharacterAction("SFX_Action_PunchMiss"));
                sequence.Append(m_controller.GetChangeDepthAction(EWagonDepthLayer.Back));
                sequence.Execute();
                return;
            }
            // For each target the wagons of all positioned targets plus the shooter are collected,
            // and the target is recorded as involved; a repeated target is added to
            // involvedCharacters more than once.
            List<int> wagonIndices = null;
            bool upperWagon = m_controller.Position.IsOnTop;
            int offset = 0;
            for (int j = 0; j < Data.TargetCharacters.Count; j++)
            {
                ECharacter currentTarget = shootedCharacters[j];
                DesperadoController targetController = MonoSingleton<Game>.Instance.Logic.Desperados[currentTarget];
                wagonIndices = shootedCharacters.Where(d => MonoSingleton<Game>.Instance.Logic.Desperados[d].Position != null).Select(d => MonoSingleton<Game>.Instance.Logic.Desperados[d].Position.WagonIndex).ToList();
                wagonIndices.Add(m_controller.Position.WagonIndex);
                // A same-wagon target shot with ShootUpDown makes the camera drop the roof
                // restriction and use offset 1 so both levels are visible.
                if (m_controller.Position.WagonIndex == targetController.Position.WagonIndex && m_controller.AttributeSystem.HasAttribute(ECharacterAttribute.ShootUpDown))
                {
                    upperWagon = false;
                    offset = 1;
                }
                involvedCharacters.Add(targetController);
            }
            // The wait is given the CameraWaitTime variable key rather than a number; the variable
            // is set to 0 below, before the sequence runs, when the camera call returns true.
            sequence.Append(new WaitCharacterAction(EActionVariable.CameraWaitTime, null, false));

            // Must run before the camera call: knockbacks add their destination wagons to
            // wagonIndices through the ref parameter, so the camera frames them.
            sequence = AddShootAnim(sequence, ref wagonIndices);

            sequence = AddLayerBackActions(sequence);

            if (CameraUtils.GameplayCamera.ShowWagonsOnScreen(wagonIndices, upperWagon, offset))
            {
                GameAction.CameraWaitTime = 0f;
            }
            sequence.Execute();
        }

        public override string GetActionLogInfo()
        {
            // Produces for example "X execute action Y on target A B ", with a trailing space
            // after each target.
            string info = Data.Owner.ToString() + " execute action " + Data.ActionType.ToString();
            if (Data.TargetCharacters.Count == 0)
            {
                info += " with no target";
            }
            else
            {
                info += " on target ";
                foreach (ECharacter target in Data.TargetCharacters)
                {
                    info = info + target.ToString() + " ";
                }
            }
            return info;
        }

        /// <summary>
        /// Appends the shooting steps: the shooter and the first target face each other, the start
        /// animation plays, each listed target is shot in order, and the end animation is chosen
        /// for the last target.
        /// </summary>
        private CharacterActionSequence AddShootAnim(CharacterActionSequence aSequence, ref List<int> aWagonToShow)
        {
            DesperadoController target = MonoSingleton<Game>.Instance.Logic.Desperados[Data.TargetCharacters[0]];
            // When the shooter's wagon index is lower, the target turns left and the shooter
            // right, so they face each other; in the same wagon the target turns right and the
            // shooter left.
            aSequence.Append(target.GetRotationCharacterAction((m_controller.Position.WagonIndex < target.Position.WagonIndex) ? ECharacterTransformationType.RotateLeft : ECharacterTransformationType.RotateRight));
            aSequence.Join(m_controller.GetRotationCharacterAction((m_controller.Position.WagonIndex < target.Position.WagonIndex) ? ECharacterTransformationType.RotateRight : ECharacterTransformationType.RotateLeft));
            aSequence.Append(new WaitCharacterAction(MonoSingleton<AnimationTimeBank>.Instance.PauseAfterCharacterFaceEachOtherBeforeShoot, null, true));
            aSequence.Append(m_controller.GetAnimationAction(GetShootAnim(MonoSingleton<Game>.Instance.Logic.Desperados[Data.TargetCharacters[0]], 0), false));

            for (int i = 0; i < Data.TargetCharacters.Count; i++)
            {
                target = MonoSingleton<Game>.Instance.Logic.Desperados[Data.TargetCharacters[i]];
                // Copied because target is reassigned on each pass and the callback runs later;
                // without the copy every shot would hit the last target.
                DesperadoController seqTarget = target;

                // The callback spends one bullet and applies the shot to that target when the
                // shoot animation fires it.
                aSequence.Append(m_controller.GetAnimationAction(GetShootAnim(target, 1), true, () =>
                {
                    m_controller.Player.RemoveBullet(1);
                    new CharacterGetShotAction(seqTarget.Player, m_controller.Player.Data.Character).Execute();
                }));
                // The gun is dropped only after the final shot, toward the last target.
                if (i == (Data.TargetCharacters.Count - 1))
                {
                    aSequence.Append(new WaitCharacterAction(0f, () => LoseVolleyGun(target), true));
                }
                aSequence.Join(new PlaySoundCharacterAction("SFX_Action_Shoot_Fire"));
                // Knockback needs PowerfullShot, no Amulet on the shooter, and no later occurrence
                // of this target in the list. Example: targets [A, B, A] knock A back only at
                // index 2, so A is pushed once after both hits.
                if (m_controller.AttributeSystem.HasAttribute(ECharacterAttribute.PowerfullShot) && !m_controller.AttributeSystem.HasAttribute(ECharacterAttribute.Amulet) && !Data.TargetCharacters.GetRange(i + 1, Data.TargetCharacters.Count - (i + 1)).Contains(Data.TargetCharacters[i]))
                {
                    // Pushes the target one wagon away from the shooter: +1 when it is at a higher
                    // index, -1 when lower, 0 in the same wagon.
                    int offset = 0;
                    if (m_controller.Position.WagonIndex < target.Position.WagonIndex)
                    {
                        offset = 1;
                    }
                    else if (m_controller.Position.WagonIndex > target.Position.WagonIndex)
                    {
                        offset = -1;
                    }
                    aSequence.Join(DesperadoController.KnockBack(target, target.Position.WagonIndex, target.Position.WagonIndex + offset, m_controller.Position.Floor, ref aWagonToShow, EAnimation.Hit, aKnockbacker: m_controller));
                    aSequence.Append(new WaitCharacterAction(1.2f, null, true));
                }
                else
                {
                    aSequence.Join(target.GetAnimationAction(EAnimation.Hit, true));
                    // Without knockback the target plays its hit animation and the sequence pauses
                    // 3 seconds instead of 1.2.
                    aSequence.Append(new WaitCharacterAction(3f, null, true));
                }
            }
            aSequence.Append(m_controller.GetAnimationAction(GetShootAnim(target, 2), false));
            return aSequence;
        }

        /// <summary>
        /// Picks the start, loop or end shooting animation by step (0, 1, 2; any other value gives
        /// the loop). With ShootUpDown and a same-wagon target, the down variants are used from a
        /// roof and the up variants from inside.
        /// </summary>
        private EAnimation GetShootAnim(DesperadoController aTarget, int step)
        {
            EAnimation shootStart = EAnimation.ShootStart;
            EAnimation shoot = EAnimation.Shoot;
            EAnimation shootEnd = EAnimation.ShootEnd;
            if (m_controller.AttributeSystem.HasAttribute(ECharacterAttribute.ShootUpDown) && m_controller.Position.WagonIndex == aTarget.Position.WagonIndex)
            {
                if (m_controller.Position.IsOnTop)
                {
                    shootStart = EAnimation.ShootDownStart;
                    shoot = EAnimation.ShootDown;
                    shootEnd = EAnimation.ShootDownEnd;
                }
                else
                {
                    shootStart = EAnimation.ShootUpStart;
                    shoot = EAnimation.ShootUp;
                    shootEnd = EAnimation.ShootUpEnd;
                }
            }
            switch (step)
            {
                case 0:
                    return shootStart;
                case 1:
                    return shoot;
                case 2:
                    return shootEnd;
                default:
                    return shoot;
            }
        }

        /// <summary>
        /// Drops the volley gun into the train: one wagon from the shooter toward the target, or
        /// the shooter's own wagon when they share it. Example: shooter in wagon 2, target in wagon
        /// 4 gives wagon 3.
        /// </summary>
        protected void LoseVolleyGun(DesperadoController aTarget)
        {
            LootData volleyGunLoot = m_controller.Player.GetVolleyGunLootData();
            Loot volleyGunObj = m_controller.GetLootObject(volleyGunLoot);
            bool isOnTargetWagon = m_controller.Position.WagonIndex == aTarget.Position.WagonIndex;
            bool isWagonAfter = m_controller.Position.WagonIndex - aTarget.Position.WagonIndex < 0;
            int wagonIndex = isWagonAfter ? m_controller.Position.WagonIndex + 1 : m_controller.Position.WagonIndex - 1;
            if (isOnTargetWagon)
            {
                wagonIndex = m_controller.Position.WagonIndex;
            }
            // With no loot object nothing is placed and the player keeps the gun loot.
            if (volleyGunObj == null)
            {
                return;
            }
            if (isOnTargetWagon)
            {
                // In the same wagon the gun changes level: from inside it goes under, from any
                // other level it goes inside.
                volleyGunObj.LootData.Location = ((m_controller.Position.Floor == EWagonHeightLayer.Inside) ? EWagonHeightLayer.Under : EWagonHeightLayer.Inside);
            }
            else
            {
                volleyGunObj.LootData.Location = m_controller.Position.Floor;
            }
            // Placed half a unit above the shooter and shown; the player's volley-gun loot is
            // removed only after that.
            MonoSingleton<Game>.Instance.Logic.Train.Wagons[wagonIndex].AddLoot(volleyGunObj, m_controller.transform.position + Vector3.up * 0.5f, false);
            volleyGunObj.gameObject.SetActive(true);
            m_controller.Player.RemoveVolleyGunLoot();
        }

        /// <summary>
        /// Hides the gun model before reporting completion.
        /// </summary>
        protected void ActionCompleted()
        {
            m_controller.HideShootVolleyGun();
            RaiseExecuteComplete();
        }

        /// <summary>
        /// Moves the shooter and every distinct target back to the back layer together, and turns
        /// any of them on a roof to face right.
        /// </summary>
        protected CharacterActionSequence AddLayerBackActions(CharacterActionSequence aCharacterActionSequence)
        {
            aCharacterActionSequence.Append(m_controller.GetChangeDepthAction(EWagonDepthLayer.Back));
            if (m_controller.Position.IsOnTop)
            {
                aCharacterActionSequence.Join(m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateRight));
            }
            // Distinct so a target named more than once gets a single move.
            foreach (ECharacter target in Data.TargetCharacters.Distinct())
            {
                // The controller is cast to DesperadoController, so every listed target must be a
                // desperado.
                DesperadoController desperado = (DesperadoController)MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(target, false).Controller;
                aCharacterActionSequence.Join(desperado.GetChangeDepthAction(EWagonDepthLayer.Back));
                if (desperado.Position.IsOnTop)
                {
                    aCharacterActionSequence.Join(desperado.GetRotationCharacterAction(ECharacterTransformationType.RotateRight));
                }
            }
            return aCharacterActionSequence;
        }
    }
}
