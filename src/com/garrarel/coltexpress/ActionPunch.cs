/*
 * Resolves a punch between bandits on the train: it works out who can be hit, which wagons a
 * victim can be knocked into, and then plays out the animated exchange, including any loot that
 * changes hands. SetUpAction gets the targets from GetPossiblesTargets, brings them and the
 * puncher forward for human players, and then hands the action to the player's agent.
 * DiscardNonSelectedCharacters sends the targets that were not chosen back again. ExecuteAction
 * then reads the Data filled in during setup (targets, destination position, loot type, amulet
 * flag) and builds a single CharacterActionSequence, whose completion callback runs
 * EndActionExecute. The loot item is looked up before the sequence starts but only moved inside
 * the Punch animation callback, and m_StartingWagon records where a dropped item should land.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;
using BelmeZa.AchievementData;
using BelmeZa.AttributeSystem;
using com.garrarel.coltexpress;
using System.Linq;
using DG.Tweening;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Punch game action. State carried from setup to execution lives in the inherited Data, while
	/// m_controller and m_player identify the acting bandit.
	/// </summary>
	public class ActionPunch : GameAction
	{
		/// <summary>
		/// When set, ExecuteAction skips all target handling and plays the locomotive punch, whose
		/// Punch callback calls Train.ReattachWagon. The completion callback broadcasts
		/// CharacterPulledBrakes while the flag is set and then clears it.
		/// </summary>
		public bool m_PunchLocomotive;
        /// <summary>
        /// Set in ExecuteAction from the owner's wagon before any knockback is queued. A dropped
        /// loot item therefore lands in the wagon where the fight started, even though positions
        /// change before the drop runs.
        /// </summary>
        public Wagon m_StartingWagon;

        #region Characters
		/// <summary>
		/// Returns the controllers of every other character on the same floor of the same wagon as
		/// executionner, using the positions dictionary rather than live controllers. It returns an
		/// empty list if executionner is missing (which is logged), its wagon index is off the
		/// train, or it is Under. Entries with a null position are skipped. Example: executionner
		/// in wagon 2 on floor X, A in wagon 2 on floor X, and B in wagon 2 on floor Y gives only
		/// A.
		/// </summary>
		public static List<BaseController> GetPossiblesTargets(Dictionary<ECharacter, CharacterPosition> positions, ECharacter executionner)
		{
			var lRetVal = new List<BaseController>();

			CharacterPosition lController = null;
			if (!positions.ContainsKey(executionner)) {
				Debug.LogError("There is no " + executionner.ToString() + " key in the dictionary");
			} else {
				lController = positions [executionner];
			}
            
			// if the controller is not on the train, it can't punch any character or loot
			if (lController == null || !Game.Instance.Logic.Train.WagonIndexIsOnTrain(lController.WagonIndex))
			{
				return lRetVal;
			}

			// for all characters of the game than can be punched (pending on PlayerManager so can alos be replaced by an IA)
			foreach (var lTargetCharectersInfo in positions)
			{
				ECharacter lTargetCharacter = lTargetCharectersInfo.Key;
				CharacterPosition lTargetCharacterPosition = lTargetCharectersInfo.Value;
				if (lTargetCharacter == executionner)
				{
					continue;
				}

				if (lTargetCharacterPosition == null)
				{
					continue;
				}
				// characters can only punch to the left or the right as if they were facing each other
				// and other in the same wagon and on the same floor
				if ((lController.Floor != EWagonHeightLayer.Under) &&
					(lController.Floor == lTargetCharacterPosition.Floor) && (lController.WagonIndex == lTargetCharacterPosition.WagonIndex))
				{


					// Targets are returned as live controllers from Desperados, even though
					// matching was done on the snapshot positions.
					lRetVal.Add(Game.Instance.Logic.Desperados[lTargetCharacter]);
				}
			}

            // Do not select players with the armor, when there are more than one valid target, only if all the targets have the armor
            // bypass if the target is a bot (human has the opportunity to cancel)
            if (Game.Instance.Logic.GetPlayerWithCharacter(executionner).IntelligenceLevel != EPlayerIntelligenceLevel.Human && lRetVal.Count > 1 && !Game.Instance.Logic.GetPlayerWithCharacter(executionner).Controller.AttributeSystem.HasAttribute(ECharacterAttribute.NightTime))
            {
                // For a non-human executionner without NightTime and with at least two candidates,
                // candidates with ChooseAnotherTarget are removed, unless every candidate has it.
                // Example: A (with the attribute) and B leaves only B. If both have it, both are
                // kept. A human executionner always gets the full list.
                if (!lRetVal.All(pt => pt.AttributeSystem.HasAttribute(ECharacterAttribute.ChooseAnotherTarget)))
			    {
				    lRetVal = lRetVal.Where(pt => !pt.AttributeSystem.HasAttribute(ECharacterAttribute.ChooseAnotherTarget)).ToList();
			    }
            }

			return lRetVal;
		}
		#endregion
		#region Loot

		/// <summary>
		/// Reduces the loot entries to their types, each type once. Example: Pouch, Pouch, Gem
		/// gives Pouch, Gem.
		/// </summary>
		public static List<ELootType> GetPossiblesLoot(ECharacter target, List<LootData> loots)
		{
			IEnumerable<ELootType> lLootTypes = loots.Select(x => x.LootType);
			return  lLootTypes.Distinct().ToList();
		}

		/// <summary>
		/// Same as the LootData overload, but the input is already a list of types, so only
		/// duplicates are removed.
		/// </summary>
		public static List<ELootType> GetPossiblesLoot(ECharacter target, List<ELootType> loots)
		{
			return loots.Distinct().ToList();
		}
		#endregion
		#region GameAction
		/// <summary>
		/// Takes a snapshot of each desperado's current Position, keyed by character, and passes it
		/// to the static overload with this action's own character as executionner.
		/// </summary>
		public List<BaseController> GetPossiblesTargets()
        {
            Debug.Log("ActionPunch::GetPossiblesTargets()");
            Debug.Log("Game.Instance.Logic.Desperados.Count = " + Game.Instance.Logic.Desperados.Count);
            var lCharacterPositions = new Dictionary<ECharacter, CharacterPosition>(Game.Instance.Logic.Desperados.Count);
            foreach (var kvp in Game.Instance.Logic.Desperados)
			{
				lCharacterPositions.Add(kvp.Key, kvp.Value.Position);
            }
            return GetPossiblesTargets(lCharacterPositions, m_controller.Character);
		}
        #endregion

        /// <summary>
        /// Builds the landing positions for a knocked-back target: first the wagon at index +1,
        /// then the one at index -1, on the same floor at Back depth. An index outside
        /// 0..LastWagonIndex is kept only if the target has CanBeKickOff. An in-range neighbour is
        /// dropped when its detached state differs from the starting wagon's. Example: from wagon 0
        /// with no CanBeKickOff, only wagon 1 can remain, and only if both wagons share the same
        /// detached state.
        /// </summary>
        public static List<CharacterPosition> GetPossibleWagons(CharacterPosition fromPosition, BaseController target)
        {
            var retVal = new List<CharacterPosition>();
            // fromPosition.WagonIndex must be a valid index into Wagons, because it is read before
            // any range check.
            bool lFromWagonIsdetached = Game.Instance.Logic.Train.Wagons[fromPosition.WagonIndex].IsDetached;
            foreach (var idx in new int[] { fromPosition.WagonIndex + 1, fromPosition.WagonIndex - 1 })
            {
                // In this method, "attached" only means the index lies on the train. The detached
                // flag is checked separately below.
                bool lAttached = (idx >= 0) && (idx <= Game.Instance.Logic.Train.LastWagonIndex);
	            if (!lAttached && !target.AttributeSystem.HasAttribute(ECharacterAttribute.CanBeKickOff))
                {
                    continue;
                }

                if (lAttached && Game.Instance.Logic.Train.Wagons[idx].IsDetached != lFromWagonIsdetached)
                {
                    continue;
                }

                // The landing position keeps the attacker's floor, not the target's, and is always
                // placed at Back depth.
                retVal.Add(new CharacterPosition(idx, fromPosition.Floor, EWagonDepthLayer.Back));
            }
            // Past an unhooked coupling no wagon may be left: the punched bandit stays in his own.
            if (retVal.Count == 0) retVal.Add(new CharacterPosition(fromPosition.WagonIndex, fromPosition.Floor, EWagonDepthLayer.Back));
            return retVal;
        }

        /// <summary>
        /// Uses the acting bandit's current position as the origin.
        /// </summary>
        public List<CharacterPosition> GetPossibleWagons(BaseController target)
        {
            return GetPossibleWagons(m_controller.Position, target);
        }

        /// <summary>
        /// Clears the amulet flag, the targets and the loot type first, so that nothing left over
        /// from an earlier use of Data reaches the agent.
        /// </summary>
        protected override void SetUpAction()
        {
            Data.GiveAmulet = false;
            Data.TargetCharacters.Clear();
            Data.TargetLoot = ELootType.None;

            List<BaseController> lTargets = GetPossiblesTargets();
            // Only human players get the camera framing and the step forward. Bots go straight to
            // their agent.
            if (m_player.IntelligenceLevel == EPlayerIntelligenceLevel.Human)
            {
                // The camera frames the wagons of all targets plus the actor's own wagon, without
                // duplicates. The last argument is 1 when only one wagon remains and 0 otherwise.
                List<int> lWagonIndexList = lTargets.Select(d => d.Position.WagonIndex).ToList();
                lWagonIndexList.Add(m_controller.Position.WagonIndex);
                lWagonIndexList = lWagonIndexList.Distinct().ToList();
                CameraUtils.GameplayCamera.ShowWagonsOnScreen(lWagonIndexList, m_controller.Position.IsOnTop, lWagonIndexList.Count == 1 ? 1 : 0);

                int lCharacterCount = lTargets.Count;

                // The agent setup is given to the bundle as its callback instead of being called
                // here, and the bundle contains the moves to the Front layer.
                CharacterActionBundle lChangeFloorBundle = new CharacterActionBundle(
                    delegate() {
                        m_player.Agent.SetupAction(this, WaitAndRaiseSetupCompleted);
                    }
                );
                for (int i = 0; i < lCharacterCount; i++)
                {
                    var lAction = lTargets[i].GetChangeDepthAction(EWagonDepthLayer.Front);
                    lChangeFloorBundle.Add(lAction);
                }
                var lExecutionnerAction = m_controller.GetChangeDepthAction(EWagonDepthLayer.Front);
                lChangeFloorBundle.Add(lExecutionnerAction);
                lChangeFloorBundle.Execute();
            }
            else
            {
                m_player.Agent.SetupAction(this, WaitAndRaiseSetupCompleted);
            }
        }

        /// <summary>
        /// Undoes the step forward from SetUpAction for every current target that is not in
        /// selectedCharacters, by moving it back to the Back layer. An empty selection sends every
        /// target back.
        /// </summary>
        public void DiscardNonSelectedCharacters(List<BaseController> selectedCharacters)
        {
            // The targets are computed again from the current positions rather than cached from
            // setup.
            List<BaseController> lTargets = GetPossiblesTargets();
            CharacterActionBundle lChangeFloorBundle = new CharacterActionBundle();
            for (int i = 0; i < lTargets.Count; i++)
            {
                if (selectedCharacters.Contains(lTargets[i]))
                {
                    continue;
                }
                var lAction = lTargets[i].GetChangeDepthAction(EWagonDepthLayer.Back);
                lChangeFloorBundle.Add(lAction);
            }
            lChangeFloorBundle.Execute();
        }

        /// <summary>
        /// Final step of every ExecuteAction branch, called from the sequence completion callback.
        /// </summary>
        private void EndActionExecute(List<BaseController> aInvoledCharacters)
        {
            // CharacterGetsPunched is sent only when a target exists. It carries the first target
            // and the puncher, so a missed punch sends nothing.
            if (Data.TargetCharacters.Count > 0)
            {
                Messenger.Broadcast(EventMessages.CharacterGetsPunched, Data.TargetCharacters[0], m_controller.Character);
            }

            // HitCharactersOnFire receives the actor and, on a real hit, the target.
            // RaiseExecuteComplete is passed as its continuation, so the action only finishes
            // after that step.
            HitCharactersOnFire(aInvoledCharacters, RaiseExecuteComplete);
        }

        #region Action
        /// <summary>
        /// Builds the sequence along one of four paths. Under the train: wiggle and a miss sound.
        /// Locomotive: a punch that reattaches the wagons. No target: a whiff. Otherwise: the full
        /// punch with knockback and loot transfer. Every path executes lSequence and returns.
        /// </summary>
        public override void ExecuteAction()
        {
            System.Action TakeLootAction;
            Debug.Log("ActionPunch::ExecuteAction() -> L-226");

            var lInvolvedCharacters = new List<BaseController>() { m_controller };
            

            Train lTrain = Game.Instance.Logic.Train;

			Debug.Log("ActionPunch::ExecuteAction() -> L-233");
            
            // The shared camera wait is reset to 1 on each punch. The full-punch path may set it
            // to 0 later.
            GameAction.CameraWaitTime = 1f;
			// The achievement is awarded only to a human player who passes the amulet on.
			if (Data.GiveAmulet && m_player.IsHuman) {
				AchievementManager.Instance.Complete (EAchievement.Curse_Bringer, true);
			}

			Debug.Log("ActionPunch::ExecuteAction() -> L-239");
			// Completion callback shared by all paths. The brake broadcast and EndActionExecute
			// run before m_PunchLocomotive is cleared.
			CharacterActionSequence lSequence = new CharacterActionSequence(
				delegate() {
					if (m_PunchLocomotive)
					{
						Messenger.Broadcast(EventMessages.CharacterPulledBrakes, m_controller.Character);
					}
                
					EndActionExecute(lInvolvedCharacters);
                    m_PunchLocomotive = false;
                }
            );
			Debug.Log("ActionPunch::ExecuteAction() -> L-249");
            // Bots step forward here, because for humans SetUpAction already moved the actor and
            // the targets to Front. The targets are joined, so they move together with the actor.
            if (m_player.IntelligenceLevel != EPlayerIntelligenceLevel.Human)
            {
				Debug.Log("ActionPunch::ExecuteAction() -> L-253");
                lSequence.Append(m_controller.GetChangeDepthAction(EWagonDepthLayer.Front));

				Debug.Log("ActionPunch::ExecuteAction() -> L-256");
                foreach (var target in Data.TargetCharacters)
                {
                	lSequence.Join(Game.Instance.Logic.Desperados[target].GetChangeDepthAction(EWagonDepthLayer.Front));
                }
				Debug.Log("ActionPunch::ExecuteAction() -> L-262");
            }

			Debug.Log("ActionPunch::ExecuteAction() -> L-266");
            // From Under, the actor only wiggles and plays a miss sound. No target is touched and
            // no loot moves.
            if (m_controller.Position.Floor == EWagonHeightLayer.Under)
            { 
				Debug.Log("ActionPunch::ExecuteAction() -> L-271");
                lSequence.Join(m_controller.GetAnimationAction(EAnimation.CoverWiggle));

				Debug.Log("ActionPunch::ExecuteAction() -> L-274");
				lSequence.Join(new PlaySoundCharacterAction ("SFX_Action_LootMiss"));

				Debug.Log("ActionPunch::ExecuteAction() -> L-277");
                lSequence.Execute();

				Debug.Log("ActionPunch::ExecuteAction() -> L-280");
                return;
            }
			Debug.Log("ActionPunch::ExecuteAction() -> L-286");
            // The locomotive path ignores targets completely. The actor turns right, walks to 0.3
            // units right of the first wagon's SheriffPosition in 1 second, and wagons are
            // reattached from inside the Punch animation callback.
            if (m_PunchLocomotive)
            {
				Debug.Log("ActionPunch::ExecuteAction() -> L-290");
                CameraUtils.GameplayCamera.ShowAllWagonsOnScreen();

				Debug.Log("ActionPunch::ExecuteAction() -> L-293");
                lSequence.Append(
                        new WaitCharacterAction(1f)
                    );

				Debug.Log("ActionPunch::ExecuteAction() -> L-296");
                lSequence.Append(
                        m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateRight)
                    );

				Debug.Log("ActionPunch::ExecuteAction() -> L-299");
                lSequence.Append(
						m_controller.GetTranslationCharacterAction((lTrain.Wagons [0].SheriffPosition.position + (new Vector3(0.3f, 0f,0f))), 1f)
	                    );

				Debug.Log("ActionPunch::ExecuteAction() -> L-302");
                lSequence.Append(
						m_controller.GetAnimationAction(EAnimation.PunchStart)
	                    );

				Debug.Log("ActionPunch::ExecuteAction() -> L-305");
                lSequence.Append(
						m_controller.GetAnimationAction(EAnimation.Punch, false, () => lTrain.ReattachWagon())
	                    );

				Debug.Log("ActionPunch::ExecuteAction() -> L-308");
                lSequence.Append(
                        new WaitCharacterAction(1f, null, true)
                    );

				Debug.Log("ActionPunch::ExecuteAction() -> L-311");
                lSequence.Append(
						m_controller.GetAnimationAction(EAnimation.PunchEnd)
	                    );

				Debug.Log("ActionPunch::ExecuteAction() -> L-314");
				lSequence.Append(
						new WaitCharacterAction(2f, null, true)
					);
				
				Debug.Log("ActionPunch::ExecuteAction() -> L-317");
                lSequence.Append(m_controller.GetChangeDepthAction(EWagonDepthLayer.Back));

				Debug.Log("ActionPunch::ExecuteAction() -> L-320");
                lSequence.Execute();

				Debug.Log("ActionPunch::ExecuteAction() -> L-323");
                return;
            }

			var lWagonIndexes = new List<int>();
			Debug.Log("ActionPunch::ExecuteAction() -> L-332");
			// An empty target list or a first target of ECharacter.None both count as a miss.
			if (Data.TargetCharacters.Count == 0 || Data.TargetCharacters[0] == ECharacter.None)
            {

				Debug.Log("ActionPunch::ExecuteAction() -> L-336");
				lWagonIndexes.Add(m_controller.Position.WagonIndex);

				Debug.Log("ActionPunch::ExecuteAction() -> L-339");
				CameraUtils.GameplayCamera.ShowWagonsOnScreen(lWagonIndexes, m_controller.Position.IsOnTop, 1);

				Debug.Log("ActionPunch::ExecuteAction() -> L-342");
				// Miss timeline: PunchStart, a pause, Punch with a miss sound, PunchFailTimeWait
				// split into two halves with the confused effect joined to the first half, then
				// PunchEnd together with the step back. Example: a PunchFailTimeWait of 2 gives
				// two 1-second waits.
				lSequence.Append(
						m_controller.GetAnimationAction(EAnimation.PunchStart)
				   )
                   .Append(
                       new WaitCharacterAction(AnimationTimeBank.Instance.PunchPauseBetweenPunchStartAndPunch, null, true))
				   .Append(
						m_controller.GetAnimationAction(EAnimation.Punch)
				    )
					.Join(
						new PlaySoundCharacterAction ("SFX_Action_PunchMiss")
				   	)
                   .Append(
                       new WaitCharacterAction(AnimationTimeBank.Instance.PunchFailTimeWait /2f, null, true)
                    )
					.Join(
						m_controller.GetShowConfusedFXAction(null)
					)
                   .Append(
                       new WaitCharacterAction(AnimationTimeBank.Instance.PunchFailTimeWait /2f, null, true)
                    )
                   .Append(
						m_controller.GetAnimationAction(EAnimation.PunchEnd)
                   )
				   .Join(
						m_controller.GetChangeDepthAction(EWagonDepthLayer.Back)
                   	);

				Debug.Log("ActionPunch::ExecuteAction() -> L-354");
                lSequence.Execute();
				Debug.Log("ActionPunch::ExecuteAction() -> L-357");
                return;
            }

			Debug.Log("ActionPunch::ExecuteAction() -> L-364");
			// With GiveAmulet the roles are swapped: the owner loses the item and the target
			// receives it. Example: the owner punches target T without the amulet, so T loses loot
			// to the owner. With the amulet, T receives the owner's item.
			var lReceiver = Data.GiveAmulet ? Data.TargetCharacters[0] : Data.Owner;
			Debug.Log("ActionPunch::ExecuteAction() -> L-367");
			var lLoser = Data.GiveAmulet ? Data.Owner : Data.TargetCharacters[0];

			Debug.Log("ActionPunch::ExecuteAction() -> L-370");
			// This is the owner's wagon before KnockBack runs, and it is where a dropped item
			// lands.
			m_StartingWagon = lTrain.Wagons[Game.Instance.Logic.GetPlayerWithCharacter(Data.Owner).Controller.Position.WagonIndex];

            // we need to get the loot obejct NOW to prevent reattachment and will change the wagon index
			Debug.Log("ActionPunch::ExecuteAction() -> L-375");
			// Picks a random item of the chosen type from the loser. It is null when the loser has
			// none, and then no loot moves at all.
			var lTargetLoot = GetLootFromCharacter(lLoser, Data.TargetLoot);
			Debug.Log("ActionPunch::ExecuteAction() -> L-378");
			// This is always the first target, whichever way the amulet swaps the roles, and it is
			// the character who gets knocked back.
			var lNotOwnerDesperado = Game.Instance.Logic.Desperados[Data.TargetCharacters[0]];
			Debug.Log("ActionPunch::ExecuteAction() -> L-381");
			lInvolvedCharacters.Add(lNotOwnerDesperado);
            var lSoundToPlay = new List<string>();
			Debug.Log("ActionPunch::ExecuteAction() -> L-384");

			Debug.Log("ActionPunch::ExecuteAction() -> L-388");
			lSoundToPlay.Add("SFX_Action_Punch");
			Debug.Log("ActionPunch::ExecuteAction() -> L-391");
			if (lNotOwnerDesperado != null)
			{
				Debug.Log ("ActionPunch::ExecuteAction() -> L-395");
				// The hurt sound depends on the target's character, and two characters get the
				// female variant.
				lSoundToPlay.Add(lNotOwnerDesperado.Character != ECharacter.Belle && lNotOwnerDesperado.Character != ECharacter.Cheyenne ? "SFX_Action_MaleHurt" : "SFX_Action_FemaleHurt");
			}
			Debug.Log("ActionPunch::ExecuteAction() -> L-399");
			// Collects the wagons the camera must show: the actor's, the target's, and the
			// destination. KnockBack can add more through ref, and duplicates are removed before
			// the camera call.
			lWagonIndexes.Add(m_controller.Position.WagonIndex);
			Debug.Log("ActionPunch::ExecuteAction() -> L-402");
			lWagonIndexes.Add(lNotOwnerDesperado.Position.WagonIndex);
			Debug.Log("ActionPunch::ExecuteAction() -> L-405");
			lWagonIndexes.Add(Data.TargetCharacterPosition.WagonIndex);
			Debug.Log("ActionPunch::ExecuteAction() -> L-408");

			Debug.Log("ActionPunch::ExecuteAction() -> L-412");
            lSequence.Append(
                        new WaitCharacterAction(EActionVariable.CameraWaitTime)
			);

			// rotate the target so he's facing the executionner
			Debug.Log("ActionPunch::ExecuteAction() -> L-419");
			// Directions are worked out against the destination wagon, not the target's current
			// one. Example: the actor in wagon 3 and the destination in wagon 2 make the target
			// RotateLeft and the actor RotateRight.
			lSequence.Append(
						lNotOwnerDesperado.GetRotationCharacterAction(m_controller.Position.WagonIndex > Data.TargetCharacterPosition.WagonIndex ? ECharacterTransformationType.RotateLeft : ECharacterTransformationType.RotateRight)
			);
			// rotate the executionner so he's facing the target
			// has to be done on join or the executionner will look in the target direction 
			// when the punch back will start
			Debug.Log("ActionPunch::ExecuteAction() -> L-427");
			lSequence.Join(
			                     m_controller.GetRotationCharacterAction(m_controller.Position.WagonIndex > Data.TargetCharacterPosition.WagonIndex ? ECharacterTransformationType.RotateRight : ECharacterTransformationType.RotateLeft)
			               );
			// The order of the two arguments to InteractionPositionCharacterAction depends on
			// which side the actor stands: when its wagon index is below the destination's, the
			// target is passed first.
			if (m_controller.Position.WagonIndex < Data.TargetCharacterPosition.WagonIndex)
			{
				Debug.Log("ActionPunch::ExecuteAction() -> L-432");
				// left position
				lSequence.Join(
								new InteractionPositionCharacterAction(lNotOwnerDesperado, m_controller)
				              );
			}
			else
			{
				Debug.Log("ActionPunch::ExecuteAction() -> L-438");
				// right position
				lSequence.Join(
								new InteractionPositionCharacterAction(m_controller, lNotOwnerDesperado)
				              );
			}

            /* At this point there is a small pause between the mouvement of character and the start of the punch.
			 * Because we want to avoid the punch to occur brutaly as soon as the characters face each other.
			 * It gives a more natural impression
			 */
			Debug.Log("ActionPunch::ExecuteAction() -> L-442");
            lSequence.Append(
                    new WaitCharacterAction(AnimationTimeBank.Instance.PauseAfterCharacterFaceEachOtherBeforePunch, null, true)
                );

			Debug.Log("ActionPunch::ExecuteAction() -> L-447");
			lSequence.Append(
                    m_controller.GetAnimationAction(EAnimation.PunchStart)
                    );

			Debug.Log("ActionPunch::ExecuteAction() -> L-450");
			lSequence.Append(
                    new WaitCharacterAction(AnimationTimeBank.Instance.PunchPauseBetweenPunchStartAndPunch, null, true)
                    );
			Debug.Log("ActionPunch::ExecuteAction() -> L-453");
            // KnockBack is appended, and the Punch animation below is joined to it, so the blow
            // and the knockback play together.
            lSequence.Append(
                    DesperadoController.KnockBack(
                                lNotOwnerDesperado, 
                                m_controller.Position.WagonIndex, 
                                Data.TargetCharacterPosition.WagonIndex, 
                                Data.TargetCharacterPosition.Floor, 
                                ref lWagonIndexes,
                                EAnimation.Hit,
                                true,
                                0.0f,
                                null,
                                m_controller
                                )
                );
			Debug.Log("ActionPunch::ExecuteAction() -> L-458");
            // The loot transfer runs from the Punch animation callback, so the item moves at the
            // moment of impact, and then PunchEnd starts directly on the animation system.
            lSequence.Join(m_controller.GetAnimationAction(EAnimation.Punch, 
			                                                false,
			                                                delegate()
			{
	               	 		// TakeLootAction stays null when there is no item to move or the loot
	               	 		// object is missing.
	               	 		RemoveLootFromCharacter(lLoser, lReceiver, lTargetLoot, out TakeLootAction);
	               	 		if(TakeLootAction != null)
	               	 		{
	               	 			TakeLootAction();
	               	 		}
							m_controller.AnimationSystem.PlayAnimation(EAnimation.PunchEnd);
			}));
			
			Debug.Log("ActionPunch::ExecuteAction() -> L-470");
			lSequence.Join(
			               new PlaySoundCharacterAction(lSoundToPlay)
			);
			Debug.Log("ActionPunch::ExecuteAction() -> L-473");
			lSequence.Append(
							new WaitCharacterAction(1f, null, true)
			);
			Debug.Log("ActionPunch::ExecuteAction() -> L-476");
			// Characters on the roof are turned back to face right after the exchange. Others keep
			// the direction they had during the punch.
			if (lNotOwnerDesperado.Position.IsOnTop)
            {
				Debug.Log("ActionPunch::ExecuteAction() -> L-480");
				lSequence.Append(
                            lNotOwnerDesperado.GetRotationCharacterAction(ECharacterTransformationType.RotateRight)
                        );
            }
			Debug.Log("ActionPunch::ExecuteAction() -> L-484");
			if (m_controller.Position.IsOnTop)
            {
				Debug.Log("ActionPunch::ExecuteAction() -> L-488");
				lSequence.Append(
						m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateRight)
						);
            }
			Debug.Log("ActionPunch::ExecuteAction() -> L-492");
			// for after punch back
            lSequence.Append(lNotOwnerDesperado.GetChangeDepthAction(EWagonDepthLayer.Back));
			Debug.Log("ActionPunch::ExecuteAction() -> L-495");
			lSequence.Append(m_controller.GetChangeDepthAction(EWagonDepthLayer.Back));

			Debug.Log("ActionPunch::ExecuteAction() -> L-498");
			// KnockBack may have added wagons already in the list, so duplicates are removed
			// before framing.
			lWagonIndexes = lWagonIndexes.Distinct().ToList();

			Debug.Log("ActionPunch::ExecuteAction() -> L-502");
			// When the camera call returns true, the shared camera wait is set to 0.
			if (CameraUtils.GameplayCamera.ShowWagonsOnScreen(lWagonIndexes, m_controller.Position.IsOnTop, 0))
			{
				Debug.Log("ActionPunch::ExecuteAction() -> L-506");
				GameAction.CameraWaitTime = 0.0f;
			}

			Debug.Log("ActionPunch::ExecuteAction() -> L-510");
            lSequence.Execute();
        }

        /// <summary>
        /// Builds a one-line log sentence and stops early when there is no target or no loot.
        /// Example: "&lt;owner&gt; execute action &lt;type&gt; on target &lt;target&gt; to wagon 2,
        /// &lt;floor&gt; and made him drop a Pouch". The amulet wording appears only when both
        /// TargetLoot is Amulet and GiveAmulet is set.
        /// </summary>
        public override string GetActionLogInfo()
        {
            string retVal = Data.Owner.ToString() + " execute action " + Data.ActionType.ToString();
            if (Data.TargetCharacters.Count == 0)
            {
                retVal += " with no target";
                return retVal;
            }
                
            retVal += " on target " + Data.TargetCharacters[0].ToString();
            if (Data.TargetCharacterPosition == null)
            {
                retVal += " to wagon null";
            }
            else
            {
                retVal += " to wagon " + Data.TargetCharacterPosition.WagonIndex + ", " + Data.TargetCharacterPosition.Floor.ToString();
            }

            if (Data.TargetLoot == ELootType.None)
            {
                retVal += " but he didn't had any loot";
                return retVal;
            }
            if (Data.TargetLoot == ELootType.Amulet && Data.GiveAmulet)
            {
                retVal += " and gave him the amulet";
                return retVal;
            }
            else
            {
                retVal += " and made him drop a " + Data.TargetLoot.ToString();
            }
            return retVal;
        }
        #endregion

        #region LootUtils

        /// <summary>
        /// Filters the character's loot to the requested type and returns one matching item chosen
        /// by RandomUtils.NextInt, or null when none match.
        /// </summary>
        private LootData GetLootFromCharacter(ECharacter aCharacter, ELootType lootType)
        {
            var lLootList = Game.Instance.Logic.GetPlayerWithCharacter(aCharacter).Data.Loots;

            lLootList = lLootList.Where(l => l.LootType == lootType).ToList();
            if (lLootList.Count == 0)
            {
                return null;
            }

            int lLootIdx = RandomUtils.NextInt(0, lLootList.Count);
            return lLootList[lLootIdx];
        }


        /// <summary>
        /// Linear search of AllPlayers by controller character. Returns null when no player
        /// matches.
        /// </summary>
        private PlayerEntity FindPlayer(ECharacter character)
        {
            var lPlayers = Game.Instance.Logic.AllPlayers;
            for (int l_i = 0; l_i < lPlayers.Count; l_i++)
            {
                if (lPlayers[l_i].Controller.Character == character)
                {
                    return lPlayers[l_i];
                }
            }
            return null;
        }

        /// <summary>
        /// Removes the item from the loser's player data at once, but hands back the visual move in
        /// takeLootAction so the caller can time it to the punch. The outcome is one of three:
        /// nothing (targetLoot null), a jump to the receiver, or a drop into m_StartingWagon.
        /// </summary>
        private void RemoveLootFromCharacter(ECharacter aFrom, ECharacter aTo, LootData targetLoot, out System.Action takeLootAction)
        {
            takeLootAction = null;
            if (targetLoot == null)
            {
                return;
            }
            var targetPlayer = FindPlayer(aFrom);
            var receiver = Game.Instance.Logic.GetPlayerWithCharacter(aTo).Controller as DesperadoController;
            // The scene object is fetched before RemoveLoot, while the loser still owns the data.
            var loot = (targetPlayer.Controller as DesperadoController).GetLootObject(targetLoot);

            targetPlayer.RemoveLoot(targetLoot);

            var lListOfLootDataToTransferFromPlayerToPlayer = new List<LootData>();
            var playerReceiver = Game.Instance.Logic.GetPlayerWithCharacter(aTo);
            // With the amulet, the receiver's own Gem and VolleyGun data are gathered now. Once
            // the punched item lands on the receiver, they are dropped into the receiver's wagon
            // and removed from the receiver.
            if (Data.GiveAmulet)
            {
                // when the player receive the amulet, he's getting the loot punched (pouch) but also previous loot obtained (gem and volleygun)
                lListOfLootDataToTransferFromPlayerToPlayer = playerReceiver.GetLootData(ELootType.Gem);
                lListOfLootDataToTransferFromPlayerToPlayer.AddRange(playerReceiver.GetLootData(ELootType.VolleyGun));
            }

            // A Unity object counts as false when it is null or destroyed. In that case only a
            // warning is logged and takeLootAction stays null.
            if (loot)
            {
                BelmeZa.MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Action_PunchLootDrop");
                // if there is an amulet, it is sure that the loot is a pouch
                if (Data.GiveAmulet ||
                    receiver.AttributeSystem.HasAttribute(ECharacterAttribute.PunchAndLoot) &&
                     !receiver.AttributeSystem.HasAttribute(ECharacterAttribute.Amulet) && targetLoot.LootType == ELootType.Pouch)
                {

                    // It's a ugly fix. Prevent loot anim problem with custom camera action :(
                    takeLootAction = delegate()
                    {
                        loot.gameObject.SetActive(true);
                        // Take the loot from below the train!!
                        loot.transform.SetParent(receiver.LootContainer);
                        // The item jumps to half a unit above the receiver's LootContainer (height
                        // 0.5, one bounce, 1 second). Only then is the data added to the receiver
                        // and the object hidden.
                        DG.Tweening.DOTween.Sequence()
                            .Append(loot.transform.DOLocalJump(Vector3.zero + Vector3.up * 0.5f, 0.5f, 1, 1.0f, false))
                            .AppendCallback(delegate ()
                            {
                                BelmeZa.MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Action_Loot_Purse");
                                receiver.Player.AddLoot(targetLoot);
                                loot.gameObject.SetActive(false);
                                Wagon lWagon = null;
                                // When the receiver has no position there is no wagon, so the
                                // gathered Gem and VolleyGun items are neither dropped nor
                                // removed.
                                if (receiver.Position != null)
                                {
                                    lWagon = Game.Instance.Logic.Train.Wagons[receiver.Position.WagonIndex];
                                }
                                if (lWagon != null)
                                {
                                    for (int k = 0; k < lListOfLootDataToTransferFromPlayerToPlayer.Count; k++)
                                    {
                                        // create new loot data. They will be removed from player only when the second player is sure to get them to
                                        // avoid spawning
                                        // also spawn it only if there is a valid wagon. There should be always 
                                        var lLootData = lListOfLootDataToTransferFromPlayerToPlayer[k];
                                        var lLoot = receiver.GetLootObject(lLootData);
                                        DropLootInWagon(lWagon, lLoot, receiver);
                                        playerReceiver.RemoveLoot(lLootData);
                                    }
                                }
                            });                      
                    };
                }
                else
                {
                    // drop the loot
					takeLootAction = delegate()
					{
						// A dropped item is placed relative to the loser's controller, but in the
						// wagon where the punch started.
						DropLootInWagon(m_StartingWagon, loot, targetPlayer.Controller as DesperadoController);
					};
                }
            }
            else
            {
                Debug.LogWarning("ActionPunch.ExecuteAction: Data.TargetLoot = " + targetLoot.LootType + " loot is null!");
            }
        }

        /// <summary>
        /// Turns a loot object into wagon loot on a chosen floor and animates a decaying bounce.
        /// </summary>
        private void DropLootInWagon(Wagon aWagon, Loot aLoot, DesperadoController aController)
        {
            aLoot.gameObject.SetActive(true);

            // The actor's floor is the default when aController has no position, so the item still
            // lands on a floor someone can reach.
            EWagonHeightLayer lFloor = m_controller.Position.Floor;

            // To avoid broken game, where character can't move becaue of a lost loot
            // If the controller if not allocated, by default, to bypass error of non init, we transfer the loot to the active player floor
            if (aController.Position != null)
            {
                lFloor = aController.Position.Floor;
            }
            aLoot.LootData.Location = lFloor;
            // The item is added half a unit above the controller, then settles to local zero.
            aWagon.AddLoot(aLoot, aController.transform.position + (new Vector3(0 , 0.5f, 0)));

			// Three snapping jumps of 0.5, 0.2 and 0.05 height, each lasting 0.5 seconds, give a
			// 1.5-second bounce that settles at rest.
			DG.Tweening.DOTween.Sequence()
				.Append(aLoot.transform.DOLocalJump(Vector3.zero, 0.5f, 1, 0.5f, true))
				.Append(aLoot.transform.DOLocalJump(Vector3.zero, 0.2f, 1, 0.5f, true))
				.Append(aLoot.transform.DOLocalJump(Vector3.zero, 0.05f, 1, 0.5f, true));
        }

        #endregion
    }
}
