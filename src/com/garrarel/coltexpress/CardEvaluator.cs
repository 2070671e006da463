/*
 * Ranks the card types an AI player may play and chooses one. Initialize reads every TAICondition
 * template once and builds, for each action type, an array of weighted condition objects through
 * CreateCondition; it must run before EvaluateBestCard, since m_conditions is only assigned there.
 * EvaluateBestCard scores each offered action as the agent's BaseActionWeight plus the sum of its
 * conditions' Evaluate results, keeps the positive scores and sorts them ascending. It then trims
 * those far below the top with TrimList, and either draws cards, takes a top-scoring action
 * through GetBestCard, or rolls a weighted pick through GetBestCardRandom, depending on the
 * agent's IAIParams settings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using com.garrarel.coltexpress.templates.AI.Condition;

namespace com.garrarel.coltexpress
{
	public static class CardEvaluator
	{
		#region Static
		/// <summary>
		/// Shared by all callers, this maps each action type to the conditions whose weights are
		/// summed for it. It is null until Initialize runs, and a second Initialize call replaces
		/// it with a fresh dictionary.
		/// </summary>
		private static Dictionary<EActionType, AICardCondition[]> m_conditions;
		
		public static void Initialize()
		{
			m_conditions = new Dictionary<EActionType, AICardCondition[]>();

			// Each template contributes one array, so the dictionary ends with one entry per
			// distinct action type in the templates; action types with no template score 0 later
			// in GetWeightForAction and are left out of the scored list.
			List<TAICondition> _list = BelmeZa.MonoSingleton<TemplateManager>.Instance.GetTemplateListByType<TAICondition>();
			for (int i = 0; i < _list.Count; i++)
			{
				// The template's raw int fields are cast straight to the enums, so a condition
				// value with no case in CreateCondition reaches its default branch and throws.
				EActionType _actionType = (EActionType) _list[i].actionType;
				var _conditions = _list[i].conditions;
				AICardCondition[] _templateConditions = new AICardCondition[_conditions.Count];
				for (int j = 0; j < _conditions.Count; j++)
				{
					_templateConditions[j] = CreateCondition(_conditions[j].weight, (EAICondition) _conditions[j].condition);
				}

				// The conditions for a duplicate are already built when this check throws, and the
				// dictionary is left holding the entries added so far.
				if (m_conditions.ContainsKey(_actionType))
				{
					throw new NotSupportedException("There is more then one template (TAICondition) with the same action type.");
				}
				else
				{
					m_conditions[_actionType] = _templateConditions;
				}
			}
		}

		/// <summary>
		/// Turns one template entry into its condition object and passes the template weight along.
		/// Several entries share one class and differ only in the extra arguments handed to it,
		/// such as the floor layer, loot type, game style, attribute or action type.
		/// </summary>
		private static AICardCondition CreateCondition(int weight, EAICondition condition)
		{
			switch (condition)
			{
			    case EAICondition.Roof_BriefcaseInWagon:
			        return new ConditionOnRoofAndBriefcaseInWagon(weight);
			    case EAICondition.Roof_OpponentInsideAndPunchInHand:
			        return new ConditionOnRoofWithOpponentInsideAndPunchCardInHand(weight);
			    case EAICondition.Roof_Brawler_OpponentInsideAndPunchInHand:
			        return new ConditionBrawlerOnRoofWithOpponentInsideAndPunchCardInHand(weight);
			    case EAICondition.Roof_MarshaInWagon:
			        return new ConditionOnRoofAndMarshallInWagon(weight);
			    case EAICondition.Roof_MarshalAdjacentWagon:
			        return new ConditionMarshallInAdjacentWagon(weight, EWagonHeightLayer.Roof);
			    // PlayedClimbLast and OnRoofAndPlayedMoveLast build the same class; only the layer
			    // and the action type passed in differ.
			    case EAICondition.PlayedClimbLast:
                    return new ConditionPlayedCardPreviousTurn(weight, EWagonHeightLayer.None, EActionType.Climb);
			    case EAICondition.OnRoofAndPlayedMoveLast:
			        return new ConditionPlayedCardPreviousTurn(weight, EWagonHeightLayer.Roof, EActionType.Move);
			    case EAICondition.Inside_MarshalAdjacentWagon:
			        return new ConditionMarshallInAdjacentWagon(weight, EWagonHeightLayer.Inside);
			    case EAICondition.Inside_ShootUpDown:
			        return new ConditionHasAbility(weight, ECharacterAttribute.ShootUpDown);
			    case EAICondition.Inside_OpponentOnRoofAndPunchInHand:
			        return new ConditionInsideWithOpponentOnRoofAndPunchCardInHand(weight);
			    case EAICondition.Inside_Brawler_OpponentOnRoofAndPunchInHand:
			        return new ConditionBrawlerInsideWithOpponentOnRoofAndHasPunchCard(weight);
                case EAICondition.Inside_Brawler_OpponentOnTrainRoofAndShootInHand:
                    return new ConditionBrawlerInsideAndOpponentOnTrainRoofAndHasShotCard(weight);
			    case EAICondition.Inside_OpponentOnTrainRoofAndShootInHand:
			        return new ConditionInsideAndOpponentTrainRoofAndHasShotCard(weight);
                case EAICondition.IsOnRoof:
                    return new ConditionIsOnFloor(weight, EWagonHeightLayer.Roof);
                case EAICondition.Move_Roof_ChooseAnotherTarget_OtherWagonHasMoreOpponent:
                    return new ConditionMoveOtherRoofInRangeHasTwoOrMoreOpponent(weight, ECharacterAttribute.ChooseAnotherTarget);
                case EAICondition.Move_OtherWagonInRangeHasMoreValue:
                    return new ConditionMoveOtherWagonHasMoreValueAndLootCardInHand(weight);
                case EAICondition.Move_Roof_OtherInsideHasMoreValue:
			        return new ConditionMoveOtherWagonHasMoreValueAndClimbCardInHand(weight, EWagonHeightLayer.Inside);
			    case EAICondition.Move_Looter_OtherWagonInRangeHasMoreValue:
			        return new ConditionLooterMoveOtherWagonHasMoreValueAndLootCardInHand(weight);
			    case EAICondition.Move_OpponentInRangeAndPunchInHand:
			        return new ConditionMoveOpponentInRangeAndPunchInHand(weight);
			    case EAICondition.Move_Brawler_OpponentInRangeAndPunchInHand:
			        return new ConditionBrawlerMoveOpponentInRangeAndPunchInHand(weight);
			    case EAICondition.Move_Inside_MarshalOneOverRange:
			        return new ConditionInsideMarshalOneOverRange(weight);
			    case EAICondition.Inside_LastWagonAndMarhallAdjacent:
			        return new ConditionLastWagonAndMarshalAdjacent(weight);
			    case EAICondition.Inside_NotLastWagonAndMarshallAdjacent:
			        return new ConditionInsideNotLastWagonAndMarshallAdjacent(weight);
			    case EAICondition.NoLoot:
			        return new ConditionNoLoot(weight);
			    // WagonHasPurse, WagonHasGem, WagonHasBriefcase, WagonHasPrototype and
			    // WagonHasAmulet all build ConditionHasLootOfType with EGameMode.None, while
			    // Story_WagonHasDynamite near the end passes EGameMode.Story instead.
			    case EAICondition.WagonHasPurse:
			        return new ConditionHasLootOfType(weight, ELootType.Pouch, EGameMode.None);
			    case EAICondition.WagonHasGem:
			        return new ConditionHasLootOfType(weight, ELootType.Gem, EGameMode.None);
			    case EAICondition.Looter_WagonHasLoots:
			        return new ConditionLooterAndHasLoot(weight);
			    case EAICondition.WagonHasBriefcase:
			        return new ConditionHasLootOfType(weight, ELootType.Briefcase, EGameMode.None);
			    case EAICondition.IsBrawler:
			        return new ConditionHasGameStyle(weight, EAIGameStyle.Brawler);
			    case EAICondition.Punch_OpponentHasBriefcase:
			        return new ConditionPunchOpponentHasLootType(weight, ELootType.Briefcase);
			    case EAICondition.Punch_OpponentHasGem:
			        return new ConditionPunchOpponentHasLootType(weight, ELootType.Gem);
			    case EAICondition.MarshalInAdjacent:
			        return new ConditionMarshallInAdjacentWagon(weight, EWagonHeightLayer.None);
			    case EAICondition.Punch_PunchAndLoot_TargetHasPurse:
			        return new ConditionPunchAndHasAbilityAndOpponentHasLootType(weight, ELootType.Pouch, ECharacterAttribute.PunchAndLoot);
			    case EAICondition.Punch_NoTarget:
			        return new ConditionPunchNoTarget(weight);
			    case EAICondition.MarshallAdjacentToOpponent:
			        return new ConditionMarshallAdjacentToOpponent(weight);
			    case EAICondition.MarshalWithBriefcaseAndOpponentOnTop:
                    return new ConditionMarshalWithLootTypeAndOpponentOnTop(weight, ELootType.Briefcase);
			    case EAICondition.MarshalPenalty:
			        return new ConditionMarshalPenality(weight);
			    case EAICondition.MarshalNextToBriefcaseAndOpponentTopOfBriefcase:
			        return new ConditionMarshalNextToLootAndOpponentOverLoot(weight, ELootType.Briefcase);
			    case EAICondition.NoBulletInHand:
			        return new ConditionNoBulletInHand(weight);
			    case EAICondition.NotEnoughCardForRound:
			        return new ConditionNotEnoughCardForRound(weight);
			    case EAICondition.IsLastTurn:
                    return new ConditionIsLastStep(weight);
			    case EAICondition.NoBulletLeft:
			        return new ConditionNoBulletLeft(weight);
			    case EAICondition.Shoot_Brawler_HasTarget:
			        return new ConditionHasShootTargetsAndIsBrawler(weight);
			    case EAICondition.WasShotByTarget:
			        return new ConditionWasShotByTarget(weight);
			    case EAICondition.Shoot_PowerfullShot_AndTargetOnLastWagon:
			        return new ConditionHasPowerfulShotAndTargetIsOnLastWagon(weight);
			    case EAICondition.Shoot_HasNoTarget:
			        return new ConditionHasNoShootTargets(weight);
			    case EAICondition.WagonHasPrototype:
			        return new ConditionHasLootOfType(weight, ELootType.VolleyGun, EGameMode.None);
			    case EAICondition.Shoot_HasTargetAndPrototye:
			        return new ConditionShootHasTargetsAndPrototype(weight);
			    case EAICondition.Climb_DestHasPrototypeAndLootInHand:
			        return new ConditionClimbDestinationHasLootAndCardInHand(weight, ELootType.VolleyGun, EActionType.Loot);
			    case EAICondition.Punch_OpponentHasPrototye:
			        return new ConditionPunchOpponentHasLootType(weight, ELootType.VolleyGun);
			    case EAICondition.Move_Inside_OpponentInRangeHasPrototye:
			        return new ConditionInsideOpponentInMoveRangeHasLoot(weight, ELootType.VolleyGun);
			    case EAICondition.OpponentInShootRangeHasPrototye:
			        return new ConditionOpponentInShootRangeHasLoot(weight, ELootType.VolleyGun);
			    case EAICondition.Punch_PunchAndLoot_OpponentHasPrototype:
			        return new CondtionPunchTargetHasLootTypeAndExecutantHasAttribute(weight, ELootType.VolleyGun, ECharacterAttribute.PunchAndLoot);
			    case EAICondition.Move_Brawler_WagonInRangeHasPrototype:
			        return new CondtionMoveHasGameStyleAndWagonInRangeHasLootType(weight, ELootType.VolleyGun, EAIGameStyle.Brawler);
			    case EAICondition.Climb_Brawler_PrototypeAtDestAndLootCardInHand:
			        return new CondtionHasGameStyleAndLootIsAtClimbDestinationAndLootInHand(weight, EAIGameStyle.Brawler, ELootType.VolleyGun);
			    case EAICondition.Shoot_Brawler_HasPrototypeAndTargetsAvailable:
			        return new ConditionHasLootTypeAndHasShootTargetsAndIsBrawler(weight);
			    case EAICondition.PowerfulShot_HasPrototype:
			        return new ConditionHasAttributeAndLoot(weight, ECharacterAttribute.PowerfullShot, ELootType.VolleyGun);
			    case EAICondition.OpponentInSameWagonHasAmulet:    
			        return new ConditionOpponentInSameWagonHasLoot(weight, ELootType.Amulet);
			    case EAICondition.Move_HasAmuletPunchCardInHandAndOpponentInRange:
			        return new ConditionHasLootTypeAndOpponentInMoveRangeAndPunchInHand(weight, ELootType.Amulet);
			    case EAICondition.WagonHasAmulet:
			        return new ConditionHasLootOfType(weight, ELootType.Amulet, EGameMode.None);
			    case EAICondition.WagonHasPrototype_AnsIsBrawler:
			        return new ConditionHasLootOfTypeAndExecutantHasGameStyle(weight, ELootType.VolleyGun, EAIGameStyle.Brawler);
			    case EAICondition.Punch_Brawler_OpponentHasPrototype:
			        return new ConditionPunchTargetHasLootTypeAndExecutantHasGameStyle(weight, ELootType.VolleyGun, EAIGameStyle.Brawler);
			    // The dynamite entries in this run all pass a turn count of 2 and the flag true,
			    // and vary only in the layer or the condition class.
			    case EAICondition.Inside_2TurnsOrLessAndDynamiteAdjacent:
                    return new ConditionXTurnLeftWithLootAdjacentAndOnFloor(weight, ELootType.Dynamite, EWagonHeightLayer.Inside, 2, true);
                case EAICondition.Inside_2TurnsOrLessAndDynamiteInSameWagon:
		            return new ConditionXTurnLeftAndLootInSameWagonAndExecutantOnFloor(weight, ELootType.Dynamite, EWagonHeightLayer.Inside, 2, true);
		        case EAICondition.OnRoof_2TurnsOrLessAndDynamiteInSameWagon:
		            return new ConditionXTurnLeftAndLootInSameWagonAndExecutantOnFloor(weight, ELootType.Dynamite, EWagonHeightLayer.Roof, 2, true);
		        case EAICondition.OnRoof_2TurnsOrLessAndDynamiteAdjacent:
		            return new ConditionXTurnLeftWithLootAdjacentAndOnFloor(weight, ELootType.Dynamite, EWagonHeightLayer.Roof, 2, true);
		        case EAICondition.TwoTurnsOrLessAndDynamiteInWagonAndOpponentAdjacent:
		            return new ConditionXTurnLeftWithLootInSameWagonAndOpponentAdjacent(weight, ELootType.Dynamite, 2, true);
		        case EAICondition.Punch_2TurnsOrLessAndDynamiteAdjacentAndTargetAvailable:
		            return new ConditionXTurnLeftAndLootInAdjacentWagonAndPunchTargetAvailable(weight, ELootType.Dynamite, 2, true);
		        case EAICondition.Punch_OnLastCarAndTargetAvailable:
		            return new ConditionPunchOnLastCarAndOpponentKnockOff(weight);
		        case EAICondition.OnLastCarWithOpponent:
                    return new ConditionOnLastCarAndOpponentInWagonAndHasAttribute(weight, ECharacterAttribute.CanBeKickOff);
		        case EAICondition.OnLastCarWith2TurnOrLessWithDynamite:
		            return new ConditionXTurnLeftAndExecutantOnLastCarAndLootInWagonAndHasAttribute(weight, ECharacterAttribute.CanBeKickOff, ELootType.Dynamite, 2, true);
		        case EAICondition.Inside_ExecutantWagonIsInFlames:
		            return new ConditionExecutantOnFloorAndWagonOnFire(weight, EWagonHeightLayer.Inside);
		        case EAICondition.Inside_InEndWagonAndAdjacentToWagonInFlames:
			        return new ConditionInEndWagonAndAdjacentToFlamesAndOnFloor(weight, EWagonHeightLayer.Inside);
			    case EAICondition.Roof_ExecutantWagonIsInFlames:
			        return new ConditionExecutantOnFloorAndWagonOnFire(weight, EWagonHeightLayer.Roof);
			    case EAICondition.Punch_TargetAvailableAndFlameAdjacent:
			        return new ConditionPunchTargetAvailableAndFlameAdjacent(weight);
			    case EAICondition.Punch_TargetAvailableAndInFlame:
			        return new ConditionPunchTargetAvailableAndInFlame(weight);
			    case EAICondition.DeputyOnRoof:
			        return new ConditionDeputyOnRoof(weight);
			    case EAICondition.UnhookWagon_Last2TurnsAndOnLastWagon:
			        return new Condition2TurnLeftWithUnhookEventAndExecutantOnLastWagon(weight);
			    case EAICondition.Punch_UnhookWagon_Last2TurnsWithTargetAvailableAndAdjacentToLastWagon:
			        return new ConditionPunchTargetAvailableAnd2TurnLeftAndAdjacentToLastWagonAndUnhookLast(weight);
			    case EAICondition.UnhookWagon_MarshalNotInLastWagon:
			        return new ConditionMarshalNotInLastWagonAndLastWagonUnhooked(weight);
			    case EAICondition.UnhookWagon_LastTurnAndMarshalAdjacentToLastWagon:
			        return new ConditionLastTurnAndMarshalAdjacentToLastWagonAndLastWagonUnhook(weight);
			    case EAICondition.UnhookWagon_MarshalInLastWagon:
			        return new ConditionMarshalInLastWagonAndLastWagonUnhooked(weight);
			    case EAICondition.IsOnFlatBed:
			        return new ConditionExecutantOnFlatBed(weight);
			    case EAICondition.Punch_OnRoof_AdjacentToFlatBedAndTargetsAvailable:
			        return new ConditionOnRooofAndPunchTargetAvailableAndAdjacentToFlatBed(weight);
			    case EAICondition.Shoot_GatlingGunTargetAvailable:
			        return new ConditionHasTargetsForGatlingGun(weight, true);
			    case EAICondition.InRangeOfGatlingGun:
                    return new ConditionInRangeOfGatlingGun(weight);
			    case EAICondition.Move_GatlingInRangeAndShootInHand:
			        return new ConditionGatlingInMoveRangeAndShootCardInHand(weight);
			    case EAICondition.Inside_GatlingOnRoofAndShootCard:
			        return new ConditionInsideAndGatlingOnRoofAndHasShootCard(weight);
			    case EAICondition.IsLeaderAndAtSamePosAsOpponent:
			        return new ConditionIsLeaderAndOpponentAtSamePos(weight);
			    case EAICondition.IsLeaderAndOpponentAtSamePosAndOtherFloorEmpty:
			        return new ConditionIsLeaderAndOpponentAtSamePosAndAndOtherFloorEmpty(weight);
			    case EAICondition.IsLeaderAndOpponentOnOtherFloor:
			        return new CondtionIsLeaderAndOpponentOtherFloor(weight);
			    case EAICondition.Punch_IsLeaderAndOneTargetOnly:
			        return new ConditionOnlyOnePunchTargetAndIsLeader(weight);
			    case EAICondition.Move_LeaderInRangeAndPunchInHand:
			        return new ConditionLeaderInMoveRangeAndPunchInHand(weight);
			    case EAICondition.LeaderOnOtherFloorAndPunchInHand:
			        return new CondtionLeaderIsSameWagonButDifferentFloorAndPunchInHand(weight);
			    case EAICondition.Punch_LeaderInTargets:
			        return new ConditionLeaderInPunchTargets(weight);
			    case EAICondition.LeaderIsAdjacentToMarshal:
			        return new ConditionIsLeaderAndMarshalIsAdjacent(weight);
			    case EAICondition.Brawler_Punch_UnhookWagon_Last2TurnsWithTargetAvailableAndAdjacentToLastWagon:
			        return new ConditionPunchHasGameStyleAndTargetAvailableAnd2TurnLeftAndAdjacentToLastWagonAndUnhookLast(weight, EAIGameStyle.Brawler);
			    case EAICondition.Story_WagonHasDynamite:
			        return new ConditionHasLootOfType(weight, ELootType.Dynamite, EGameMode.Story);
			    // Any value without a case, whether an enum member not listed here or another int
			    // cast from a template, throws, which makes Initialize fail for the whole set.
			    default:
			        throw new ArgumentOutOfRangeException("condition", condition, "AI card condition unknown");
			}
		}

		#endregion Static

		/// <summary>
		/// Returns the action type the AI should play from availableCards. An empty list returns
		/// DrawCards; for a non-empty list the result is always one of availableCards, DrawCards
		/// included only when it is offered.
		/// </summary>
		public static EActionType EvaluateBestCard(ECharacter executioner, AIGameState predicate, List<EActionType> availableCards)
		{
			if (availableCards.Count == 0)
			{
				return EActionType.DrawCards;
			}
			
			List<KeyValuePair<EActionType, float>> _actionsWeight = new List<KeyValuePair<EActionType, float>>(availableCards.Count);
			string _weightLog = string.Empty;
			
			// The executioner's agent must implement IAIParams, because the cast yields null
			// otherwise and its settings are read below without a null check.
			IAIParams _params = BelmeZa.MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executioner, false).Agent as IAIParams;

			bool _isDrawCardsPossible = availableCards.Contains(EActionType.DrawCards);
			// Every action starts from this same base weight before its conditions add to it or
			// take from it.
			int _randomFactor = _params.BaseActionWeight;
			for (int i = 0; i < availableCards.Count; i++)
			{
				int _weight = GetWeightForAction(executioner, predicate, availableCards[i], _randomFactor, ref _weightLog);
				// A score of zero or below removes the action from the ranking; this also drops
				// action types with no conditions entry, for which GetWeightForAction returns 0.
				if (_weight > 0)
				{
					_actionsWeight.Add(new KeyValuePair<EActionType, float>(availableCards[i], _weight));
				}
			}

			if (_actionsWeight.Count == 0)
			{
				// When every score is zero or less, drawing is preferred; failing that, the first
				// offered card is played unscored.
				if (_isDrawCardsPossible)
				{
					return EActionType.DrawCards;
				}
				else
				{
					return availableCards[0];
				}
			}

			// Sort action by weight
			_actionsWeight.Sort((x, y) => x.Value.CompareTo(y.Value));

			string _bestCardLog = string.Empty;

			// Trim list according to the AI settings
			TrimList(_actionsWeight, _params.RandomizerSelectionPercent);
			// Sum of the kept weights, all positive, so the random pick divides by them only.
			int _totalWeight = 0;
			for (int i = 0; i < _actionsWeight.Count; i++)
			{
				// The weights come from GetWeightForAction's int, so they are whole numbers and
				// the cast loses nothing. Example: kept weights 40 and 50 give 90.
				_totalWeight += (int) _actionsWeight[i].Value;
			}

			// Check if draw action is better than the best available action
			if (_actionsWeight[_actionsWeight.Count - 1].Value <= _params.DrawThreshold && _isDrawCardsPossible)
			{
				// The ascending order puts the top score last; if even that is at or below
				// DrawThreshold, the agent draws, e.g. a top of 12 against a threshold of 15. When
				// DrawCards is not offered, this test never succeeds and the ranking goes on.
				return EActionType.DrawCards;
			}

			EActionType _result;
			// IsAlwaysUsingBestAction picks only among the tied top scores; otherwise every kept
			// action can win, with odds in proportion to its score.
			if (_params.IsAlwaysUsingBestAction)
			{
				_result = GetBestCard(_actionsWeight);
			}
			else
			{
				// _totalWeight covers only the kept cards, so their shares span the whole range.
				_result = GetBestCardRandom(_actionsWeight, _totalWeight, ref _bestCardLog);
			}
			
			// Both pickers return DrawCards as a fallback, so this guard swaps it for the first
			// offered card when drawing is not on offer.
			if (_result == EActionType.DrawCards && !availableCards.Contains(EActionType.DrawCards))
			{
				_result = availableCards[0];
			}
			
			return _result;
		}
		
		/// <summary>
		/// Removes in place every entry scoring below percent of the top score, and expects the
		/// list sorted ascending so that the top is the last entry. Lists of zero or one entry are
		/// left alone, and with percent at 1 or less the top entry itself is never removed.
		/// </summary>
		private static void TrimList(List<KeyValuePair<EActionType, float>> list, float percent)
		{
			if (list == null || list.Count <= 1)
			{
				return;
			}

			// Example: scores 10, 40 and 50 with percent 0.5 give a threshold of 25, so 10 is
			// dropped and 40 and 50 remain; entries equal to the threshold stay.
			float _threshold = list[list.Count - 1].Value * percent;
			// Walking from the end keeps the indexes of entries not yet visited valid while
			// RemoveAt shifts the later ones down.
			for (int i = list.Count - 1; i >= 0; i--)
			{
				if (list[i].Value < _threshold)
				{
					list.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Chooses at random among the entries that tie for the top score, relying on the ascending
		/// sort to keep those ties together at the end of the list.
		/// </summary>
		private static EActionType GetBestCard(List<KeyValuePair<EActionType, float>> actionsWeight)
		{
			if (actionsWeight.Count == 0)
			{
				return EActionType.DrawCards;
			}
			else if (actionsWeight.Count == 1)
			{
				return actionsWeight[0].Key;
			}
			
			// Find index of the last weight equal or superior to the last one
			float _lastWeight = actionsWeight[actionsWeight.Count - 1].Value;
			int _index = actionsWeight.Count - 1;
			// Walks back from the last entry until it meets a lower score; if all scores are
			// equal, the loop ends at -1 and the increment below brings it to 0.
			for (; _index >= 0; _index--)
			{
				if (actionsWeight[_index].Value < _lastWeight)
				{
					break;
				}
			}
			// Set index to first weight position equal or superior to the last one
			_index++;

			// Example: scores 5, 8 and 8 stop the walk at index 0, the increment gives 1, and the
			// pick ranges from index 1 to the end, so only the two entries scoring 8 can be
			// chosen.
			return actionsWeight[UnityRandom.Value.NextInt(_index, actionsWeight.Count)].Key;
		}

		/// <summary>
		/// Roulette pick: each entry's share is its weight over totalWeight, and the shares are
		/// added in list order until their running sum passes the roll from NextFloat. Example:
		/// weights 40 and 50 with totalWeight 90 give running sums of about 0.444 and 1.0, so a
		/// roll of 0.3 returns the first action and 0.6 the second.
		/// </summary>
		private static EActionType GetBestCardRandom(List<KeyValuePair<EActionType, float>> actionsWeight, int totalWeight, ref string log)
		{
			if (actionsWeight.Count == 0)
			{
				return EActionType.DrawCards;
			}

			// EvaluateBestCard passes the sum of positive whole weights, so totalWeight from there
			// is at least 1.
			float _divideWeight = 1f / totalWeight;
			float _random = UnityRandom.Value.NextFloat();
			float _weightPercent = 0f;
			EActionType _result = EActionType.DrawCards;
			for (int i = 0; i < actionsWeight.Count; i++)
			{
				float _percent = actionsWeight[i].Value * _divideWeight;
				_weightPercent += _percent;
				// Because the comparison is strict, a roll landing exactly on a running sum goes
				// to the next entry.
				if (_random < _weightPercent)
				{
					return actionsWeight[i].Key;
				}
			}

			// Reached only when the roll exceeds the summed shares, which happens when totalWeight
			// exceeds the sum of the listed weights.
			return _result;
		}

		/// <summary>
		/// Scores one action as baseWeight plus the value each of its conditions returns for this
		/// game state and executioner; a negative return lowers the score. Example: a base of 10
		/// with conditions returning 20, 0 and -5 gives 25.
		/// </summary>
		private static int GetWeightForAction(ECharacter executioner, AIGameState predicate, EActionType action, int baseWeight, ref string aLog)
		{
			// An action type with no template scores 0, which EvaluateBestCard drops from the
			// ranking, and the error log is the only other sign of it.
			if (!m_conditions.ContainsKey(action))
			{
				Debug.LogError("GetWeightForAction - No condition found for action type " + action);
				return 0;
			}
			AICardCondition[] _conditions = m_conditions[action];
			int _weight = baseWeight;
			for (int j = 0; j < _conditions.Length; j++)
			{
				int _conditionWeight = _conditions[j].Evaluate(predicate, executioner);
				_weight += _conditionWeight;
			}

			return _weight;
		}
	}
}
