/*
 * Models a normal shot for the AI. It branches one state per reachable target, weighted by
 * conditions[0]. It then chooses and records the live target, and also pushes the target's
 * character message. In each branch, only the executor's bullet count changes; the target itself
 * is not altered.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;
using BelmeZa.Debug;

namespace com.garrarel.coltexpress
{
	public class ActionShootEvaluator : BaseActionEvaluator
	{
		public ActionShootEvaluator()
		{
		}

		public override List<AIGameState> EvaluatePossiblesStates(ECharacter executor, AIGameState predicate, AICondition[][] conditions)
		{
			List<BaseController> possibleTargets = ActionShoot.GetPossibleTargets(predicate.CharacterPositions, executor, false, ActionShoot.EShootType.Normal);
			// With no reachable target, the result is a single unweighted copy of the predicate.
			if (possibleTargets.Count == 0)
			{
				AIGameState newState = new AIGameState();
				newState.Copy(predicate);
				return new List<AIGameState> { newState };
			}
			List<AIGameState> returnedStates = new List<AIGameState>();
			string log = string.Empty;
			float[] processedAllTargetProbabilities = ProcessTargets(possibleTargets, executor, predicate, conditions[0], false, ref log);
			for (int i = 0; i < processedAllTargetProbabilities.Length; i++)
			{
				AIGameState newState = new AIGameState();
				newState.Copy(predicate);
				// Each shot adds one bullet to the executor's count, capped at 6. For example, a
				// count of 6 stays at 6.
				newState.BulletShotByCharacter[executor] = Mathf.Min(6, newState.BulletShotByCharacter[executor] + 1);
				newState.Probability = processedAllTargetProbabilities[i];
				newState.SetCombinedProbability(predicate);
				returnedStates.Add(newState);
			}
			return returnedStates;
		}

		public override void SetupActionWithBestMove(AIGameState currentGameState, AICondition[][] conditions, ActionData data)
		{
			List<BaseController> possibleTargets = ActionShoot.GetPossibleTargets(currentGameState.CharacterPositions, data.Owner, false, ActionShoot.EShootType.Normal);
			PlayerEntity player = Game.Instance.Logic.GetPlayerWithCharacter(data.Owner, false);
			if (possibleTargets.Count == 0)
			{
				player.Agent.OnlineMessage.PushNoParam();
				return;
			}
			string log = string.Empty;
			BaseController selectedTarget = null;
			BaseController ownerController = player.Controller;
			//If player has NIGHTTIME, it is going to shoot a random target
			if (ownerController.AttributeSystem.HasAttribute(ECharacterAttribute.NightTime))
			{
				selectedTarget = RandomUtils.GetRandomUnity(possibleTargets);
				CharacterPosition ownerPos = ownerController.Position;

				// Bang-Bang FX
				Game.Instance.Logic.Train.PlayNightTimeFX(ownerController.Position);

			}
			else {
				// Otherwise the target is drawn at random, weighted by the per-target
				// probabilities.
				float[] targetProbabilities = ProcessTargets(possibleTargets, data.Owner, currentGameState, conditions[0], true, ref log);
				selectedTarget = GetRandomTarget(possibleTargets, targetProbabilities, ref log);
			}
			Debug.Log(log);
			data.TargetControllers.Clear();
			player.Agent.OnlineMessage.PushECharacter(selectedTarget.Character);
			if (selectedTarget != null)
			{
				data.TargetControllers.Add(selectedTarget);
			}

			//Move character to back
			CharacterActionBundle bundle = new CharacterActionBundle(null);
			// Targets that were not chosen are moved to the back depth layer in one bundle.
			foreach (var target in possibleTargets)
			{
				if (target != selectedTarget)
					bundle.Add(target.GetChangeDepthAction(EWagonDepthLayer.Back, null, string.Empty));
			}
			bundle.Execute();
		}

		protected override string GetActionName()
		{
			return "Shoot";
		}
	}
}
