/*
 * Builds and picks the AI's punch moves, in three steps: the character to punch, the loot it
 * drops, and the wagon it lands in. EvaluatePossiblesStates branches a copied AIGameState for
 * every target, loot and wagon combination. Each branch gets its probability from ProcessTargets,
 * scored against conditions[0], [1] and [2] in that order. SetupActionWithBestMove makes the same
 * three choices against the live game. It writes them into the ActionData, pushes them as online
 * messages and sends the targets it did not pick to the back depth layer.
 */
using System.Collections.Generic;
using BelmeZa;
using BelmeZa.Debug;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	public class ActionPunchEvaluator : BaseActionEvaluator
	{
		public ActionPunchEvaluator()
		{
		}

		/// <summary>
		/// Returns a flat list of leaf states. A target with no loot adds its target state, and a
		/// loot choice with no wagon adds its loot state. Otherwise only the wagon-level states are
		/// added. For example, 2 targets with 2 loots and 2 wagons each give 8 states. The
		/// conditions array must hold at least three rows.
		/// </summary>
		public override List<AIGameState> EvaluatePossiblesStates(ECharacter executor, AIGameState predicate, AICondition[][] conditions)
		{
			List<AIGameState> returnedStates = new List<AIGameState>();
			List<BaseController> possibleTargetsByPosition = ActionPunch.GetPossiblesTargets(predicate.CharacterPositions, executor);
			// With nobody to punch, the result is one plain copy of the predicate, and its
			// Probability is left as copied.
			if (possibleTargetsByPosition.Count == 0)
			{
				AIGameState newState = new AIGameState();
				newState.Copy(predicate);
				return new List<AIGameState> { newState };
			}
			string log = string.Empty;
			float[] processedAllTargetProbabilityTarget = ProcessTargets(possibleTargetsByPosition, executor, predicate, conditions[0], false, ref log); //target character	
			for (int i = 0; i < processedAllTargetProbabilityTarget.Length; i++)
			{
				AIGameState newState = new AIGameState();
				newState.Copy(predicate);
				newState.Probability = processedAllTargetProbabilityTarget[i];
				newState.SetCombinedProbability(predicate);
				// Loot options come from the predicate, not from the branched state, so every
				// target branch sees the loot it held before this punch.
				List<ELootType> possibleLootByTarget = ActionPunch.GetPossiblesLoot(possibleTargetsByPosition[i].Character, predicate.LootsByCharacters[possibleTargetsByPosition[i].Character]);
				float[] processedAllLootProbability = ProcessTargets(possibleLootByTarget, executor, newState, conditions[1], false, ref log);
				if (possibleLootByTarget.Count == 0)
				{
					returnedStates.Add(newState);
				}
				for (int j = 0; j < possibleLootByTarget.Count; j++)
				{
					// Each loot choice branches from the target state, and each landing wagon
					// branches from that loot state; every resulting state is added.
					AIGameState lootState = CreateLootState(newState, executor, possibleTargetsByPosition[i].Character, possibleLootByTarget[j], processedAllLootProbability[j]);
					// Landing wagons depend on the executor's position in the predicate and on the
					// target controller.
					List<CharacterPosition> possibleWagonsForExcutor = ActionPunch.GetPossibleWagons(predicate.CharacterPositions[executor], possibleTargetsByPosition[i]);
					float[] processedAllWagonsProb = ProcessTargets(possibleWagonsForExcutor, executor, lootState, conditions[2], false, ref log);
					if (possibleWagonsForExcutor.Count == 0)
					{
						returnedStates.Add(lootState);
					}
					for (int h = 0; h < possibleWagonsForExcutor.Count; h++)
					{
						returnedStates.Add(CreateMovementState(lootState, possibleTargetsByPosition[i], possibleWagonsForExcutor[h], processedAllWagonsProb[h]));
					}
				}
			}
			return returnedStates;
		}

		/// <summary>
		/// Target and wagon are drawn by weighted random, but the loot is the single
		/// highest-probability option.
		/// </summary>
		public override void SetupActionWithBestMove(AIGameState currentGameState, AICondition[][] conditions, ActionData data)
		{
			List<BaseController> possibleTargets = ActionPunch.GetPossiblesTargets(currentGameState.CharacterPositions, data.Owner);
			PlayerEntity player = Game.Instance.Logic.GetPlayerWithCharacter(data.Owner, false);
			if (possibleTargets.Count == 0)
			{
				player.Agent.OnlineMessage.PushNoParam();
				return;
			}
			BaseController selectedTarget = null;
			string log = string.Empty;
			BaseController ownerController = player.Controller;
			//If player has NIGHTTIME, it is going to punch a random character
			if (ownerController.AttributeSystem.HasAttribute(ECharacterAttribute.NightTime))
			{
				// With NightTime the conditions are not consulted, and every possible target is
				// equally likely.
				selectedTarget = RandomUtils.GetRandomUnity(possibleTargets);
				CharacterPosition ownerPos = ownerController.Position;

				// Bang-Bang FX
				Game.Instance.Logic.Train.PlayNightTimeFX(ownerController.Position);
			}
			else {
				//Select the character to punch
				float[] possibleTargetProbabilities = ProcessTargets(possibleTargets, data.Owner, currentGameState, conditions[0], true, ref log);
				selectedTarget = GetRandomTarget(possibleTargets, possibleTargetProbabilities, ref log);
			}
			//Select the loot from the selected target
			List<ELootType> possibleLoots = ActionPunch.GetPossiblesLoot(selectedTarget.Character, currentGameState.LootsByCharacters[selectedTarget.Character]);
			float[] lootTargetProbability = ProcessTargets(possibleLoots, data.Owner, currentGameState, conditions[1], true, ref log);
			// On an empty loot list this returns default(ELootType), which the check below
			// replaces with None.
			ELootType selectedLoot = GetBestProbTarget(possibleLoots, lootTargetProbability, ref log);
			//If the punched character don't have loot, selected loot is none
			if (possibleLoots.Count == 0)
			{
				selectedLoot = ELootType.None;
			}
			//Select where the executor is going to punch the character
			List<CharacterPosition> possibleWagons = ActionPunch.GetPossibleWagons(currentGameState.CharacterPositions[data.Owner], selectedTarget);
			float[] targetWagonProbabilities = ProcessTargets(possibleWagons, data.Owner, currentGameState, conditions[2], true, ref log);
			CharacterPosition selectedWagon = GetRandomTarget(possibleWagons, targetWagonProbabilities, ref log);
			Debug.Log(log);

			//Setup o action data
			data.TargetCharacters.Clear();
			data.TargetCharacters.Add(selectedTarget == null ? ECharacter.None : selectedTarget.Character);
			data.TargetLoot = selectedLoot;
			data.TargetCharacterPosition = selectedWagon;

			//Online message
			if (data.TargetCharacters.Count == 0)
			{
				player.Agent.OnlineMessage.PushNoParam();
			}
			else
			{
				player.Agent.OnlineMessage.PushECharacter(selectedTarget.Character);
			}
			if (selectedLoot == ELootType.None)
			{
				player.Agent.OnlineMessage.PushNoParam();
			}
			else
			{
				player.Agent.OnlineMessage.PushELootType(selectedLoot);
			}
			// The messages go out in a fixed order: target, then loot or NoParam, then wagon. The
			// early return above pushes only a single NoParam.
			player.Agent.OnlineMessage.PushCharacterPosition(selectedWagon);

			//Move character to back
			CharacterActionBundle bundle = new CharacterActionBundle(null);
			// Every target that was not chosen is moved to the back depth layer, and all those
			// moves run together as one bundle.
			foreach (var target in possibleTargets)
			{
				if (target != selectedTarget)
					bundle.Add(target.GetChangeDepthAction(EWagonDepthLayer.Back, null, string.Empty));
			}
			bundle.Execute();
		}

		/// <summary>
		/// Returns null when no target character is given. With no loot, it returns the copied
		/// state with only the probability updated.
		/// </summary>
		private AIGameState CreateLootState(AIGameState oldPredicate, ECharacter executioner, ECharacter targetCharacter, ELootType targetLoot,
		                                    float selectionProbability)
		{
			if (targetCharacter == ECharacter.None)
			{
				return null;
			}
			AIGameState newState = new AIGameState();
			newState.Copy(oldPredicate);
			newState.Probability = selectionProbability;
			newState.SetCombinedProbability(oldPredicate);

			if (targetLoot == ELootType.None)
			{
				return newState;
			}
			// The stolen loot goes to the executor with PunchAndLoot. Otherwise it is dropped on
			// the train.
			newState.LootsByCharacters[targetCharacter].Remove(targetLoot);
			DesperadoController desperado = Game.Instance.Logic.Desperados[executioner];
			if (desperado.AttributeSystem.HasAttribute(ECharacterAttribute.PunchAndLoot))
			{
				newState.LootsByCharacters[executioner].Add(targetLoot);
			}
			else
			{
				// The wagon index is read from the live desperado controller, while the floor
				// comes from the executor's position in the simulated state.
				newState.LootsPositionOnTrain[desperado.Position.WagonIndex].Add(new AIGameState.LootAndLayer(targetLoot, newState.CharacterPositions[executioner].Floor));
			}
			return newState;
		}

		/// <summary>
		/// Moves the punched character to the chosen wagon in a copy of the state, weighted by
		/// selectionProb.
		/// </summary>
		private AIGameState CreateMovementState(AIGameState oldPredicate, BaseController target, CharacterPosition selectedPos,
		                                        float selectionProb)
		{
			AIGameState newState = new AIGameState();
			newState.Copy(oldPredicate);
			newState.Probability = selectionProb;
			newState.SetCombinedProbability(oldPredicate);

			if (Game.Instance.Logic.Train.WagonIndexIsOnTrain(selectedPos.WagonIndex))
			{
				// A clone is stored so that later changes to this state's position do not touch
				// the candidate list shared across branches.
				newState.CharacterPositions[target.Character] = (CharacterPosition)selectedPos.Clone();
			}
			else
			{
				// Off the train, the position becomes null only with DontComeBackFromKickOff.
				// Otherwise the target keeps its previous position.
				if (target.AttributeSystem.HasAttribute(ECharacterAttribute.DontComeBackFromKickOff))
				{
					newState.CharacterPositions[target.Character] = null;
				}
			}
			// Landing on the marshal's wagon and floor puts the target on the roof.
			if (oldPredicate.MarshallPos != null && selectedPos.Floor == oldPredicate.MarshallPos.Floor &&
			    selectedPos.WagonIndex == oldPredicate.MarshallPos.WagonIndex)
			{
				newState.CharacterPositions[target.Character].Floor = EWagonHeightLayer.Roof;
			}

			return newState;
		}

		protected override string GetActionName()
		{
			return "Punch";
		}


	}
}
