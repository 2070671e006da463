/*
 * Handles volley-gun shots for the AI. Evaluation scores targets found with the Normal shoot type
 * and adds three bullets per branch. Setup instead uses the VolleyGun target lists. It draws the
 * first target by weight, then fills the remaining slots at random from targets on the same side
 * of the shooter. Each chosen character is pushed as an online message.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;
using System.Linq;
using BelmeZa.Debug;

namespace com.garrarel.coltexpress
{
	public class ActionShootVolleyGunEvaluator : BaseActionEvaluator
	{
		public ActionShootVolleyGunEvaluator()
		{
		}
		public override List<AIGameState> EvaluatePossiblesStates(ECharacter executor, AIGameState predicate, AICondition[][] conditions)
		{
			List<BaseController> possibleTargets = ActionShoot.GetPossibleTargets(predicate.CharacterPositions, executor, false, ActionShoot.EShootType.Normal);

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
				newState.Probability = processedAllTargetProbabilities[i];
				newState.SetCombinedProbability(predicate);
				// Three bullets are added at once, capped at 6. For example, 4 becomes 6, not 7.
				newState.BulletShotByCharacter[executor] = Mathf.Min(6, newState.BulletShotByCharacter[executor] + 3); //VOLLEYGUN
				returnedStates.Add(newState);
			}
			return returnedStates;
		}

		public override void SetupActionWithBestMove(AIGameState currentGameState, AICondition[][] conditions, ActionData data)
		{
			List<BaseController> possibleTargets = ActionShoot.GetPossibleTargets(currentGameState.CharacterPositions, data.Owner, false, ActionShoot.EShootType.VolleyGun);
			AgentEntity agent = Game.Instance.Logic.GetPlayerWithCharacter(data.Owner, false).Agent;
			if (possibleTargets.Count == 0)
			{
				agent.OnlineMessage.PushNoParam();
				return;
			}
			string log = string.Empty;
			float[] targetProbabilities = ProcessTargets(possibleTargets, data.Owner, currentGameState, conditions[0], true, ref log);
			int bulletCount = Mathf.Min(Game.Instance.Logic.GetPlayerWithCharacter(data.Owner, false).Data.BulletsLeft, 3);
			BaseController selectedTarget = GetRandomTarget(possibleTargets, targetProbabilities, ref log);
			data.TargetCharacters.Add(selectedTarget == null ? ECharacter.None : selectedTarget.Character);
			// The second query passes true, so the pool for the extra targets can differ from the
			// list the first target was drawn from.
			possibleTargets = ActionShoot.GetPossibleTargets(currentGameState.CharacterPositions, data.Owner, true, ActionShoot.EShootType.VolleyGun);
			SelectOtherVolleygunTargets(data, possibleTargets, selectedTarget.Character);
			foreach (var character in data.TargetCharacters)
			{
				agent.OnlineMessage.PushECharacter(character);
			}
			Debug.Log(log);

		}

		/// <summary>
		/// Appends targets to aData.TargetCharacters until it holds min(BulletsLeft, 3) entries.
		/// </summary>
		private void SelectOtherVolleygunTargets(ActionData aData, List<BaseController> availableTargets, ECharacter aTarget)
		{
			PlayerEntity player = Game.Instance.Logic.GetPlayerWithCharacter(aData.Owner, false);
			DesperadoController targetController = Game.Instance.Logic.Desperados[aTarget];


			availableTargets = availableTargets.Where(t => !aData.TargetCharacters.Contains(t.Character)).ToList();

			// A target counts as left only when its wagon index is lower than the shooter's. The
			// same wagon and wagons to the right share the other side.
			bool targetIsToTheLeft = targetController.Position.WagonIndex < player.Controller.Position.WagonIndex;
			availableTargets = availableTargets.Where(t => targetIsToTheLeft == (t.Position.WagonIndex < player.Controller.Position.WagonIndex)).ToList();

			int bulletCount = Mathf.Min(Game.Instance.Logic.GetPlayerWithCharacter(aData.Owner, false).Data.BulletsLeft, 3);
			while (aData.TargetCharacters.Count < bulletCount)
			{
				if (availableTargets.Count > 0)
				{
					// Extra targets are drawn uniformly, with no weighting, and each pick is
					// removed from the pool.
					int rnd = Random.Range(0, availableTargets.Count);
					aData.TargetCharacters.Add(availableTargets[rnd].Character);
					availableTargets.RemoveAt(rnd);
				}
				else
				{
					// Once the pool runs out, it is refilled with the characters already chosen,
					// so a character can be hit more than once.
					foreach (var character in aData.TargetCharacters)
					{
						availableTargets.Add(Game.Instance.Logic.Desperados[character]);
					}
				}
			}
		}

		protected override string GetActionName()
		{
			return "Shoot";
		}
	}
}
