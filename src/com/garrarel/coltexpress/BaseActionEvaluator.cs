/*
 * Base for the AI action evaluators. Subclasses implement state branching and live move setup, and
 * share the weighting and selection helpers. ProcessTargets turns condition scores into normalized
 * probabilities. GetRandomTarget and GetBestProbTarget then pick from the target list using those
 * same probabilities.
 */
using System;
using System.Collections.Generic;
using BelmeZa;
using System.Linq;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	public abstract class BaseActionEvaluator
	{
		public abstract List<AIGameState> EvaluatePossiblesStates(ECharacter executor, AIGameState predicate, AICondition[][] conditions);
		public abstract void SetupActionWithBestMove(AIGameState currentGameState, AICondition[][] conditions, ActionData data);
		protected abstract string GetActionName();


		protected BaseActionEvaluator()
		{
		}

		/// <summary>
		/// Each target's weight is the agent's base weight plus the sum of every matching
		/// condition's score. Weights are then trimmed and divided by the sum of the positive
		/// weights.
		/// </summary>
		protected float[] ProcessTargets<T>(List<T> targets, ECharacter executor, AIGameState state, AICondition[] conditions, bool aLogResult, ref string aLog)
		{
			float[] behaviorWeights = new float[targets.Count];
			PlayerEntity player = Game.Instance.Logic.GetPlayerWithCharacter(state.Owner, false);
			// With no player for the state's owner, every probability stays 0.
			if (player == null)
			{
				return behaviorWeights;
			}
			AgentEntity agent = player.Agent;
			IAIParams agentParams = agent as IAIParams;
			if(agentParams == null)
				Debug.LogError("ProcessTargets - Cannot get param from agent. Invalid agent type. Base weight set to 30");
			for (int i = 0; i < targets.Count; i++)
			{
				// Agents that do not implement IAIParams fall back to a base weight of 30, and no
				// trimming is done for them.
				int actionWeight = (agentParams == null ? 30 : agentParams.BaseActionWeight);
				int value = actionWeight;
				foreach (AICondition cond in conditions)
				{
					// Conditions of a different target type are logged as errors and contribute
					// nothing.
					AIActionCondition<T> condition = cond as AIActionCondition<T>;
					if (condition == null)
					{
						Debug.LogError("ActionPunchEvaluator - ProcessTargets - Cannot cast condition to AIActionConditionOnCharacter");
						continue;
					}
					int val = condition.Evaluate(state, executor, targets[i]);
					value += val;
				}
				behaviorWeights[i] = value;
			}
			// Weights below percent × maximum are zeroed before the total is taken, so the
			// remaining probabilities sum to 1. For example, weights 10, 40 and 50
			// at 0.5 become 0, about 0.44 and about 0.56.
			if (agentParams != null)
				EliminateSmallerWeight(behaviorWeights, agentParams.RandomizerSelectionPercent); //based on higher weight elemenet
			// Each positive weight is truncated to int before summing. Negative weights are
			// excluded from the total but still get scaled below.
			int totalValue = 0;
			foreach (float w in behaviorWeights)
				if (w > 0f) totalValue += (int)w;
			//If total == 0, all probs = 0, else, set probability as value/total
			float inverseTotal = totalValue == 0 ? 0f : 1f / totalValue;
			for (int i = 0; i < behaviorWeights.Length; i++)
			{
				behaviorWeights[i] *= inverseTotal;
			}
			return behaviorWeights;
		}

		private void EliminateSmallerWeight(float[] weights, float percent)
		{
			// Arrays of length 0 or 1 are left unchanged.
			if (weights.Length <= 1)
				return;
			float biggestElem = weights.Max();
			float smallAllowedElem = biggestElem * percent;
			for (int i = 0; i < weights.Length; i++)
			{
				// A weight exactly equal to the threshold is kept.
				if (weights[i] < smallAllowedElem)
					weights[i] = 0f;
			}
		}

		/// <summary>
		/// Returns default(T) for an empty list.
		/// </summary>
		protected T GetRandomTarget<T>(List<T> targets, float[] probability, ref string aLog)
		{
			if (targets.Count == 0)
			{
				return default(T);
			}
			T[] allTargets = targets.ToArray();
			// Array.Sort sorts the caller's probability array ascending in place, and reorders the
			// targets to match.
			Array.Sort(probability, allTargets);
			float rand = UnityRandom.Value.NextFloat();
			float count = 0;
			for (int i = 0; i < probability.Length; i++)
			{
				float val = probability[i];
				if (val <= 0f)
					continue;
				// The draw is compared with running sums. For example, sorted probabilities 0.2,
				// 0.3 and 0.5 with a draw of 0.4 give sums 0.2 and then 0.5, so the 0.3 target is
				// picked.
				count += val;
				if (rand < count)
				{
					return allTargets[i];
				}
			}
			// If no running sum exceeds the draw, the lowest-probability target is returned.
			return allTargets[0];
		}

		protected T GetBestProbTarget<T>(List<T> targets, float[] probability, ref string aLog)
		{
			if (targets.Count == 0)
				return default(T);
			T[] allTargets = targets.ToArray();
			Array.Sort(probability, allTargets);
			// After the ascending sort, the last element is the target with the highest
			// probability.
			return allTargets[allTargets.Length-1];
		}
	}
}
