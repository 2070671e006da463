/*
 * Predicts and chooses loot pickups for the AI. EvaluatePossiblesStates lists the loot the
 * executor can take where it stands and scores it with the Type condition set. It then creates one
 * state per loot, removing that loot from the wagon and either giving it to the executor or, for
 * dynamite, branching again per throw target through CreateDynamiteState. SetupActionWithBestMove
 * makes the live choice: a random loot under the NightTime attribute, otherwise the best-scored
 * one, then a weighted random throw target when the choice is dynamite.
 */
using UnityEngine;
using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
    public class ActionLootEvaluator : BaseActionEvaluator
    {
        public ActionLootEvaluator()
        {

        }

        public override List<AIGameState> EvaluatePossiblesStates(ECharacter executor, AIGameState predicate, AICondition[][] conditions)
        {
            List<ELootType> possibleLoots;
            CharacterPosition charPos = predicate.CharacterPositions[executor];
            if (charPos == null)
            {
                // executor is in purgatory, just duplicate it
                AIGameState ret = new AIGameState();
                ret.Copy(predicate);
                return (new List<AIGameState>() { ret });
            }

            if (predicate.LootsPositionOnTrain.ContainsKey(charPos.WagonIndex) == false)
                possibleLoots = new List<ELootType>(); // Wagon has marshal on it
            else
                possibleLoots = ActionLoot.GetPossibleLoots(predicate.LootsPositionOnTrain[charPos.WagonIndex], charPos, executor);


            if (possibleLoots.Count == 0)
            {
                // no loots, just duplicate the current state
                AIGameState ret = new AIGameState();
                ret.Copy(predicate);
                return (new List<AIGameState>() { ret });
            }

            List<AIGameState> possibleStates = new List<AIGameState>();
            string message = string.Empty;
            float[] lootIntrestFactors = ProcessTargets<ELootType>(possibleLoots, executor, predicate, conditions[(int)Conditions.Type], false, ref message);
            for (int iTarget = 0; iTarget < lootIntrestFactors.Length; ++iTarget)
            {
                AIGameState nextState = new AIGameState();
                nextState.Copy(predicate);
                nextState.Probability = lootIntrestFactors[iTarget];
                nextState.SetCombinedProbability(predicate);

                // Removes the first loot of the chosen type lying on the executor's floor. When
                // none matches, the wagon list is left unchanged and the branch still goes on.
                var idx = nextState.LootsPositionOnTrain[charPos.WagonIndex].FindIndex(x => x.Loot == possibleLoots[iTarget] && charPos.Floor == x.Floor);
                if (idx >= 0)
                    nextState.LootsPositionOnTrain[charPos.WagonIndex].RemoveAt(idx);

                // Dynamite is not added to the executor's loot. Instead the state is expanded into
                // one state per throw target, so a single loot choice can yield several states.
                if(possibleLoots[iTarget] == ELootType.Dynamite)
                {
                    possibleStates.AddRange(CreateDynamiteState(nextState, executor, conditions[(int)Conditions.DynamiteToss]));
                }
                else
                {
                    nextState.LootsByCharacters[executor].Add(possibleLoots[iTarget]);
                    possibleStates.Add(nextState);
                }
            }

            return possibleStates;
        }

        /// <summary>
        /// Each returned state copies current, the state after the dynamite was taken, and places a
        /// dynamite inside the target wagon. Probability comes from the DynamiteToss conditions,
        /// and SetCombinedProbability is called with current rather than the original predicate.
        /// </summary>
        private List<AIGameState> CreateDynamiteState(AIGameState current, ECharacter executor, AICondition[] dynamiteCondition)
        {
            string message = string.Empty;
            List<CharacterPosition> toWagonPositions = ActionLoot.GetPossibleThrowDynamitePositions(current.CharacterPositions[executor]);
            float[] toWagonInterestFactors = ProcessTargets<CharacterPosition>(toWagonPositions, executor, current, dynamiteCondition, false, ref message);
            List<AIGameState> ret = new List<AIGameState>();
            for(int i = 0; i < toWagonInterestFactors.Length; i++)
            {
                AIGameState nextState = new AIGameState();
                nextState.Copy(current);
                nextState.Probability = toWagonInterestFactors[i];
                nextState.SetCombinedProbability(current);
                // The target's floor is ignored: the dynamite is always placed Inside.
                nextState.LootsPositionOnTrain[toWagonPositions[i].WagonIndex].Add(new AIGameState.LootAndLayer(ELootType.Dynamite, EWagonHeightLayer.Inside));
                ret.Add(nextState);
            }
            return ret;
        }

        public override void SetupActionWithBestMove(AIGameState currentGameState, AICondition[][] conditions, ActionData data)
        {
            CharacterPosition charPos = currentGameState.CharacterPositions[data.Owner];
            // Checks LootsPositionOnTrain for the key first, like prediction; a wagon without a
            // loot entry yields no loot choices.
            List<ELootType> possibleLoots = currentGameState.LootsPositionOnTrain.ContainsKey(charPos.WagonIndex)
                ? ActionLoot.GetPossibleLoots(currentGameState.LootsPositionOnTrain[charPos.WagonIndex], charPos, data.Owner)
                : new List<ELootType>();
            PlayerEntity player = Game.Instance.Logic.GetPlayerWithCharacter(data.Owner, false);
            // When there is nothing to take, TargetLoot is set to ELootType.None and a
            // parameterless message is still pushed.
            if (possibleLoots.Count == 0)
            {
                data.TargetLoot = ELootType.None;
                player.Agent.OnlineMessage.PushNoParam();
                return;
            }

            string message = string.Empty;
            var controller = player.Controller;
            // NightTime bypasses the conditions: the loot is picked at random, and the night
            // effect plays at the controller's live position.
            if ( controller.AttributeSystem.HasAttribute(ECharacterAttribute.NightTime) )
            {
                data.TargetLoot = RandomUtils.GetRandomUnity(possibleLoots);
                Game.Instance.Logic.Train.PlayNightTimeFX(controller.Position);
            }
            else
            {
                float[] lootIntrestFactors = ProcessTargets<ELootType>(possibleLoots, data.Owner, currentGameState, conditions[(int)Conditions.Type], true, ref message);
                // The loot itself is picked with GetBestProbTarget, while the throw target below
                // is drawn with GetRandomTarget.
                data.TargetLoot = GetBestProbTarget<ELootType>(possibleLoots, lootIntrestFactors, ref message);
            }

            // The throw target is chosen from the executor's position however the loot was picked.
            // message collects the text of every scoring step and is logged once at the end.
            if (data.TargetLoot == ELootType.Dynamite)
            {
                List<CharacterPosition> toWagonPositions = ActionLoot.GetPossibleThrowDynamitePositions(charPos);
                float[] toWagonInterestFactors = ProcessTargets<CharacterPosition>(toWagonPositions, data.Owner, currentGameState, conditions[(int)Conditions.DynamiteToss], true, ref message);
                data.TargetPosition = GetRandomTarget<CharacterPosition>(toWagonPositions, toWagonInterestFactors, ref message);
            }
            player.Agent.OnlineMessage.PushELootType(data.TargetLoot);
            Debug.Log(message);
        }

        protected override string GetActionName()
        {
            return "Loot";
        }
    }
}
