/*
 * Builds a table of weighted AI conditions for each action type and routes the AI's action queries
 * through it. Initialize registers one evaluator per supported action type, then sorts the entries
 * of every condition template into one of five rows for that action, checking that each condition
 * can score the target kind of its row. CreatePredicateForMove and SetupAction look up the
 * evaluator and rows of an action type and hand them on. Both read the dictionaries that
 * Initialize fills, so Initialize must run first. An action type with no evaluator gets an
 * unchanged copy of the state, or no setup at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garrarel.coltexpress.templates.AI.Condition;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Entry point of the AI action choices: finds the evaluator of an action type and hands it the
	/// condition table of that type.
	/// </summary>
	public static class ActionEvaluator
	{
		/// <summary>
		/// Its keys are also the only action types that get a condition table, so a template for
		/// any other action type is skipped.
		/// </summary>
		private static Dictionary<EActionType, BaseActionEvaluator> m_evaluators;

		/// <summary>
		/// One row per Conditions member for each action type.
		/// </summary>
		private static Dictionary<EActionType, AICondition[][]> m_conditions;

		/// <summary>
		/// What each Conditions row scores, one entry per Conditions member: the evaluators hand
		/// their rows targets of these kinds.
		/// </summary>
		private static readonly Type[] ROW_TARGETS = { typeof(BaseController), typeof(ELootType), typeof(CharacterPosition), typeof(CharacterPosition), typeof(CharacterPosition) };

		/// <summary>
		/// Builds the evaluators and their condition tables from the TAICondition templates.
		/// </summary>
		public static void Initialize()
		{
			// Reads every TAICondition template from the template manager; the overload below does
			// the work, so a list can also be passed in directly.
			Initialize(BelmeZa.MonoSingleton<TemplateManager>.Instance.GetTemplateListByType<TAICondition>());
		}

		/// <summary>
		/// Rebuilds both dictionaries on every call, replacing earlier tables. A null list leaves
		/// every action type with five empty rows. A bad row or mismatched condition throws after
		/// m_evaluators has been replaced but before m_conditions is, so m_conditions keeps its
		/// previous value.
		/// </summary>
		public static void Initialize(List<TAICondition> aTemplates)
		{
			// Eight action types get an evaluator; MoveSheriff is scored by the marshal evaluator.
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

			// The row count follows ROW_TARGETS, five entries, so adding a target kind there adds
			// a row to every action's table.
			int lRowCount = ROW_TARGETS.Length;
			// Rows are built as lists so templates can append to them in any order; they become
			// arrays at the end.
			Dictionary<EActionType, List<AICondition>[]> lTables = new Dictionary<EActionType, List<AICondition>[]>();
			foreach (EActionType lActionType in m_evaluators.Keys)
			{
				// Every registered action type gets all rows, empty ones included, so an evaluator
				// can index any row without a null check.
				lTables[lActionType] = new List<AICondition>[lRowCount];
				for (int i = 0; i < lRowCount; i++)
				{
					lTables[lActionType][i] = new List<AICondition>();
				}
			}

			if (aTemplates != null)
			{
				foreach (TAICondition lTemplate in aTemplates)
				{
					List<AICondition>[] lRows;
					// The stored int actionType is cast to EActionType; a template with no
					// condition list, or whose type has no evaluator, is skipped without an error.
					if (lTemplate.actionConditions == null || !lTables.TryGetValue((EActionType)lTemplate.actionType, out lRows))
					{
						continue;
					}
					foreach (AIActionConditionData lData in lTemplate.actionConditions)
					{
						// Rows run from 0 to 4; for example, row 5 or -1 throws, naming the
						// template Id.
						if (lData.row < 0 || lData.row >= lRowCount)
						{
							throw new ArgumentOutOfRangeException("row", lData.row, "AI action condition row unknown in " + lTemplate.Id);
						}
						// The template's weight goes into the condition; an id that
						// CreateCondition does not know throws from there.
						AICondition lCondition = CreateCondition(lData.weight, (EAIActionCondition)lData.condition);
						// Closes AIActionCondition<> over the row's target type and checks that
						// the condition is an instance of it. For example, a condition in row 1
						// must be an AIActionCondition<ELootType>, and one in rows 2 to 4 an
						// AIActionCondition<CharacterPosition>.
						if (!typeof(AIActionCondition<>).MakeGenericType(ROW_TARGETS[lData.row]).IsInstanceOfType(lCondition))
						{
							throw new ArgumentException("AI action condition " + (EAIActionCondition)lData.condition + " cannot score the row " + (Conditions)lData.row + " in " + lTemplate.Id);
						}
						// Conditions keep template order within a row, and nothing removes
						// duplicates, so a condition listed twice is scored twice.
						lRows[lData.row].Add(lCondition);
					}
				}
			}

			// The finished table is assigned only after every template has passed its checks.
			m_conditions = new Dictionary<EActionType, AICondition[][]>();
			foreach (KeyValuePair<EActionType, List<AICondition>[]> lTable in lTables)
			{
				// Each row list becomes an array in the same order, and the outer array keeps the
				// row indices that the templates used.
				m_conditions[lTable.Key] = lTable.Value.Select(x => x.ToArray()).ToArray();
			}
		}

		/// <summary>
		/// Maps each target condition id to its condition object; the row the data puts it in
		/// must ask for the object's target kind (a character, a loot type or a position).
		/// </summary>
		private static AICondition CreateCondition(int aWeight, EAIActionCondition aCondition)
		{
			// Several ids share a class and differ only in the loot type, ability, game style,
			// layer or flag passed with the weight; the loot-condition ids named PerLootItem pass
			// true as the flag, and the others pass false.
			switch (aCondition)
			{
				case EAIActionCondition.PowerfulShot_TargetOnLastWagon:
					// The ability passed is ECharacterAttribute.PowerfullShot, spelled as in that
					// enum.
					return new ConditionActionTargetOnLastWagonAndHasAbility(aWeight, ECharacterAttribute.PowerfullShot);
				case EAIActionCondition.TargetHasShotExecutant:
					return new ConditionActionTargetHasShotExecutioner(aWeight);
				case EAIActionCondition.TargetHasBriefcase:
					return new ConditionActionCharacterTargetHasLoot(aWeight, ELootType.Briefcase, false);
				case EAIActionCondition.TargetHasGem:
					return new ConditionActionCharacterTargetHasLoot(aWeight, ELootType.Gem, false);
				case EAIActionCondition.TargetHasPurse:
					return new ConditionActionCharacterTargetHasLoot(aWeight, ELootType.Pouch, false);
				case EAIActionCondition.Roof_TargetDistanceFromExecutant:
					return new ConditionActionTargetDistanceFromExecutant(aWeight);
				case EAIActionCondition.Roof_PowerfulShot_TargetIsAdjacent:
					return new ConditionActionTargetIsAdjacentAndExecutantHasAbility(aWeight, ECharacterAttribute.PowerfullShot);
				case EAIActionCondition.TargetWagonHasGem_PerLootItem:
					return new ConditionActionTargetWagonHasLootType(aWeight, ELootType.Gem, true);
				case EAIActionCondition.TargetWagonHasPurse_PerLootItem:
					return new ConditionActionTargetWagonHasLootType(aWeight, ELootType.Pouch, true);
				case EAIActionCondition.TargetWagonHasBriefcase_PerLootItem:
					return new ConditionActionTargetWagonHasLootType(aWeight, ELootType.Briefcase, true);
				// Both ids build the same marshal condition, given only the weight.
				case EAIActionCondition.Roof_TargetWagonHasMarshalAndHasMashalCard:
				case EAIActionCondition.TargetWagonHasMarshal:
					return new ConditionActionTargetWagonHasMarshal(aWeight);
				case EAIActionCondition.ChooseAnotherTarget_TargetWagonHasTwoOrMoreOpponent:
					return new ConditionActionHasAttributeAndWagonHasTwoOrMoreOpponent(aWeight, ECharacterAttribute.ChooseAnotherTarget);
				case EAIActionCondition.Looter_TargetWagonHasLoot:
					return new ConditionActionHasGameStyleAndWagonHasLoot(aWeight, EAIGameStyle.Looter);
				case EAIActionCondition.Inside_TargetWagonHasMarshal:
					return new ConditionActionInsideAndTargetWagonHasMarshal(aWeight);
				case EAIActionCondition.Brawler_TargetWagonHasSameFloorOpponent:
					return new ConditionActionHasGameStyleAndTargetPosHasOpponent(aWeight, EAIGameStyle.Brawler);
				case EAIActionCondition.Inside_MarshalAdjacentToTargetWagon:
					return new ConditionActionInsideAndMarshalAdjacentToTargetWagon(aWeight);
				case EAIActionCondition.TargetLootIsBriefcase:
					return new ConditionActionLootTargetIsOfType(aWeight, ELootType.Briefcase);
				case EAIActionCondition.TargetLootIsGem:
					return new ConditionActionLootTargetIsOfType(aWeight, ELootType.Gem);
				case EAIActionCondition.TargetLootIsPurse:
					return new ConditionActionLootTargetIsOfType(aWeight, ELootType.Pouch);
				case EAIActionCondition.PunchAndLoot_TargetLootIsPurse:
					return new ConditionActionLootTargetIsOfTypeAndHasAbility(aWeight, ELootType.Pouch, ECharacterAttribute.PunchAndLoot);
				case EAIActionCondition.TargetWagonHasNoLoot:
					return new ConditionActionTargetWagonHasNoLoot(aWeight);
				case EAIActionCondition.TargetWagonHasBriefcaseAndNoMarshal:
					return new ConditionActionTargetWagonHasLootTypeButNoMarshal(aWeight, ELootType.Briefcase);
				case EAIActionCondition.TargetWagonHasOpponent:
					return new ConditionActionTargetWagonHasOpponent(aWeight, false);
				// Both per-opponent ids build the same condition with the flag set to true;
				// TargetWagonHasOpponent above passes false.
				case EAIActionCondition.WagonHasOpponent_PerOpponent:
				case EAIActionCondition.TargetWagonHasMultipleOpponent_PerOpponent:
					return new ConditionActionTargetWagonHasOpponent(aWeight, true);
				case EAIActionCondition.TargetWagonHasExecutant:
					return new ConditionActionTargetWagonHasExecutioner(aWeight, EWagonHeightLayer.Both);
				// This id fixes the loot type to Briefcase and the layer to Inside.
				case EAIActionCondition.TargetWagonHasLootAndOpponentInRange:
					return new ConditionActionTargetWagonHasLootTypeAndOpponentInRange(aWeight, ELootType.Briefcase, EWagonHeightLayer.Inside);
				case EAIActionCondition.ExecutantOnTopAndClimbIsNext:
					return new ConditionActionTargetWagonHasExecutorOnRoofAndClimbIsNext(aWeight);
				case EAIActionCondition.TargetHasGem_PerLootItem:
					return new ConditionActionCharacterTargetHasLoot(aWeight, ELootType.Gem, true);
				case EAIActionCondition.TargetHasBriefcase_PerLootItem:
					return new ConditionActionCharacterTargetHasLoot(aWeight, ELootType.Briefcase, true);
				case EAIActionCondition.TargetHasPurse_PerLootItem:
					return new ConditionActionCharacterTargetHasLoot(aWeight, ELootType.Pouch, true);
				// The prototype ids use ELootType.VolleyGun as their loot type.
				case EAIActionCondition.TargetLootIsPrototype:
					return new ConditionActionLootTargetIsOfType(aWeight, ELootType.VolleyGun);
				case EAIActionCondition.TargetWagonHasPrototye:
					return new ConditionActionTargetWagonHasLootType(aWeight, ELootType.VolleyGun, false);
				case EAIActionCondition.TargetWagonHasOpponentWithPrototype:
					return new ConditionActionMoveTargetHasOpponentWithLootType(aWeight, ELootType.VolleyGun);
				case EAIActionCondition.TargetHasPrototype:
					return new ConditionActionCharacterTargetHasLoot(aWeight, ELootType.VolleyGun, false);
				case EAIActionCondition.TargetLootIsAmulet:
					return new ConditionActionLootTargetIsOfType(aWeight, ELootType.Amulet);
				case EAIActionCondition.TargetWagonHasOpponentWithAmulet:
					return new ConditionActionMoveTargetHasOpponentWithLootType(aWeight, ELootType.Amulet);
				case EAIActionCondition.Loot_HasAmuletAndGems:
					return new ConditionActionLootTargetIsAmuletAndExecutantHasGems(aWeight);
				case EAIActionCondition.Brawler_TargetWagonHasPrototype:
					return new ConditionActionTargetWagonHasLootTypeAndExecutantHasGameStyle(aWeight, ELootType.VolleyGun, false, EAIGameStyle.Brawler);
				case EAIActionCondition.Brawler_TargetLootIsPrototype:
					return new ConditionActionLootTargetIsPrototypeAndExecutantisBrawler(aWeight, EAIGameStyle.Brawler);
				// The dynamite ids pass a limit of 2 turns; the Inside and Roof variants differ
				// only in the layer they pass.
				case EAIActionCondition.Inside_2TurnLeftAndTargetWagonHasDynamite:
					return new ConditionActionXOrLessTurnLeftAndTargetWagonHasDynamiteAndExecutantIsOnFloor(aWeight, ELootType.Dynamite, EWagonHeightLayer.Inside, 2);
				case EAIActionCondition.Inside_2TurnLeftAndWagonAdjacentToTargetHasDynamite:
					return new ConditionActionXOrLessTurnLeftAndTargetAdjacentWagonHasDynamiteAndExecutantIsOnFloor(aWeight, ELootType.Dynamite, EWagonHeightLayer.Inside, 2);
				case EAIActionCondition.Roof_2TurnLeftAndTargetWagonHasDynamite:
					return new ConditionActionXOrLessTurnLeftAndTargetWagonHasDynamiteAndExecutantIsOnFloor(aWeight, ELootType.Dynamite, EWagonHeightLayer.Roof, 2);
				case EAIActionCondition.TwoTurnLeftAndTargetLootIsDynamite:
					return new ConditionLootTargetIsOfTypeAndXOrLessTurnLeft(aWeight, ELootType.Dynamite, 2);
				case EAIActionCondition.TargetWagonIfOffTrain:
					return new ConditionActionTargetIsOffTrain(aWeight);
				case EAIActionCondition.TargetIsEndWagon:
					return new ConditionActionTargetIsEndCarAndCanBeKnockOff(aWeight);
				case EAIActionCondition.TargetPosHasFlame:
					return new ConditionActionTargetPosHasFlame(aWeight);
				case EAIActionCondition.CharacterTargetIsDeputy:
					return new ConditionActionCharacterTargetIsDeputy(aWeight);
				case EAIActionCondition.UnhookWagon_Last2TurnsAndTargetIsLastWagon:
					return new ConditionActionTargetIsLastWagonAndUnhookWagonAndLastTwoTurns(aWeight);
				case EAIActionCondition.UnhookWagon_TargetWagonIsLeftOfMarshal:
					return new ConditionActionTargetWagonLeftOfMarshalAndUnhookEvent(aWeight);
				case EAIActionCondition.TargetWagonIsFlatBed:
					return new ConditionActionTargetWagonIsFlatbet(aWeight);
				case EAIActionCondition.TargetWagonHasGatlingGun:
					return new ConditionActionTargetWagonHasGatlingGun(aWeight);
				case EAIActionCondition.AtGatlingGunAndTargetWagonHasOpponentAndNoGatlingGun:
					return new ConditionActionExecutantAtGatlingAndTargetHasOpponentAndGatling(aWeight);
				case EAIActionCondition.IsLeaderAndTargetWagonHasNoOpponent:
					return new ConditionActionIsLeaderAndTargetWagonHasNoOpponent(aWeight);
				case EAIActionCondition.CharacterTargetIsLeader:
					return new ConditionActionTargetCharacterIsLeader(aWeight);
				case EAIActionCondition.TargetWagonHasLeader:
					return new ConditionActionTargetWagonHasLeader(aWeight);
				case EAIActionCondition.IsLeaderAndTargetLootIsAmulet:
					return new ConditionActionTargetLootIsOfTypeAndExecutantIsLeader(aWeight, ELootType.Amulet);
				case EAIActionCondition.TargetWagonHasGem:
					return new ConditionActionTargetWagonHasLootType(aWeight, ELootType.Gem, false);
				case EAIActionCondition.TargetWagonHasPurse:
					return new ConditionActionTargetWagonHasLootType(aWeight, ELootType.Pouch, false);
				case EAIActionCondition.TargetWagonHasBriefcase:
					return new ConditionActionTargetWagonHasLootType(aWeight, ELootType.Briefcase, false);
				case EAIActionCondition.IsLeaderAndTargetLootIsDynamite:
					return new ConditionActionTargetLootIsOfTypeAndExecutantIsLeader(aWeight, ELootType.Dynamite);
				case EAIActionCondition.Story_TargetLootIsDynamite:
					// The Story variant adds EGameMode.Story as an extra argument to the same
					// class as the other loot-type ids.
					return new ConditionActionLootTargetIsOfType(aWeight, ELootType.Dynamite, EGameMode.Story);
				case EAIActionCondition.Story_DjangoChapter3_TargetTowardLocomotive:
					return new ConditionActionTargetPosIsCloserToLocomotiveThanExecutantAndDjangoChapter3(aWeight);
				case EAIActionCondition.TargetWagonIsInverseDirAsLastMove:
					return new ConditionActionTargetWagonIsInverseDirAsLastMove(aWeight);
				default:
					// Any id not listed, such as an int from a template that lies outside the
					// cases, throws, and Initialize lets the exception propagate.
					throw new ArgumentOutOfRangeException("aCondition", aCondition, "AI action condition unknown");
			}
		}

		/// <summary>
		/// The states that may follow aPredicate once aExecutor plays aAction. An action with no
		/// evaluator leaves the state as it is.
		/// </summary>
		public static List<AIGameState> CreatePredicateForMove(ECharacter aExecutor, AIGameState aPredicate, EActionType aAction)
		{
			BaseActionEvaluator lEvaluator;
			// Without an evaluator, the single outcome is a copy of aPredicate with Probability 1,
			// combined with aPredicate's probability, so the search gets one certain branch.
			if (!m_evaluators.TryGetValue(aAction, out lEvaluator))
			{
				AIGameState lState = new AIGameState();
				lState.Copy(aPredicate);
				lState.Probability = 1;
				lState.SetCombinedProbability(aPredicate);
				return new List<AIGameState> { lState };
			}
			// m_conditions has a key for every evaluator key, so this lookup succeeds whenever an
			// evaluator was found.
			return lEvaluator.EvaluatePossiblesStates(aExecutor, aPredicate, m_conditions[aAction]);
		}

		/// <summary>
		/// Fills the targets of aData with the best choice against the actual game state.
		/// </summary>
		public static void SetupAction(ActionData aData, ECharacter aExecutioner)
		{
			BaseActionEvaluator lEvaluator;
			// An action type with no evaluator leaves aData untouched.
			if (!m_evaluators.TryGetValue(aData.ActionType, out lEvaluator))
			{
				return;
			}
			// The evaluator works on a fresh snapshot of the live game seen from aExecutioner, not
			// on a predicted state, and writes its choice into aData.
			AIGameState lState = new AIGameState();
			lState.CopyActualGameState(aExecutioner);
			lEvaluator.SetupActionWithBestMove(lState, m_conditions[aData.ActionType], aData);
		}
	}
}
