/*
 * Collects the owners of Bullet cards found in the executioner's hand, deck and discard, then
 * scores Weight if any of those owners is a current shoot target; a missing player or position
 * gives 0.
 */
using System.Collections.Generic;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ConditionWasShotByTarget : AICardCondition
	{
		public ConditionWasShotByTarget(int weight) : base(weight)
		{
		}

		/// <summary>
		/// Scores when one of the executioner's shoot targets owns a bullet card in the
		/// executioner's hand, deck or discard.
		/// </summary>
		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			PlayerEntity player = MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executioner, false);
			if (player == null || state.CharacterPositions[executioner] == null)
			{
				return 0;
			}
			// A HashSet keeps each owner once however many of their bullets are held, and makes
			// the target lookup below direct.
			HashSet<ECharacter> shooters = new HashSet<ECharacter>();
			AddShooters(shooters, player.Hand.GetCopyOfCards());
			AddShooters(shooters, player.Deck.GetCards());
			AddShooters(shooters, player.Data.Discard.GetCards());
			// No foreign bullets anywhere means no possible match, so the shoot-target search is
			// skipped.
			if (shooters.Count == 0)
			{
				return 0;
			}
			List<BaseController> targets = ActionShoot.GetPossibleTargets(state.CharacterPositions, executioner);
			for (int i = 0; i < targets.Count; i++)
			{
				if (shooters.Contains(targets[i].Character))
				{
					return Weight;
				}
			}
			return 0;
		}

		private static void AddShooters(HashSet<ECharacter> shooters, IEnumerable<ActionData> cards)
		{
			foreach (ActionData card in cards)
			{
				// Bullet cards owned by ECharacter.None are left out, so they never match a
				// target.
				if (card.ActionType == EActionType.Bullet && card.Owner != ECharacter.None)
				{
					shooters.Add(card.Owner);
				}
			}
		}
	}
}
