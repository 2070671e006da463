/*
 * Gatling-gun shooting has no choices for the AI to weigh. Evaluation yields one copied state with
 * certainty, and setup pushes only a NoParam message, with no target.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;
using BelmeZa.Debug;

namespace com.garrarel.coltexpress
{
	public class ActionShootGatlingGunEvaluator : BaseActionEvaluator
	{
		public ActionShootGatlingGunEvaluator()
		{
		}

		public override List<AIGameState> EvaluatePossiblesStates(ECharacter executor, AIGameState predicate, AICondition[][] conditions)
		{
			List<AIGameState> returnedStates = new List<AIGameState>();
			AIGameState newState = new AIGameState();
			newState.Copy(predicate);
			// A probability of 1 means the combined probability of this branch carries over from
			// the predicate.
			newState.Probability = 1f;
			newState.SetCombinedProbability(predicate);
			returnedStates.Add(newState);
			return returnedStates;
		}

		public override void SetupActionWithBestMove(AIGameState currentGameState, AICondition[][] conditions, ActionData data)
		{
			PlayerEntity player = Game.Instance.Logic.GetPlayerWithCharacter(data.Owner, false);
			AgentEntity agent = player.Agent;
			agent.OnlineMessage.PushNoParam();
		}

		protected override string GetActionName()
		{
			return "Shoot Gatling Gun";
		}
	}
}
