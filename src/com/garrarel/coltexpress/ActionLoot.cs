/*
 * Carries out a loot action. Static helpers list the loot types a character may take from its
 * layer of a wagon, and the adjacent wagons that dynamite can be thrown into. SetUpAction clears
 * TargetLoot and lets the agent choose; a human's turn is first framed and moved to the Front
 * layer. ExecuteAction picks a random matching LootData and builds a CharacterActionSequence that
 * ends in EndActionExecute. The sequence takes one of four paths: a miss, looting from under
 * cover, picking up and throwing dynamite, or an ordinary pickup. m_Loot carries the scene object
 * from ExecuteAction into the delayed callbacks and into ThrowDynamite.
 */
using System;
using System.Collections.Generic;
using BelmeZa;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	public class ActionLoot : GameAction
	{
		/// <summary>
		/// A range of 1 allows only the wagons directly before and after the current one.
		/// </summary>
		private const int THROWDYNAMITE_RANGE = 1;
		
		/// <summary>
		/// This is set in ExecuteAction before the sequence runs; the tween callbacks and
		/// ThrowDynamite read it later.
		/// </summary>
		private Loot m_Loot;

		public ActionLoot()
		{
		}

		/// <summary>
		/// A character standing Under searches the Inside layer. GroupBy followed by First keeps
		/// one entry per type in first-seen order; for example, Pouch, Gem, Pouch gives Pouch, Gem.
		/// The amulet rule is then applied.
		/// </summary>
		public static List<ELootType> GetPossibleLoots(List<AIGameState.LootAndLayer> wagonLoots, CharacterPosition executioner, ECharacter aExecutionerChar)
		{
			List<AIGameState.LootAndLayer> layerLoots = wagonLoots.FindAll(delegate(AIGameState.LootAndLayer x) { return x.Floor == (executioner.Floor == EWagonHeightLayer.Under ? EWagonHeightLayer.Inside : executioner.Floor); });
			List<ELootType> validLoots = layerLoots.GroupBy(l => l.Loot).Select(g => g.First()).Select(data => data.Loot).ToList();
			validLoots = RemoveLootWithAmulet(validLoots, aExecutionerChar);//we can't steal the godamn amulet!

			return validLoots;
		}

		/// <summary>
		/// This does the same as the overload above for LootData, matching on Location instead of
		/// Floor.
		/// </summary>
		public static List<ELootType> GetPossibleLoots(List<LootData> wagonLoots, CharacterPosition executioner, ECharacter aExecutionerChar)
		{
			List<LootData> layerLoots = wagonLoots.FindAll(delegate(LootData x) { return x.Location == (executioner.Floor == EWagonHeightLayer.Under ? EWagonHeightLayer.Inside : executioner.Floor); });
			List<ELootType> validLoots = layerLoots.GroupBy(l => l.LootType).Select(g => g.First()).Select(data => data.LootType).ToList();
			validLoots = RemoveLootWithAmulet(validLoots, aExecutionerChar);//we can't steal the godamn amulet!

			return validLoots;
		}
		/// <summary>
		/// When the executioner has no amulet, the list comes back unchanged. Otherwise Gem and
		/// VolleyGun are removed in place. After each RemoveAt, the index steps back so the shifted
		/// element is checked as well; for example, Gem, Gem, Pouch removes index 0 twice and
		/// leaves Pouch.
		/// </summary>
		public static List<ELootType> RemoveLootWithAmulet(List<ELootType> aLoots, ECharacter aExecutionerChar)
		{
			if (!Game.Instance.Logic.GetPlayerWithCharacter(aExecutionerChar, false).Data.HasAmulet )
			{
				return aLoots;
			}

			for (int i = 0; i < aLoots.Count; ++i)
			{
				if (aLoots[i] != ELootType.Gem && aLoots[i] != ELootType.VolleyGun)
				{
					continue;
				}

				aLoots.RemoveAt(i);
				--i;
			}

			return aLoots;
		}

		/// <summary>
		/// The instance version reads the wagon at the controller's index, together with the
		/// controller's own position and character.
		/// </summary>
		public List<ELootType> GetPossibleLoots()
		{
			return GetPossibleLoots(MonoSingleton<Game>.Instance.Logic.Train.Wagons[m_controller.Position.WagonIndex].Data.Loots, m_controller.Position, m_controller.Character);
		}

		/// <summary>
		/// Offsets from -1 to 1, skipping 0, give candidate indices that must lie within the train.
		/// Each target keeps the current floor and uses the Back layer. In a 4-wagon train, wagon 0
		/// yields only 1, and wagon 2 yields 1 and 3.
		/// </summary>
		public static List<CharacterPosition> GetPossibleThrowDynamitePositions(CharacterPosition currentPos)
		{
			List<CharacterPosition> throwDynamiteTargets = new List<CharacterPosition>(MonoSingleton<Game>.Instance.Logic.Train.Wagons.Count);
			int wagonIndex = currentPos.WagonIndex;
			for(int i = -THROWDYNAMITE_RANGE; i <= THROWDYNAMITE_RANGE; i++)
			{
				if(i == 0)
					continue;
				
				int index = i + wagonIndex;
				if(index < 0 || index >= MonoSingleton<Game>.Instance.Logic.Train.Wagons.Count)
					continue;
				
				throwDynamiteTargets.Add(new CharacterPosition(index, currentPos.Floor, EWagonDepthLayer.Back));
			}
			return throwDynamiteTargets;
		}
		public List<CharacterPosition> GetPossibleThrowDynamitePositions()
		{
			return GetPossibleThrowDynamitePositions(m_controller.Position);
		}

		protected override void SetUpAction()
		{
			// TargetLoot is reset so that execution sees None unless the agent sets a choice.
			Data.TargetLoot = ELootType.None;

			// A human's turn frames the wagon from the top when the character is on the roof, then
			// moves it to the Front layer before the agent runs.
			if (m_player.IntelligenceLevel == EPlayerIntelligenceLevel.Human)
			{
				List<int>wagonIndexes = new List<int>();
				wagonIndexes.Add(m_controller.Position.WagonIndex);
				CameraUtils.GameplayCamera.ShowWagonsOnScreen(wagonIndexes, m_controller.Position.IsOnTop, 1);

				m_controller.GetChangeDepthAction(EWagonDepthLayer.Front, delegate
					{
						m_player.Agent.SetupAction(this, WaitAndRaiseSetupCompleted);
					}).Execute();
			}
			else
			{
				m_player.Agent.SetupAction(this, WaitAndRaiseSetupCompleted);
			}
		}

		private void EndActionExecute()
		{
			HitCharactersOnFire(new List<BaseController>(){ m_controller }, RaiseExecuteComplete);
		}

		public override void ExecuteAction()
		{
			// This is the owner's entity; it is used for the achievement check and receives the
			// loot in the ordinary pickup.
			PlayerEntity player = Game.Instance.Logic.GetPlayerWithCharacter(Data.Owner, false);

			// The loot is searched on the effective layer, with Under mapped to Inside, to match
			// GetPossibleLoots. The result is null when no loot of the chosen type lies there.
			LootData loot = GetLootOfType(Data.TargetLoot, ((m_controller.Position.Floor == EWagonHeightLayer.Under)?EWagonHeightLayer.Inside:m_controller.Position.Floor));

			List<int> wagonIndexes = new List<int>();
			wagonIndexes.Add(m_controller.Position.WagonIndex);
			// Dynamite also frames the target wagon, and with two wagons the last camera argument
			// becomes 0 instead of 1.
			if(loot != null && loot.LootType == ELootType.Dynamite)
			{
				wagonIndexes.Add(Data.TargetPosition.WagonIndex);
			}

			// The wait is 1 second, or m_NoCamMovementWaitTime when the camera call returns true;
			// the roof-or-inside miss and the dynamite path use it.
			float wait = 1.0f;
			if(CameraUtils.GameplayCamera.ShowWagonsOnScreen(wagonIndexes, m_controller.Position.IsOnTop, ((wagonIndexes.Count>1)?0:1)))
			{
				wait = MonoSingleton<Game>.Instance.m_NoCamMovementWaitTime;
			}

			CharacterActionSequence actionSequence = new CharacterActionSequence(EndActionExecute);

			// Only an AI's character needs the move to the Front layer here, because a human's
			// moved during setup.
			if(m_player.IntelligenceLevel != EPlayerIntelligenceLevel.Human)
			{
				actionSequence.Append(m_controller.GetChangeDepthAction(EWagonDepthLayer.Front));
			}

			// On a miss from Under, the character wiggles with a confused effect between two
			// 0.3-second waits and keeps its depth. Elsewhere it plays LootStart, the confused
			// effect with a miss sound, and LootEnd, then goes Back.
			if(loot == null || (loot.LootType == ELootType.None))
			{
				if (m_controller.Position.Floor == EWagonHeightLayer.Under)
				{
					actionSequence.Append(new WaitCharacterAction(0.3f, null, true));
					actionSequence.Append(m_controller.GetAnimationAction(EAnimation.CoverWiggle, false));
					actionSequence.Join(m_controller.GetShowConfusedFXAction());
					actionSequence.Append(new WaitCharacterAction(0.3f, null, true));
					actionSequence.Execute();

				}
				else
				{
					actionSequence.Append(new WaitCharacterAction(wait));
					actionSequence.Append(m_controller.GetAnimationAction(EAnimation.LootStart, false));
					actionSequence.Append(m_controller.GetShowConfusedFXAction());
					actionSequence.Join(new WaitCharacterAction(1.0f, null, true));
					actionSequence.Join(new PlaySoundCharacterAction("SFX_Action_LootMiss"));
					actionSequence.Append(m_controller.GetAnimationAction(EAnimation.LootEnd, false));
					actionSequence.Append(m_controller.GetChangeDepthAction(EWagonDepthLayer.Back));

					actionSequence.Execute();
				}
			}
			else
			{
				// The achievement requires a human owner who is Inside a wagon that is on fire.
				if(player.IntelligenceLevel == EPlayerIntelligenceLevel.Human && player.Controller.Position.Floor == EWagonHeightLayer.Inside && Game.Instance.Logic.Train.Wagons[player.Controller.Position.WagonIndex].IsOnFire)
				{
					MonoSingleton<AchievementManager>.Instance.Complete(EAchievement.Finger_Burner, true);
				}
				// m_Loot is fetched before any sequence runs, so the delayed callbacks and
				// ThrowDynamite can use it.
				m_Loot = Game.Instance.Logic.Train.Wagons[m_controller.Position.WagonIndex].GetLoot(loot);

				// From Under, a zero-length wait starts a DOTween sequence: a pause, the sound for
				// the type, then a jump of m_Loot. The wiggle and a wait of the jump time plus 0.2
				// seconds are joined to it. The next 0.2-second wait moves the data from the wagon
				// to the player and hides the object.
				if (m_controller.Position.Floor == EWagonHeightLayer.Under)
				{
					actionSequence.Append(new WaitCharacterAction(0f, delegate
					{
						Sequence sequence = DOTween.Sequence();
						sequence.AppendInterval(MonoSingleton<AnimationTimeBank>.Instance.LootPauseAfterLootStart);

						// Pouch, Amulet and VolleyGun share the purse sound, both briefcase types
						// share one sound, and every other type plays no sound.
						switch (loot.LootType)
						{
						case ELootType.Gem:
							sequence.AppendCallback(delegate{ MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Action_Loot_Gem");});
							break;
						case ELootType.Pouch:
							sequence.AppendCallback(delegate{ MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Action_Loot_Purse");});
							break;
						case ELootType.Briefcase:
						case ELootType.DocStoryBriefcase:
							sequence.AppendCallback(delegate{ MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Action_Loot_Briefcase");});
							break;
						case ELootType.Amulet:
							sequence.AppendCallback(delegate{ MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Action_Loot_Purse");});
							break;
						case ELootType.VolleyGun:
							sequence.AppendCallback(delegate{ MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Action_Loot_Purse");});
							break;
						default:
							break;
						}
						sequence.Append(m_Loot.transform.DOLocalJump(Vector3.zero, 0.5f, 1, MonoSingleton<AnimationTimeBank>.Instance.LootMoveLootAnimationTime));
					}, true));
					actionSequence.Join(m_controller.GetAnimationAction(EAnimation.CoverWiggle, false));
					actionSequence.Join(new WaitCharacterAction(MonoSingleton<AnimationTimeBank>.Instance.LootMoveLootAnimationTime + 0.2f, null, true));
					actionSequence.Append(new WaitCharacterAction(0.2f, delegate
						{
							Game.Instance.Logic.Train.Wagons[m_controller.Position.WagonIndex].RemoveLoot(loot);
							m_controller.Player.AddLoot(loot);
							m_Loot.gameObject.SetActive(false);
						}, true));
					actionSequence.Append(new WaitCharacterAction(MonoSingleton<AnimationTimeBank>.Instance.LootPauseAfterLootEnd, null, true));
					actionSequence.Execute();
				}
				else
				{
					// For dynamite, the LootStart callback removes the data from the wagon, makes
					// the object jump and then hides it. The dynamite never goes to the player;
					// the punch callback ThrowDynamite places it in the target wagon.
					if(loot.LootType == ELootType.Dynamite)
					{
						actionSequence.Append(new WaitCharacterAction(wait));
						actionSequence.Append(m_controller.GetAnimationAction(EAnimation.LootStart, false, delegate
							{
								Sequence sequence = DOTween.Sequence();
								sequence.AppendInterval(MonoSingleton<AnimationTimeBank>.Instance.LootPauseAfterLootStart);
								sequence.AppendCallback(delegate
								{
									Game.Instance.Logic.Train.Wagons[m_controller.Position.WagonIndex].RemoveLoot(loot);
								});
								sequence.Append(m_Loot.transform.DOLocalJump(Vector3.zero, 0.5f, 1, MonoSingleton<AnimationTimeBank>.Instance.LootMoveLootAnimationTime));
								sequence.AppendCallback(delegate{ m_Loot.gameObject.SetActive(false);});
							}, MonoSingleton<AnimationTimeBank>.Instance.LootEndTime));
						actionSequence.Append(m_controller.GetAnimationAction(EAnimation.LootEnd, false, null, MonoSingleton<AnimationTimeBank>.Instance.LootEndTime));
						actionSequence.Append(new WaitCharacterAction(MonoSingleton<AnimationTimeBank>.Instance.LootPauseAfterLootEnd, null, true));
						// The character turns toward the target: moving from wagon 3 to wagon 2
						// gives RotateLeft, and from wagon 2 to wagon 3 gives RotateRight.
						actionSequence.Append(m_controller.GetRotationCharacterAction(m_controller.Position.WagonIndex > Data.TargetPosition.WagonIndex? ECharacterTransformationType.RotateLeft: ECharacterTransformationType.RotateRight));
						actionSequence.Append(m_controller.GetAnimationAction(EAnimation.PunchStart, false));
						actionSequence.Append(m_controller.GetAnimationAction(EAnimation.Punch, false, ThrowDynamite));
						actionSequence.Append(m_controller.GetAnimationAction(EAnimation.PunchEnd, false));
						actionSequence.Append(m_controller.GetChangeDepthAction(EWagonDepthLayer.Back));

						actionSequence.Execute();
					}
					else
					{
						actionSequence.Append(new WaitCharacterAction(1.0f, null, true));
						actionSequence.Append(m_controller.GetAnimationAction(EAnimation.LootStart, false, delegate
							{
							Sequence sequence = DOTween.Sequence();
							sequence.AppendInterval(MonoSingleton<AnimationTimeBank>.Instance.LootPauseAfterLootStart);
							// Reparenting to LootContainer makes the local jump to zero carry the
							// object onto the character.
							m_Loot.transform.SetParent(m_controller.LootContainer);

							switch (loot.LootType)
							{
							case ELootType.Gem:
								sequence.AppendCallback(delegate{ MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Action_Loot_Gem");});
								break;
							case ELootType.Pouch:
								sequence.AppendCallback(delegate{ MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Action_Loot_Purse");});
								break;
							case ELootType.Briefcase:
							case ELootType.DocStoryBriefcase:
								sequence.AppendCallback(delegate{ MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Action_Loot_Briefcase");});
								break;
							case ELootType.Amulet:
								sequence.AppendCallback(delegate{ MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Action_Loot_Purse");});
								break;
							case ELootType.VolleyGun:
								sequence.AppendCallback(delegate{ MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Action_Loot_Purse");});
								break;
							default:
								break;
							}
							sequence.Append(m_Loot.transform.DOLocalJump(Vector3.zero, 0.5f, 1, MonoSingleton<AnimationTimeBank>.Instance.LootMoveLootAnimationTime));

							// After the jump, the loot goes to the owner and the object is hidden.
							// Taking an Amulet also drops every Gem and VolleyGun that the
							// controller's player holds into the current wagon and removes them
							// from the player, in line with RemoveLootWithAmulet.
							sequence.AppendCallback(delegate
								{
									player.AddLoot(loot);
									m_Loot.gameObject.SetActive(false);
									if(loot.LootType == ELootType.Amulet)
									{
										List<LootData> weaponLoots = new List<LootData>();
										PlayerEntity player2 = Game.Instance.Logic.GetPlayerWithCharacter(m_controller.Character, false);
										weaponLoots = player2.GetLootData(ELootType.Gem);
										weaponLoots.AddRange(player2.GetLootData(ELootType.VolleyGun));
										Wagon currWagon = Game.Instance.Logic.Train.Wagons[m_controller.Position.WagonIndex];

										for (int j = 0; j < weaponLoots.Count; ++j)
										{
											LootData lootData = weaponLoots[j];
											Loot lootFromController = m_controller.GetLootObject(lootData);
											DropLootInWagon(currWagon, lootFromController, m_controller);
											player2.RemoveLoot(lootData);
										}
									}
								});

							}));
						actionSequence.Append(new WaitCharacterAction(1.0f, null, true));
						// The wagon's data loses the loot only in LootEnd's callback, a step after
						// the pickup that started in LootStart.
						actionSequence.Append(m_controller.GetAnimationAction(EAnimation.LootEnd, false, delegate
							{
								Game.Instance.Logic.Train.Wagons[m_controller.Position.WagonIndex].RemoveLoot(loot);
							}));
						
						actionSequence.Append(new WaitCharacterAction(MonoSingleton<AnimationTimeBank>.Instance.LootPauseAfterLootEnd, null, true));

						actionSequence.Append(m_controller.GetChangeDepthAction(EWagonDepthLayer.Back));

						actionSequence.Execute();
					}
				}
			}
		}

		public override string GetActionLogInfo()
		{
			return Data.Owner.ToString() + " execute action " + Data.ActionType.ToString() + " with target " + Data.TargetLoot.ToString();
		}

		/// <summary>
		/// The object is shown again, takes the controller's floor as its Location, and is added to
		/// the wagon 0.5 above the character. It then makes three shrinking bounces of 0.5, 0.2 and
		/// 0.05, each lasting 0.5 seconds.
		/// </summary>
		private void DropLootInWagon(Wagon aWagon, Loot aLoot, DesperadoController aController)
		{
			aLoot.gameObject.SetActive(true);
			aLoot.LootData.Location = aController.Position.Floor;
			aWagon.AddLoot(aLoot, aController.transform.position + new Vector3(0f, 0.5f, 0), false);
			DOTween.Sequence().Append(aLoot.transform.DOLocalJump(Vector3.zero, 0.5f, 1, 0.5f, true)).
				Append(aLoot.transform.DOLocalJump(Vector3.zero, 0.2f, 1, 0.5f, true)).
				Append(aLoot.transform.DOLocalJump(Vector3.zero, 0.05f, 1, 0.5f, true));
		}

		/// <summary>
		/// This runs as the Punch animation's callback. It shows m_Loot again and adds it to the
		/// target wagon at the thrower's position raised by 0.5, leaving its Location as it was.
		/// </summary>
		private void ThrowDynamite()
		{
			m_Loot.gameObject.SetActive(true);
			Game.Instance.Logic.Train.Wagons[Data.TargetPosition.WagonIndex].AddLoot(m_Loot, m_controller.transform.position + new Vector3(0f, 0.5f, 0), false);
			MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Story_Django_DynamiteMoves");
		}

		/// <summary>
		/// Loot is filtered on both type and layer, one match is picked with RandomUtils.NextInt,
		/// and the result is null when nothing matches.
		/// </summary>
		private LootData GetLootOfType(ELootType lootType, EWagonHeightLayer aHeight)
		{
			List<LootData> allTargetLoots = Game.Instance.Logic.Train.Wagons[m_controller.Position.WagonIndex].Data.Loots;
			allTargetLoots = allTargetLoots.Where(l => (l.LootType == lootType && l.Location == aHeight)).ToList();

			if(allTargetLoots.Count == 0)
				return null;

			int id = RandomUtils.NextInt(0, allTargetLoots.Count); //random loot of targeted type
			return allTargetLoots[id];
		}
	}
}
