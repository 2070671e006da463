using System;
using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Entry point of the AI action choices: finds the evaluator of an action type and hands it the
	/// condition table of that type.
	/// </summary>
	public static class ActionEvaluator
	{
		private static Dictionary<EActionType, BaseActionEvaluator> m_evaluators;

		/// <summary>
		/// One row per Conditions member for each action type.
		/// </summary>
		private static Dictionary<EActionType, AICondition[][]> m_conditions;

		public static void Initialize()
		{
			m_evaluators = new Dictionary<EActionType, BaseActionEvaluator>
			{
				{ EActionType.Move, new ActionMoveEvaluator() },
				{ EActionType.Climb, new ActionClimbEvaluator() },
				{ EActionType.Shoot, new ActionShootEvaluator() },
				{ EActionType.ShootVolleyGun, new ActionShootVolleyGunEvaluator() },
				{ EActionType.ShootGatlingGun, new ActionShootGatlingGunEvaluator() },
				{ EActionType.Punch, new ActionPunchEvaluator() },
				{ EActionType.Loot, new ActionLootEvaluator() },
				{ EActionType.MoveSheriff, new ActionMoveMarshalEvaluator() },
			};

			int lRowCount = Enum.GetValues(typeof(Conditions)).Length;
			m_conditions = new Dictionary<EActionType, AICondition[][]>();
			foreach (EActionType lActionType in m_evaluators.Keys)
			{
				AICondition[][] lRows = new AICondition[lRowCount][];
				for (int i = 0; i < lRowCount; i++)
				{
					lRows[i] = new AICondition[0];
				}
				m_conditions[lActionType] = lRows;
			}
		}

		/// <summary>
		/// The states that may follow aPredicate once aExecutor plays aAction. An action with no
		/// evaluator leaves the state as it is.
		/// </summary>
		public static List<AIGameState> CreatePredicateForMove(ECharacter aExecutor, AIGameState aPredicate, EActionType aAction)
		{
			BaseActionEvaluator lEvaluator;
			if (!m_evaluators.TryGetValue(aAction, out lEvaluator))
			{
				AIGameState lState = new AIGameState();
				lState.Copy(aPredicate);
				lState.Probability = 1;
				lState.SetCombinedProbability(aPredicate);
				return new List<AIGameState> { lState };
			}
			return lEvaluator.EvaluatePossiblesStates(aExecutor, aPredicate, m_conditions[aAction]);
		}

		/// <summary>
		/// Fills the targets of aData with the best choice against the actual game state.
		/// </summary>
		public static void SetupAction(ActionData aData, ECharacter aExecutioner)
		{
			BaseActionEvaluator lEvaluator;
			if (!m_evaluators.TryGetValue(aData.ActionType, out lEvaluator))
			{
				return;
			}
			AIGameState lState = new AIGameState();
			lState.CopyActualGameState(aExecutioner);
			lEvaluator.SetupActionWithBestMove(lState, m_conditions[aData.ActionType], aData);
		}
	}
}
